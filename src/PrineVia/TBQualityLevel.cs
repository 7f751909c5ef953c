namespace PrineVia {
	/// <summary>
	/// Quality levels in ascending order.
	/// </summary>
	public enum TBQualityLevel {
		MobileLow,
		MobileHigh,
		PCLow,
		PCHigh
	}
}
