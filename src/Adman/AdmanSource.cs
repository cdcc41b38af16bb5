/*
 * Base for ad sources: subclasses override Request to fetch an ad, then report the outcome to
 * subscribers by calling Success with parsed data or Fail with a message. The parent MonoBehaviour
 * is kept so that subclasses can run coroutines on it.
 */
using UnityEngine;

namespace Adman
{
	public abstract class AdmanSource : IAdmanSource
	{
		public readonly MonoBehaviour parent;

		public AdmanSource(MonoBehaviour parent)
		{
			this.parent = parent;
		}

		public event OnErrorDelegate OnFail;
		public event OnSuccessDelegate OnSuccess;

		/// <summary>
		/// Makes the browser page repeat the GET to the response's URL through
		/// Application.ExternalEval. It uses jQuery's $.get when that is present and a synchronous
		/// XMLHttpRequest with credentials otherwise, so cookies set by the ad server reach the
		/// page.
		/// </summary>
		protected void SetCookie(WWW req)
		{
			string request = "if (!window.jQuery) {\n"
									   + "var request = new XMLHttpRequest ();\nrequest.withCredentials = true;\n"
									   + "request.open ('GET', '{0}', false );\nrequest.send ();\n" + "} else { $.get ('{1}'); }";

			// Backslashes are doubled first, then single quotes are escaped and line breaks
			// dropped, so the URL stays inside the single-quoted JavaScript literal. A null URL
			// becomes empty.
			string safeUrl = (req.url ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'").Replace("\n", "").Replace("\r", "");

			request = request.Replace("{0}", safeUrl);
			request = request.Replace("{1}", safeUrl);

			Application.ExternalEval(request);
		}

		/// <summary>
		/// Does nothing when no handler is subscribed, so a source can report a result before
		/// anyone listens.
		/// </summary>
		public void Success(AdmanData d)
		{
			if (OnSuccess != null)
			{
				OnSuccess(d);
			}
		}

		public void Fail(string msg)
		{
			if (OnFail != null)
			{
				OnFail(msg);
			}
		}
		
		/// <summary>
		/// The base version does nothing. Subclasses override it to start the request and later
		/// call Success or Fail.
		/// </summary>
		public virtual void Request(AdmanId id, UserId uid, string preview)
		{
		}
	}
}
