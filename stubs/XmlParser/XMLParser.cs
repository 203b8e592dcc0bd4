// Stand-in for the XML parser library: XMLParser.Parse builds an XMLNode tree with System.Xml.
using System.Text.RegularExpressions;
using System.Xml;

public static class XMLParser
{
	// Returns a root above the document elements; several root elements are allowed.
	public static XMLNode Parse(string text)
	{
		// Drop a leading XML declaration so the elements can sit under one wrapper element.
		text = Regex.Replace(text, @"^\uFEFF?\s*<\?xml[^>]*\?>", "");
		XmlDocument doc = new XmlDocument();
		doc.LoadXml("<root>" + text + "</root>");
		return new XMLNode(doc.DocumentElement);
	}
}
