using System;

namespace PrineVia {
	/// <summary>
	/// The contents of Resources/Settings/ServiceIDs; reading it proves the resources are there.
	/// </summary>
	[Serializable]
	public class TBPlatformServiceIDs {
	}
}
