using System;

namespace PrineVia {
	/// <summary>
	/// What input the game supports. A struct, so the defaults (all off) stand when settings fail
	/// to load.
	/// </summary>
	[Serializable]
	public struct TBControllerRequirements {
		public bool gamepadSupported;
		public bool gamepadEmulatesTouchpad;
		public bool trackGamepad;
		public bool motionControlSupported;
		public bool touchpadSupported;
		public bool mouseEmulatesTouchpad;
		public int maxMotionControllers;
		public int minMotionControllers;
	}
}
