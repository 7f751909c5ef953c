/*
 * Plain playlist data: a controller name, two volumes and start times.
 */
namespace PrineVia {
	public class TBPlaylistSettings {
		public string controllerName;
		public float fullVolume;
		public float lowVolume;
		public int[] startTimes;
	}
}
