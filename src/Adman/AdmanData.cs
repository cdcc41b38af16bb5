/*
 * Plain data holders for one ad response. AdmanData bundles the identifiers, click URL, text,
 * optional sound and banner, tracking links and skip settings that the banner player reads.
 * Tracking links are grouped per event name in AdmanStatData, which AdmanStat sends from.
 */
namespace Adman {
	using System.Collections.Generic;

	public class AdmanData
	{
	    public readonly string bannerId;
	    public readonly string urlToNavigateOnClick;
		public readonly string adText;
	    public AdmanSoundData sound;
	    public readonly AdmanBannerData banner;
		public readonly AdmanStatData stat;
		public readonly AdmanSettingsData settings;

		public AdmanData(string bannerId, string urlToNavigateOnClick, string adText, AdmanSoundData sound, AdmanBannerData banner, AdmanStatData stat, AdmanSettingsData settings) {
		    this.bannerId = bannerId;
		    this.urlToNavigateOnClick = urlToNavigateOnClick;
			this.adText = adText;
		    this.sound = sound;
		    this.banner = banner;
		    this.stat = stat;
			this.settings = settings;
		}

		/// <summary>
		/// Gives "url: text", followed by the banner in brackets if there is one, otherwise the
		/// sound if there is one.
		/// </summary>
		public override string ToString()
		{
			var str = urlToNavigateOnClick + ": " + adText;
			if (banner == null) {
				if (sound == null) {
					return str;
				}
				return string.Format("{0}, [{1}]", str, sound.ToString());
			}
			return string.Format ("{0}, [{1}]", str, banner.ToString());
		}
	}

	public class AdmanBannerData {
		public string src;
		public readonly int width;
		public readonly int height;

		public AdmanBannerData (string src, int width, int height) {
			this.src = src;
			this.width = width;
			this.height = height;
		}

		public override string ToString()
		{
			return string.Format("{0}, {1}x{2}", src, width, height);
		}
	}

	public class AdmanStatData
	{
		public readonly Dictionary<string, TrackingEvent> Events;

		public AdmanStatData() {
			Events = new Dictionary<string, TrackingEvent>();
		}

		/// <summary>
		/// Dictionary.Add throws on a name already present; use Append to merge links instead.
		/// </summary>
		public void AddEvent(TrackingEvent ev) {
			Events.Add(ev.Name, ev);
		}

		/// <summary>
		/// Ignores a null name. It creates the event on first use and adds the link to it.
		/// </summary>
		public void Append(string name, string url)
		{
			if (name == null)
				return;
			if (!Events.ContainsKey(name))
				Events.Add(name, new TrackingEvent(name));
			Events[name].AddLink(url);
		}
	}

	public class AdmanSoundData
	{
		public string src;
		public readonly float duration;

		public AdmanSoundData (string src, float duration) {
			this.src = src;
			this.duration = duration;
		}

		public override string ToString()
		{
			return string.Format("Link: {0}, Duration:  {1}", src, duration);
		}
	}

	public class AdmanSettingsData
	{
		public readonly bool allowSkip;
		/// <summary>
		/// When null, the player never shows the close button, even if skipping is allowed.
		/// </summary>
		public readonly double? skipTime;

		public AdmanSettingsData(bool? allowSkip, double? skipTime)
		{
			if (allowSkip == null)
				allowSkip = false;
			else
				this.allowSkip = allowSkip.Value;
			this.skipTime = skipTime;
		}
	}
}
