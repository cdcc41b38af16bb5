/*
 * Fetches an ad from the Mail.ru stat domain and turns its JSON reply into AdmanData. Request
 * builds the query URL and starts a Loader GET. On success it forwards cookies through SetCookie,
 * then ParseJson reads the first roll's fields, the largest companion banner and the tracking
 * events. Any exception while parsing is caught and reported through Fail, and a reply with
 * neither sound nor banner source yields Success(null).
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Adman
{
	public class MailruSource : AdmanSource
	{
		public MailruSource(MonoBehaviour parent) : base(parent) {}

		private static readonly string Tag = "MailruSource";

		private static readonly string Url = "http://" + AdmanConst.MailStatDomain;

		private string GetAsString(Dictionary<string, JSONObject> values, string key)
		{
			if (values.ContainsKey(key))
			{
				return values[key].str;
			}

			return null;
		}

		/// <summary>
		/// A missing key gives false. A string value goes through bool.Parse, which throws unless
		/// it reads true or false, ignoring case.
		/// </summary>
		private bool GetAsBool(Dictionary<string, JSONObject> values, string key)
		{
			if (values.ContainsKey(key))
			{
				var data = values[key];

				if (data.type == JSONObject.Type.STRING)
				{
					return bool.Parse(data.str);
				}

				return data.b;
			}

			return false;
		}

		/// <summary>
		/// Returns -1 when the key is missing or the value is neither a number nor a string.
		/// Callers therefore see -1 for an absent duration or skipTime.
		/// </summary>
		private int GetAsInt(Dictionary<string, JSONObject> values, string key)
		{
			if (values.ContainsKey(key))
			{
				var data = values[key];

				if (data.type == JSONObject.Type.NUMBER)
				{
					return (int) data.i;
				}

				if (data.type == JSONObject.Type.STRING)
				{
					return int.Parse(data.str);
				}
			}

			return -1;
		}

		private void AddEvent(JSONObject element, AdmanStatData data)
		{
			double pvalue = 0;
			string url = null;
			string eventType = null;

			// Any numeric field sets pvalue, whatever its key. Only string fields are matched by
			// name: url, type, or pvalue parsed as a double.
			for (var j = 0; j < element.keys.Count; j++)
			{
				if (element[j].type == JSONObject.Type.NUMBER)
				{
					pvalue = element[j].i;
				}
				else if (element[j].type == JSONObject.Type.STRING)
				{
					if (element.keys[j].Equals("url"))
					{
						url = element[j].str;
					}
					else if (element.keys[j].Equals("type"))
					{
						eventType = element[j].str;
					}
					else if (element.keys[j].Equals("pvalue"))
					{
						pvalue = double.Parse(element[j].str);
					}
				}
			}

			// Progress values 25, 50 and 75 replace the event type with a quartile name. For
			// example, {"type":"progress","pvalue":"50"} is stored as SecondQuartile.
			if (pvalue == 25)
			{
				eventType = AdmanStat.FirstQuartile;
			}
			else if (pvalue == 50)
			{
				eventType = AdmanStat.SecondQuartile;
			}
			else if (pvalue == 75)
			{
				eventType = AdmanStat.ThirdQuartile;
			}

			data.Append(eventType, url);
		}

		/// <summary>
		/// Returns "-1" for a missing field and turns numbers into text, so callers can always run
		/// int.Parse on the width and height.
		/// </summary>
		private string GetValueFromElement(JSONObject obj, string key)
		{
			JSONObject o = obj.GetField(key);
			if (o == null)
			{
				return "-1";
			}

			if (o.type == JSONObject.Type.STRING)
			{
				return o.str;
			}

			return o.i.ToString();
		}

		private AdmanBannerData GetBannerData(Dictionary<string, JSONObject> values)
		{
			if (!values.ContainsKey("companionAds"))
			{
				return null;
			}

			JSONObject companionAds = values["companionAds"];
			// The loop starts at index 1, so the first companion entry is never considered. Fewer
			// than two entries means there is no banner.
			if (companionAds.Count == 0 || companionAds.Count == 1)
			{
				return null;
			}

			int square = 0;
			int width = 0;
			int height = 0;
			string src = null;

			for (var i = 1; i < companionAds.Count; i++)
			{
				int w = int.Parse(GetValueFromElement(companionAds[i], "width"));
				
				int h = int.Parse(GetValueFromElement(companionAds[i], "height"));

				// Keeps the entry with the largest width × height, and the first one wins a tie.
				// For example, 300×250 (75000) loses to 240×400 (96000).
				if (w * h > square)
				{
					square = w * h;
					width = w;
					height = h;
					src = GetValueFromElement(companionAds[i], "staticResource");
				}
			}

			return new AdmanBannerData(src, width, height);
		}

		/// <summary>
		/// Uses the first section found, checking preroll, then postroll, then midroll. Returns
		/// null if none exists.
		/// </summary>
		private JSONObject GetRoll(JSONObject section)
		{
			JSONObject roll = section.GetField("preroll");

			if (roll == null)
			{
				roll = section.GetField("postroll");
			}

			if (roll == null)
			{
				roll = section.GetField("midroll");
			}

			return roll;
		}

		private AdmanStatData GetStatEvents(JSONObject settings)
		{
			JSONObject roll = GetRoll(settings);

			if (roll == null)
			{
				return null;
			}

			if (roll.Count == 0)
			{
				return null;
			}

			roll = roll.GetField("statistics");

			if (roll == null)
			{
				return null;
			}

			AdmanStatData statData = new AdmanStatData();

			for (var i = 0; i < roll.Count; i++)
			{
				AddEvent(roll[i], statData);
			}

			return statData;
		}

		private AdmanData ParseJson(string text)
		{
			// Text without a "{" is treated as no ad and returns null before any JSON parsing.
			if (text.IndexOf("{") < 0)
			{
				return null;
			}

			JSONObject response = new JSONObject(text);
			JSONObject roll = GetRoll(response.GetField("sections"));

			if (roll.Count == 0)
			{
				return null;
			}

			roll = roll[0];

			// Copies the first roll's fields into a dictionary. Add throws on a repeated key, and
			// the exception reaches the catch in Request's success handler.
			var rolls = new Dictionary<string, JSONObject>();
			for (var i = 0; i < roll.Count; i++)
			{
				rolls.Add(roll.keys[i], roll[i]);
			}

			AdmanSoundData sound = new AdmanSoundData(GetAsString(rolls, "src"), GetAsInt(rolls, "duration"));

			AdmanBannerData banner = GetBannerData(rolls);

			if (sound.src == null && (banner == null || banner.src == null))
			{
				return null;
			}

			return new AdmanData(
				null,
				GetAsString(rolls, "urlToNavigateOnClick"),
				GetAsString(rolls, "adText"),
				sound,
				banner,
				GetStatEvents(response.GetField("settings")),
				new AdmanSettingsData(GetAsBool(rolls, "allowSkip"), GetAsInt(rolls, "skipTime"))
			);
		}

		public override void Request(AdmanId id, UserId userId, string preview)
		{
			StringBuilder builder = new StringBuilder();

			builder.Append(Url);

			if (Application.isMobilePlatform)
			{
				builder.Append(AdmanConst.MailruMobileSlot);
			}
			else
			{
				builder.Append(AdmanConst.MailruWebSlot);
			}

			builder.Append("?");
			// _SITEID is always sent. The zone, device and android ids are added only when
			// present.
			builder.Append("_SITEID=" + id.appId);

			if (id.zoneId.HasValue)
			{
				builder.Append("&_SITEZONE=" + id.zoneId);
			}

			if (userId.deviceId != null)
			{
				builder.Append("&device_id=" + userId.deviceId);
			}

			if (userId.deviceOsId != null)
			{
				builder.Append("&android_id=" + userId.deviceOsId);
			}

			builder.Append("&advertising_id=");
			// advertising_id is always sent, and StringBuilder appends nothing for a null value,
			// leaving the parameter empty.
			builder.Append(userId.advertisingId);

			if (preview != null)
			{
				builder.Append("&preview=" + preview);
			}
			
			Loader loader = new Loader(parent);

			loader.OnSuccess += delegate(WWW el)
			{
				// Runs before parsing, so the cookie is forwarded even when the reply later fails
				// to parse.
				SetCookie(el);

				try
				{
					AdmanData data = ParseJson(el.text);
					Success(data);
				}
				catch (Exception ex)
				{
					Fail(Tag + ", Request failed: " + ex);
				}
			};
			
			loader.OnFail += delegate(string msg)
			{
				Fail(msg);
			};

			loader.Get(builder.ToString());
		}
	}
}
