using System.Xml;

/// <summary>
/// Reads XML text into the XMLNode tree that XMLNode.GetNode, GetNodeList and GetValue walk. Each
/// element is an XMLNode holding "_name", "_text" (its text, trimmed), "@name" for each attribute,
/// and an XMLNodeList under each child element name. The returned root holds the document element
/// in its list, so "language>0>string" reaches the string elements of a language file.
/// </summary>
public class XMLParser {

	public XMLNode Parse(string content){
		XMLNode root = new XMLNode();
		root["_name"] = string.Empty;
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(content);
		AddChild(root, doc.DocumentElement);
		return root;
	}

	private void AddChild(XMLNode parent, XmlElement element){
		XMLNode node = new XMLNode();
		node["_name"] = element.Name;
		string text = string.Empty;
		foreach(XmlAttribute attribute in element.Attributes)
			node["@" + attribute.Name] = attribute.Value;
		foreach(XmlNode child in element.ChildNodes){
			if(child is XmlElement)
				AddChild(node, (XmlElement)child);
			else if(child is XmlText || child is XmlCDataSection)
				text += child.Value;
		}
		node["_text"] = text.Trim();

		XMLNodeList list = parent[element.Name] as XMLNodeList;
		if(list == null){
			list = new XMLNodeList();
			parent[element.Name] = list;
		}
		list.Add(node);
	}
}
