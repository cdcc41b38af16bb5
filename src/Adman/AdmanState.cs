namespace Adman
{
	/// <summary>
	/// The states of the audio-ad player, raised through AdmanBanner.StateChanged.
	/// </summary>
	public enum AdmanState
	{
		FetchingInfo,
		ReadyForPlayback,
		PlaybackAction,
		Paused,
		PlaybackStarted,
		PlaybackResumed,
		PlaybackStopped,
		PlaybackCompleted,
		Rewind,
		Error
	}
}
