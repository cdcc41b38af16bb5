namespace Adman
{
	/// <summary>
	/// VAST element names. XmlAdData matches them against XmlNode.Name, so each must equal the
	/// element name exactly.
	/// </summary>
	public enum TagName
	{
		Impression,
		TrackingEvents,
		MediaFiles,
		Duration,
		CompanionAds,
		Extensions,
		Creative
	}
}
