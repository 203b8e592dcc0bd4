// Stand-in for the XML parser library's XMLNodeList: the children of one tag name, in document order.
using System.Collections;
using System.Collections.Generic;

public class XMLNodeList : IEnumerable
{
	List<XMLNode> m_nodes = new List<XMLNode>();

	public int Count
	{
		get { return m_nodes.Count; }
	}

	public XMLNode this[int index]
	{
		get { return m_nodes[index]; }
	}

	internal void Add(XMLNode node)
	{
		m_nodes.Add(node);
	}

	public IEnumerator GetEnumerator()
	{
		return m_nodes.GetEnumerator();
	}
}
