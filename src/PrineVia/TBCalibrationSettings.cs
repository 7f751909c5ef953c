/*
 * Empty serializable holder for ControllerSettings' calibration menu entry.
 */
using System;

namespace PrineVia {
	[Serializable]
	public class TBCalibrationSettings {
	}
}
