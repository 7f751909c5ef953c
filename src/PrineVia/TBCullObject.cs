using UnityEngine;

namespace PrineVia {
	/// <summary>
	/// Marks a scene object that only exists from lowestAllowed to highestAllowed quality.
	/// </summary>
	public class TBCullObject : MonoBehaviour {
		public TBQualityLevel lowestAllowed = TBQualityLevel.MobileLow;
		public TBQualityLevel highestAllowed = TBQualityLevel.PCHigh;

		public void DestroyObject() {
			Destroy(gameObject);
		}
	}
}
