/*
 * Wraps a Unity WWW request in a coroutine started on the parent MonoBehaviour. When the request
 * finishes, ProcessResponse always raises OnResponse. It then raises either OnFail, if the error
 * text is non-empty, or OnSuccess. Get is the usual entry point; DoCall repeats the last URL and
 * method stored by Request(url, method).
 */
using System.Collections;
using UnityEngine;

namespace Adman
{
	public class Loader
	{
		public delegate void OnFailDelegate(string msg);
		public delegate void OnResponseDelegate(WWW el);
		public delegate void OnSuccessDelegate(WWW el);

		/// <summary>
		/// Initialised with an empty delegate, so it is never null even with no subscribers.
		/// </summary>
		public event OnResponseDelegate OnResponse = delegate {};
		public event OnFailDelegate OnFail;
		public event OnSuccessDelegate OnSuccess;

		private string url;
		private RequestMethod method;
		private MonoBehaviour parent;

		public Loader(MonoBehaviour parent)
		{
			this.parent = parent;
		}

		/// <summary>
		/// Remembers the URL and method so that a later DoCall can reissue the same request.
		/// </summary>
		public IEnumerator Request(string url, RequestMethod method)
		{
			this.url = url;
			this.method = method;

			WWW request = new WWW(url);

			yield return request;

			ProcessResponse(request);
		}

		public IEnumerator Request(WWW request)
		{
			yield return request;

			ProcessResponse(request);
		}

		public void Get(string url)
		{
			parent.StartCoroutine(Request(url, RequestMethod.GET));
		}

		/// <summary>
		/// Chooses the request type by comparing the method's ToString with "post". A POST is sent
		/// with an empty WWWForm, and any other method becomes a plain GET.
		/// </summary>
		private void RunRequest(string url)
		{
			WWW request = null;

			switch (method.ToString())
			{
				case "post":
					var form = new WWWForm();
					request = new WWW(url, form);
					break;
				default:
					request = new WWW(url);
					break;
			}

			parent.StartCoroutine(Request(request));
		}

		private void ProcessResponse(WWW request)
		{
			Debug.Log(string.Format("Request response: Status: {0}, Url:  {1}", request.progress, request.url));

			if (OnResponse != null)
			{
				OnResponse(request);
			}

			// A request with an error raises only OnFail, and OnSuccess is skipped. Example: a DNS
			// failure sets request.error, so only the "Failed to open url" message is sent.
			if (!string.IsNullOrEmpty(request.error))
			{
				if (OnFail != null)
				{
					OnFail(string.Format("Failed to open url: {0}", request.error));
				}

				return;
			}

			if (OnSuccess != null)
			{
				OnSuccess(request);
			}
		}

		public void DoCall()
		{
			RunRequest(url);
		}
	}
}
