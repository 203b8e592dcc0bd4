// Stand-in for the XML parser library's XMLNode: one element with its attributes, text and children, read by path.
using System.Collections.Generic;
using System.Xml;

public class XMLNode
{
	string m_tag;
	Dictionary<string, string> m_attributes = new Dictionary<string, string>();
	string m_text;
	List<XMLNode> m_children = new List<XMLNode>();

	internal XMLNode(XmlElement element)
	{
		m_tag = element.Name;
		foreach (XmlAttribute a in element.Attributes)
		{
			m_attributes[a.Name] = a.Value;
		}
		foreach (XmlNode child in element.ChildNodes)
		{
			if (child is XmlElement)
			{
				m_children.Add(new XMLNode((XmlElement)child));
			}
			else if (child is XmlText || child is XmlCDataSection)
			{
				m_text += child.Value;
			}
		}
	}

	// "@name" gives an attribute, "_text" the element text; null when missing.
	public string GetValue(string path)
	{
		return Find(path) as string;
	}

	// A path ending in a tag name gives those children; null when there are none.
	public XMLNodeList GetNodeList(string path)
	{
		return Find(path) as XMLNodeList;
	}

	// A path ending in an index gives that node; null when missing.
	public XMLNode GetNode(string path)
	{
		return Find(path) as XMLNode;
	}

	// Walks parts split by '>': tag name, index into those children, tag name, ... then "@attr" or "_text".
	object Find(string path)
	{
		object cur = this;
		foreach (string part in path.Split('>'))
		{
			XMLNode node = cur as XMLNode;
			XMLNodeList list = cur as XMLNodeList;
			int index;
			if (node != null && part.StartsWith('@'))
			{
				string value;
				node.m_attributes.TryGetValue(part.Substring(1), out value);
				cur = value;
			}
			else if (node != null && part == "_text")
			{
				cur = node.m_text;
			}
			else if (node != null)
			{
				XMLNodeList found = new XMLNodeList();
				foreach (XMLNode child in node.m_children)
				{
					if (child.m_tag == part)
					{
						found.Add(child);
					}
				}
				cur = found.Count > 0 ? found : null;
			}
			else if (list != null && int.TryParse(part, out index) && index >= 0 && index < list.Count)
			{
				cur = list[index];
			}
			else
			{
				cur = null;
			}
			if (cur == null)
			{
				return null;
			}
		}
		return cur;
	}
}
