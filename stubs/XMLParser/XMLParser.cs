// Stand-in for XMLParser (outside library): XMLParser.Parse, XMLNode.GetNodeList/GetValue, XMLNodeList, handed on to System.Xml.
using System.Collections.Generic;
using System.Xml;

public class XMLParser
{
	public XMLNode Parse(string content)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(content);
		return new XMLNode(doc);
	}
}

public class XMLNode
{
	XmlNode xml;

	public XMLNode(XmlNode xml)
	{
		this.xml = xml;
	}

	// "A>0>B": the child elements named A, the first of them, its child elements named B.
	public XMLNodeList GetNodeList(string path)
	{
		string[] parts = path.Split('>');
		XmlNode current = xml;
		XMLNodeList list = null;
		for (int i = 0; i < parts.Length; i++)
		{
			if (i % 2 == 0)
			{
				list = new XMLNodeList();
				foreach (XmlNode child in current.ChildNodes)
					if (child.NodeType == XmlNodeType.Element && child.Name == parts[i])
						list.Add(new XMLNode(child));
			}
			else
				current = ((XMLNode)list[int.Parse(parts[i])]).xml;
		}
		return list;
	}

	// "@Name": the attribute's value, null when the node has no such attribute.
	public string GetValue(string path)
	{
		XmlAttribute attribute = xml.Attributes[path.Substring(1)];
		return attribute == null ? null : attribute.Value;
	}
}

public class XMLNodeList
{
	List<XMLNode> nodes = new List<XMLNode>();

	public int Count
	{
		get { return nodes.Count; }
	}

	public object this[int index]
	{
		get { return nodes[index]; }
	}

	internal void Add(XMLNode node)
	{
		nodes.Add(node);
	}
}
