/*
 * Turns a parsed VAST XML document into an AdmanData. ForElementInXml walks the tree and fills an
 * XmlAdData with one node per known tag. ParseXmlAdData then reads those nodes: it gathers
 * tracking URLs into AdmanStatData, picks an audio file and duration, and chooses the largest
 * companion banner. It also reads extension settings such as skip time and link text. GetXmlCData
 * strips a CDATA wrapper from node text wherever text is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace Adman
{
    public class VastXml
    {

        /// <summary>
        /// Keys each node by its attribute k and stores its unwrapped text; a repeated key keeps
        /// the last node's text. Every node must carry attribute k.
        /// </summary>
        public static Dictionary<string, string> ExtensionsToDict(XmlNodeList list, string k)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();

            for (int i = 0; i < list.Count; ++i)
            {
                XmlNode node = list.Item(i);
                string key = node.Attributes[k].Value;
                ret[key] = GetXmlCData(node.InnerText);
            }
            return ret;
        }

        // Ищем в списке в формат 
        private static XmlNode FindMediaFormat(string format, XmlNodeList list)
        {
            // Matches by substring of the type attribute, so "mpeg" matches "audio/mpeg"; the
            // first match in list order wins and nodes without a type are skipped.
            for(int i=0; i<list.Count; ++i)
            {
                bool hasType = list.Item(i).Attributes["type"] != null;
                if (hasType && list.Item(i).Attributes["type"].Value.IndexOf(format) > -1)
                    return list.Item(i);
            }
            return null;
        }

        /// <summary>
        /// Recurses depth-first and adds children before their parent, so among nodes with the same
        /// name the one added last replaces earlier ones in data.
        /// </summary>
        public static void ForElementInXml(XmlNode doc, XmlAdData data)
        {
            XmlNodeList l = doc.ChildNodes;
            for (int i = 0; i < l.Count; ++i)
            {
                if (l[i].HasChildNodes)
                    ForElementInXml(l[i], data);
                // Если анализируемый узел имеет тип, который не определен в прототипе VASTа
                // то игнорирую его. Об этом позаботиться add() в случае возникновения ошибки.
                data.Add(l[i]);                
            }
        }

        public static string GetAudioByFormat(XmlNodeList list)
        {
            string[] file_priority = { 
                                         "ogg", "mpeg", "unknown"
                                     };
            if(Application.isMobilePlatform)
            {
                file_priority[0] = "mpeg";
                file_priority[1] = "ogg";
            }

            // On every platform the order ends up mpeg, ogg, then unknown, so an MPEG file is
            // chosen over Ogg when both exist, and null comes back when none matches.
            file_priority[0] = "mpeg";
            file_priority[1] = "ogg";


            for(int j=0; j< file_priority.Length; ++j)
            {
                XmlNode audio = FindMediaFormat(file_priority[j], list);
                if (audio != null)
                    return GetXmlCData(audio.InnerText);
            }
            return null;
        }

        /// <summary>
        /// A missing node gives 0. The fields are hours, minutes and seconds, so "00:01:30.5"
        /// gives 90.5, whatever the locale.
        /// </summary>
        public static float GetDuration(XmlNode duration)
        {
            if(duration == null)
            {
                return 0f;
            }

            string duration_val = GetXmlCData(duration.InnerText);
            string[] time_val = duration_val.Split(new char[]{':'});
            float seconds = 0f;
            foreach (string field in time_val)
                seconds = seconds * 60 + Single.Parse(field, System.Globalization.CultureInfo.InvariantCulture);
            return seconds;
        }

        /// <summary>
        /// Keeps the child with the largest width*height; the strict comparison keeps the earlier
        /// child on a tie. E.g. 300x250 (75000) then 320x50 (16000) returns the 300x250 node. Every
        /// child needs numeric width and height attributes; no children gives null with 0x0.
        /// </summary>
        public static XmlNode GetMaxBannerSizeNode(XmlNode parent, out int width, out int height)
        {
            if (parent == null) { width = height = 0; return null; }
            if (parent.ChildNodes == null) { width = height = 0; return null; }

            int c_width, c_height;
            XmlNode c;
            XmlNode ret = null;

            width = height = 0;
            for (int j = 0; j < parent.ChildNodes.Count; ++j)
            {
                c = parent.ChildNodes[j];
                c_width = Int32.Parse(c.Attributes["width"].Value);
                c_height = Int32.Parse(c.Attributes["height"].Value);

                if (width * height < c_width * c_height)
                {
                    ret = c;
                    width = c_width;
                    height = c_height;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns null when skip is false or neither key is present. "skipTime" takes precedence
        /// over "skipTime2", and colons become dots before Double.Parse.
        /// </summary>
        public static double? GetSkipTime(bool skip, Dictionary<string, string> ext)
        {
            if (skip == false) return null;
            if (!ext.ContainsKey("skipTime") && !ext.ContainsKey("skipTime2"))
                return null;

            string skipTime = (ext.ContainsKey("skipTime") ? ext["skipTime"] : ext["skipTime2"]).Replace(":", ".");

            return Double.Parse(skipTime, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Scans only direct children: the last StaticResource and CompanionClickThrough win, while
        /// every CompanionClickTracking URL is appended to data as a click stat. click stays null
        /// when no click-through is present.
        /// </summary>
        public static string GetStaticResource(XmlNode parent, AdmanStatData data, out string click)
        {
            click = null;
            string ret = null;

            for (int j = 0; j < parent.ChildNodes.Count; ++j)
            {
                XmlNode sub_child = parent.ChildNodes[j];

                if(sub_child.Name == "StaticResource")
                {
                    ret = GetXmlCData(sub_child.InnerText);
                }

                if(sub_child.Name == "CompanionClickThrough")
                {
                    click = GetXmlCData(sub_child.InnerText);
                }

                if (sub_child.Name == "CompanionClickTracking")
                {
                    data.Append(AdmanStat.Click, GetXmlCData(sub_child.InnerText));
                }
            }

            return ret;
        }

        /// <summary>
        /// Expects "CDATA[" and "]]&gt;" together; start + 6 skips "CDATA[". E.g.
        /// "&lt;![CDATA[abc]]&gt;": CDATA at 3, content from 9, "]]&gt;" at 12, length 12 - 3 - 6 =
        /// 3, giving "abc". Text without CDATA is returned unchanged, whitespace included.
        /// </summary>
        public static string GetXmlCData(string data)
        {
            int start = data.IndexOf("CDATA");
            if (start == -1) return data;

            return data.Substring(start + 6, data.IndexOf("]]>") - start - 6);
        }

        public static AdmanData ParseXmlAdData(XmlAdData data)
        {
            // Null when no known tag was found anywhere in the document.
            if (data.IsEmpty()) return null;

            XmlNode impression = data.GetNode(TagName.Impression);
            AdmanStatData statData = new AdmanStatData();
            // TrackingEvents, MediaFiles and Extensions are read without null checks, so the
            // document must contain all three; Impression, Duration and CompanionAds may be
            // absent.
            XmlNode trackings = data.GetNode(TagName.TrackingEvents);

            XmlNodeList tracking_list = trackings.ChildNodes;

            // Собираю статистику.
            for(int j= 0; j<tracking_list.Count; ++j)
            {
                // Each tracking child must carry an event attribute, used as the stat key, with
                // the URL as its text.
                XmlNode event_node = tracking_list.Item(j);
                statData.Append(
                    event_node.Attributes["event"].Value,
                    GetXmlCData(event_node.InnerText));
            }

            // Only one Impression is recorded, since XmlAdData keeps a single node per tag.
            if(impression != null)
                statData.Append(AdmanStat.Impression, GetXmlCData(impression.InnerText));

            // Собираю информацию по аудио.
            AdmanSoundData soundData = new AdmanSoundData(
                GetAudioByFormat(data.GetNode(TagName.MediaFiles).ChildNodes),
                GetDuration(data.GetNode(TagName.Duration)));

            // Заполняю информацию о баннере.
            int height, width;
            width = height = 0;
            // Stays empty when there is no banner; with a banner, GetStaticResource resets it to
            // null unless a CompanionClickThrough exists.
            string clickUrl = string.Empty;

            // Null, with 0x0, when CompanionAds is absent or has no children; bannerData is then
            // null too.
            XmlNode banner_parent = GetMaxBannerSizeNode(data.GetNode(TagName.CompanionAds), out width, out height);
            AdmanBannerData bannerData = null != banner_parent ?
                new AdmanBannerData(
                    GetStaticResource(banner_parent, statData, out clickUrl), 
                    width, height)
                : null;

            // Заполняю настройки.
            Dictionary<string, string> extensions = ExtensionsToDict(data.GetNode(TagName.Extensions).ChildNodes, "type");
            // Only "skipTime" sets hasSkip. If "skipTime2" is the only key, hasSkip is false and
            // there is no skip time.
            bool hasSkip = extensions.ContainsKey("skipTime");

            AdmanSettingsData settings = new AdmanSettingsData(
                        hasSkip,
                        GetSkipTime(hasSkip, extensions));

            // Устанавливаю ссылку, если она есть.
            string companionLinkText = null;
            // The text was already unwrapped from CDATA by ExtensionsToDict.
            if (extensions.ContainsKey("linkTxt"))
                companionLinkText = extensions["linkTxt"];


            // The creative id is null when there is no Creative node or it lacks an id attribute.
            return new AdmanData(data.GetNodeAttr(TagName.Creative, "id"),
                clickUrl,
                companionLinkText,
                soundData,
                bannerData,
                statData,
                settings
                );
        }
    }
}
