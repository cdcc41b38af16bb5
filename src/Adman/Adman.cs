using System;
using System.Collections;
using UnityEngine;

namespace Adman
{
	/// <summary>
	/// The audio-ad player. Prepare asks the VAST source for an ad and, when it fails or has none,
	/// the Mail.ru source; it downloads the sound and the banner and then reports ReadyForPlayback.
	/// Show draws the banner with its controls and plays the sound. Every state change is sent to
	/// the ad's tracking links.
	/// </summary>
	public class Adman : AdmanBanner
	{
		private static readonly string Tag = "Adman";

		private readonly AdmanId id;
		private string preview;
		private AdmanStat stat;

		public Adman(MonoBehaviour parent, AdmanId id) : base(parent)
		{
			this.id = id;

			StateChanged += OnStateChanged;
			StatEventReached += delegate(string name) {
				if (stat != null)
					stat.Send(name);
			};
			OnCompletion += delegate {
				ChangeAdmanState(AdmanState.PlaybackCompleted);
			};
			OnClick += delegate {
				SendStatEvent(AdmanStat.Click);
				TouchBanner(data.urlToNavigateOnClick);
				Application.OpenURL(data.urlToNavigateOnClick);
			};
		}

		public void SetPreview(int value)
		{
			preview = value.ToString();
		}

		public void Prepare()
		{
			ChangeAdmanState(AdmanState.FetchingInfo);

			UserId user = UserIdResolver.resolve();

			Request(new DalrarelSource(parent), user, delegate {
				Request(new MailruSource(parent), user, delegate {
					ChangeAdmanState(AdmanState.Error);
				});
			});
		}

		/// <summary>
		/// A failure or an answer without an ad goes on to next.
		/// </summary>
		private void Request(AdmanSource source, UserId user, Action next)
		{
			source.OnSuccess += delegate(AdmanData ad) {
				if (ad == null) {
					Debug.Log(Tag + ": no ad from " + source.GetType().Name);
					next();
				} else {
					Load(ad);
				}
			};
			source.OnFail += delegate(string msg) {
				Debug.Log(Tag + ": " + msg);
				next();
			};
			source.Request(id, user, preview);
		}

		private void Load(AdmanData ad)
		{
			data = ad;
			stat = new AdmanStat(parent, ad.stat);
			// FetchingInfo came before the ad's links were known: its load hit goes now.
			stat.Send(AdmanState.FetchingInfo);
			BuildPlayer();
			parent.StartCoroutine(Download());
		}

		private IEnumerator Download()
		{
			if (data.sound == null || data.sound.src == null) {
				ChangeAdmanState(AdmanState.Error);
				yield break;
			}

			WWW sound = new WWW(data.sound.src);
			yield return sound;

			source.clip = string.IsNullOrEmpty(sound.error) ? sound.GetAudioClip(false) : null;
			if (source.clip == null) {
				Debug.Log(Tag + ": no sound from " + data.sound.src + " " + sound.error);
				ChangeAdmanState(AdmanState.Error);
				yield break;
			}

			// The ad still plays when only its banner fails to load.
			if (data.banner != null && data.banner.src != null) {
				WWW banner = new WWW(data.banner.src);
				yield return banner;

				if (string.IsNullOrEmpty(banner.error))
					image = banner.texture;
			}

			Prepared();
			ChangeAdmanState(AdmanState.ReadyForPlayback);
		}

		public void Show()
		{
			ShowBanner();
			source.Play();
			ChangeAdmanState(AdmanState.PlaybackStarted);
			StartPlayProgressUpdater();
		}

		private void OnStateChanged(AdmanState state)
		{
			Debug.Log(Tag + ": " + state);
			if (stat != null)
				stat.Send(state);

			switch (state) {
				case AdmanState.PlaybackAction:
					if (source.isPlaying) {
						source.Pause();
						ChangeAdmanState(AdmanState.Paused);
					} else {
						source.UnPause();
						ChangeAdmanState(AdmanState.PlaybackResumed);
					}
					break;
				case AdmanState.PlaybackStarted:
				case AdmanState.Paused:
				case AdmanState.PlaybackResumed:
					TogglePlaybackImage(state);
					break;
				case AdmanState.Rewind:
					// The progress updater takes a drop in time as the end, so its mark goes back too.
					positionValue = 0f;
					source.Stop();
					source.Play();
					TogglePlaybackImage(state);
					break;
				case AdmanState.PlaybackCompleted:
					// Hidden once the progress updater that reported the end has finished its pass.
					parent.StartCoroutine(Timer.NextFrame(HideBanner));
					break;
			}
		}
	}
}
