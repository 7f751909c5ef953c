using System.IO;
using UnityEngine;

namespace PrineVia {
	/// <summary>
	/// JSON (public fields) to and from data files and Resources text assets. Data files live in
	/// the player's data folder (Application.persistentDataPath), where TBGameSettings keeps
	/// settings.json.
	/// </summary>
	public static class TBData {
		/// <summary>
		/// Throws when the resource is missing or unreadable.
		/// </summary>
		public static T DeserializeResourceFile<T>(string resourcesPath) {
			TextAsset asset = Resources.Load<TextAsset>(resourcesPath);
			if (asset == null) {
				throw new FileNotFoundException("Resource not found: " + resourcesPath);
			}
			return JsonUtility.FromJson<T>(asset.text);
		}

		static string DataPath(string filename) {
			return Path.Combine(Application.persistentDataPath, filename);
		}

		public static bool HasDataFile(string filename) {
			return File.Exists(DataPath(filename));
		}

		public static T DeserializeFromFile<T>(string filename) {
			return JsonUtility.FromJson<T>(File.ReadAllText(DataPath(filename)));
		}

		public static void SerializeObjectToFile<T>(T obj, string filename) {
			File.WriteAllText(DataPath(filename), JsonUtility.ToJson(obj, true));
		}
	}
}
