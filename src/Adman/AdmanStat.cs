/*
 * Sends tracking requests for playback events. Named event constants, or AdmanState values mapped
 * to them by Send, are looked up in the AdmanStatData tracking links. Each link for the matching
 * event gets its own GET request through a new Loader on the parent.
 */
namespace Adman
{
	using UnityEngine;

	public class AdmanStat
	{
		private static readonly string Tag = "AdmanStat";

		public static readonly string Click = "click";
		public static readonly string PlaybackReady = "playbackReady";
		public static readonly string PlaybackStarted = "playbackStarted";
		public static readonly string PlaybackPaused = "playbackPaused";
		public static readonly string PlaybackResumed = "playbackResumed";
		public static readonly string PlaybackStopped = "playbackStopped";
		public static readonly string PlaybackCompleted = "playbackCompleted";
		public static readonly string SectionStarted = "sectionStarted";
    	public static readonly string Sectionpaused = "sectionPaused";
    	public static readonly string SectionResumed = "sectionResumed";
    	public static readonly string SectionStopped = "sectionStopped";
    	public static readonly string SectionShown = "sectionShown";
    	public static readonly string SectionEmpty = "sectionEmpty";
    	public static readonly string PlayheadReachedValue = "playheadReachedValue";
		public static readonly string Skip = "skip";
		public static readonly string ServiceRequested = "serviceRequested";
		public static readonly string ServiceAnswerEmpty = "serviceAnswerEmpty";
		public static readonly string VolumeOn = "volumeOn";
		public static readonly string VolumeOff = "volumeOff";
		public static readonly string Start = "start";
    	public static readonly string FirstQuartile = "firstQuartile";
    	public static readonly string SecondQuartile = "secondQuartile";
    	public static readonly string Midpoint = "midpoint";
    	public static readonly string ThirdQuartile = "thirdQuartile";
    	public static readonly string Complete = "complete";
    	public static readonly string Mute = "mute";
    	public static readonly string Unmute = "unmute";
    	public static readonly string Close = "close";
    	public static readonly string CloseLinear = "closeLinear";
		public static readonly string Pause = "pause";
		public static readonly string Resume = "resume";
		public static readonly string Rewind = "rewind";
    	public static readonly string Completed = "completed";
    	public static readonly string Stop = "stop";
    	public static readonly string Error = "error";
		public static readonly string CreativeView = "creativeView";

		public static readonly string Impression = "impression";
		public static readonly string Progress = "progress";
		public static readonly string Load = "load";
		public static readonly string Request = "request";
		public static readonly string Fetched = "fetched";

		private AdmanStatData data;
		private string appHash;

		private MonoBehaviour parent;

		/// <summary>
		/// Starts with an empty link set, so Send does nothing until Append adds links.
		/// </summary>
		public AdmanStat(MonoBehaviour parent) : this(parent, new AdmanStatData()) {}

		public AdmanStat(MonoBehaviour parent, AdmanStatData stat)
		{
			this.parent = parent;
			this.data = stat;
		}

		/// <summary>
		/// Creates the link set if it is null, so links can be added at any time.
		/// </summary>
		public void Append(string name, string url)
		{
			if (data == null)
				data = new AdmanStatData();
			data.Append(name, url);
		}

		public void SendGet(TrackingEvent ev) {
			foreach (var url in ev.TrackingUrls) {
				Debug.Log(string.Format("{0}, send {1}", Tag, ev.Name));
				Debug.Log (string.Format ("Stat URL: {0}", url));
				var req = new Loader(parent);
				req.Get(url);
			}
		}

		/// <summary>
		/// States without a case send nothing.
		/// </summary>
		public void Send(AdmanState state)
		{
			switch (state) {
				case AdmanState.FetchingInfo:
					Send(AdmanStat.Load);
					break;
				case AdmanState.ReadyForPlayback:
					Send(AdmanStat.PlaybackReady);
					break;
				case AdmanState.Rewind:
					Send(AdmanStat.Rewind);
					break;
				case AdmanState.Paused:
					Send(AdmanStat.Pause);
					break;
				case AdmanState.PlaybackStarted:
					Send(AdmanStat.Start);
					break;
				case AdmanState.PlaybackResumed:
					Send(AdmanStat.Resume);
					break;
				case AdmanState.PlaybackStopped:
					Send(AdmanStat.Stop);
					break;
				case AdmanState.PlaybackCompleted:
					Send(AdmanStat.Completed);
					break;
				case AdmanState.Error:
					Send(AdmanStat.Error);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Matching is exact string equality. Keys are unique, so at most one event is sent per
		/// call, and an unknown name sends nothing.
		/// </summary>
		public void Send(string ev_name)
		{
			if (data == null)
				return;

			foreach(var name in data.Events.Keys) {
				if (name.Equals(ev_name)) {
					SendGet(data.Events[ev_name]);
				}
			}
		}
	}
}
