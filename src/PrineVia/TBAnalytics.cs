using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace PrineVia {
	/// <summary>
	/// Analytics front end. Analytics is an outside service; here each event goes to the log.
	/// </summary>
	public static class TBAnalytics {
		public static void OnStartup() {
			SendEvent("OnStartup", new Dictionary<string, object>() {
				{ "Version", Application.version },
				{ "DeviceLanguage", Application.systemLanguage.ToString() }
			});
		}

		public static void SendEvent(string eventName, Dictionary<string, object> parameters) {
			StringBuilder line = new StringBuilder("Analytics event: " + eventName);
			if (parameters != null) {
				foreach (KeyValuePair<string, object> p in parameters) {
					line.Append(" " + p.Key + "=" + p.Value);
				}
			}
			Debug.Log(line.ToString());
		}

		public static float GetGameTimeSinceSceneLoad() {
			return Time.timeSinceLevelLoad;
		}

		/// <summary>
		/// Buckets a play time in seconds, e.g. 400 gives "5-10 min".
		/// </summary>
		public static string GetSemanticTime(float seconds) {
			float minutes = seconds / 60f;
			if (minutes < 1f) return "<1 min";
			if (minutes < 5f) return "1-5 min";
			if (minutes < 10f) return "5-10 min";
			if (minutes < 30f) return "10-30 min";
			if (minutes < 60f) return "30-60 min";
			return ">60 min";
		}
	}
}
