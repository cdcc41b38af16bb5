/*
 * Fetches ad data for an app id over HTTP and reports it through the base class's Success or Fail.
 * Request builds the URL and starts a Loader. On success it stores the response cookie, parses the
 * body as VAST XML with ParseXml and passes the resulting AdmanData on. Parse exceptions become
 * Fail messages, and loader failures are forwarded unchanged. ParseJson is a JSON parser marked
 * obsolete.
 */
using System;
using System.Text;
using System.Xml;

using UnityEngine;

using Pathfinding.Serialization.JsonFx;

namespace Adman {
/// <summary>
/// Request data source.
/// </summary>
public class DalrarelSource : AdmanSource {
    private static readonly string Tag = "DalrarelSource";

    public DalrarelSource(MonoBehaviour parent) : base(parent) {}

    /// <summary>
    /// The base path ends with a slash, so Request appends "{appId}.xml" directly; appId 5 gives a
    /// path ending in "/web/5.xml".
    /// </summary>
    private static readonly string Url = "http://" + AdmanConst.ValleroAdDomain + "/web/";

    [Obsolete("JSON api deprecated, use VAST instead.")]
    private AdmanData ParseJson(JSONObject data) {
        // HasField is checked first so a missing "empty" key is not parsed; a true value yields
        // null data instead of an AdmanData.
        if (data.HasField("empty") && IAdman.GetBool (data, "empty")) {
            return null;
        }
        string textButton = null;
        AdmanBannerData bannerData = null;
        AdmanSoundData soundData = null;
        AdmanStatData statData = new AdmanStatData();
        JSONObject items = data.GetField("items");
        // A later item of the same type overwrites an earlier one, so the last text, audio or
        // qualifying image wins.
        for (int i = 0; i < items.list.Count; i ++)
        {
            JSONObject item = items.list[i];
            String type = item.GetField("type").str;
            if ("text".Equals(type)) {
                textButton = item.GetField("text").str;
            } else if ("audio".Equals(type)) {
                soundData = new AdmanSoundData(item.GetField("src").str, IAdman.GetJsonInt (item, "duration"));
            } else if ("image".Equals(type)) {
                int width = IAdman.GetJsonInt (item, "width");
                int height = IAdman.GetJsonInt (item, "height");
                // Only a 640x640 image becomes the banner; any other size is skipped and
                // bannerData may stay null.
                if (width == 640 && height == 640) {
                    bannerData = new AdmanBannerData (item.GetField ("src").str, width, height);
                }
            }
        }
        JSONObject stats = data.GetField("stats");
        for (int i = 0; i < stats.list.Count; i ++)
        {
            JSONObject stat = stats.list[i];
            statData.Append (stat.GetField ("type").str, stat.GetField ("url").str);
        }
        // bannerId and link are optional and become null when absent.
        return new AdmanData (data.HasField("bannerId") ? data.GetField ("bannerId").str : null
                              , data.HasField("link") ? data.GetField ("link").str : null
                              , textButton
                              , soundData
                              , bannerData
                              , statData
                              , new AdmanSettingsData (false, null));
    }

    public AdmanData ParseXml(String data) {
        XmlDocument xml = new XmlDocument();
        // With no resolver, LoadXml does not fetch external DTDs or entities referenced by the
        // response.
        xml.XmlResolver = null;
        xml.LoadXml(data);
        XmlAdData entries = new XmlAdData ();
        // ForElementInXml must fill entries before ParseXmlAdData converts them.
        VastXml.ForElementInXml (xml, entries);
        return VastXml.ParseXmlAdData(entries);
    }

    public override void Request (AdmanId admanId, UserId userId, string preview) {
        StringBuilder builder = new StringBuilder ();
        builder.Append (Url);
        builder.Append(String.Format("{0}.xml", admanId.appId));
        // preview is the only query parameter and is omitted entirely when null.
        if (preview != null) {
            builder.Append ("?preview=" + preview);
        }
        Debug.Log(String.Format("{0}, {1}", Tag, builder.ToString()));

        Loader loader = new Loader (parent);
        loader.OnSuccess += delegate (WWW el) {
            // The cookie is stored before parsing, so it is kept even when the body fails to
            // parse.
            SetCookie (el);
            try
            {
                AdmanData data = ParseXml(el.text);
                Success (data);
            } catch (Exception e) {
                Fail (Tag + ", request failed: " + e);
            }
        };
        loader.OnFail += delegate (string msg) {
            Fail (msg);
        };
        // Both handlers are attached before Get starts the request.
        loader.Get (builder.ToString ());
    }
}
}
