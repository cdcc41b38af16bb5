/*
 * Holds one XmlNode slot per TagName, keyed by the enum name, for VastXml to fill while walking a
 * VAST document. The constructor fixes the key set. Add therefore only replaces slots for known
 * names, and GetNode never misses a key for a TagName value. A slot stays null until a matching
 * node is added.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Adman
{
    public class XmlAdData
    {
        public readonly Dictionary<string, XmlNode> Nodes;

        public XmlAdData()
        {
            Nodes = new Dictionary<string, XmlNode>();
            foreach (TagName tag in Enum.GetValues(typeof(TagName)))
            {
                Nodes.Add(Util.AsString(tag), null);
            }
        }

        public bool HasNodeType(string name)
        {
            return Nodes.ContainsKey(name);
        }

        public bool Add(XmlNode node)
        {
            if(HasNodeType(node.Name))
            {
                Nodes[node.Name] = node;
                return true;
            }
            return false;
        }

        public XmlNode GetNode(object tagName)
        {
            return Nodes[Util.AsString(tagName)];
        }

        public string GetNodeAttr(string key, string attr)
        {
            if (Nodes[key] == null) return null;
            if (Nodes[key].Attributes[attr] == null) return null;

            return Nodes[key].Attributes[attr].Value;
        }

        public string GetNodeAttr(object tagName, string attr)
        {
            return GetNodeAttr(Util.AsString(tagName), attr);
        }

        /// <summary>
        /// True when every slot is still null.
        /// </summary>
        public bool IsEmpty()
        {
            int len = Nodes.Count;
            foreach(XmlNode node in Nodes.Values)
            {
                if(node != null) --len;
            }
            return len == Nodes.Count;
        }
    }
}
