using System;

namespace PrineVia {
	/// <summary>
	/// The contents of Resources/Settings/ControllerSettings.
	/// </summary>
	[Serializable]
	public class TBControllerSettings {
		public TBControllerRequirements requirements;
		public TBCalibrationSettings calibrationMenu;
	}
}
