using System;
using UnityEngine;

namespace PrineVia {
	/// <summary>
	/// The player's own settings, kept in settings.json.
	/// </summary>
	[Serializable]
	public class TBPlayerSettings {
		public string languagePrefix;
		public SystemLanguage languageFull;
		public float musicVolume;
		public float sfxVolume;
		public float voVolume;
		public bool rightHanded;
	}
}
