using System;
using System.Collections.Generic;
using UnityEngine;

namespace Adman
{
	/// <summary>
	/// A named tracking event with its list of URLs. AddLink and HasLink compare URLs with Equals,
	/// so each link is stored at most once.
	/// </summary>
	public sealed class TrackingEvent
	{
		public readonly string Name;
		public readonly List<string> TrackingUrls;		
		
		public TrackingEvent(string name)
		{
			Name = name;
			TrackingUrls = new List<string>();
		}

		/// <summary>
		/// Adds the url directly, without the duplicate check in AddLink.
		/// </summary>
		public TrackingEvent(string name, string url)
		{
			Name = name;
			TrackingUrls = new List<string>();
			
			TrackingUrls.Add(url);
		}

		/// <summary>
		/// Linear scan, so a repeated link is ignored and the insertion order of first occurrences
		/// is kept.
		/// </summary>
		public void AddLink(string link)
		{
			for (var i = 0; i < TrackingUrls.Count; i++)
			{
				if (TrackingUrls[i].Equals(link))
				{
					return;
				}
			}

			TrackingUrls.Add(link);
		}

		public bool HasLink(string link)
		{
			for (var i = 0; i < TrackingUrls.Count; i++)
			{
				if (TrackingUrls[i].Equals(link))
				{
					return true;
				}
			}

			return false;
		}
	}
}
