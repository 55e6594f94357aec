// Stand-in for the NanoXML reader of TObject.Shared, which no package registry serves. It has only
// the members the parser calls, and hands the parsing itself to System.Xml. The DTD a MusicXML file
// names is ignored, so no file is ever fetched from the network.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace TObject.Shared {
	public class NanoXMLDocument
	{
		public NanoXMLNode rootNode { get; }

		public NanoXMLDocument(string xml)
		{
			var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };

			using (var reader = XmlReader.Create(new StringReader(xml), settings))
			{
				rootNode = new NanoXMLNode(XElement.Load(reader));
			}
		}
	}

	public class NanoXMLNode
	{
		public string name { get; }
		/// <summary>
		/// The element's own text, without the text of its child elements.
		/// </summary>
		public string value { get; }
		public List<NanoXMLNode> subNodes { get; }
		/// <summary>
		/// Null when the element has no attributes.
		/// </summary>
		public List<NanoXMLAttribute> attributes { get; }

		internal NanoXMLNode(XElement element)
		{
			name = element.Name.LocalName;
			value = string.Concat(element.Nodes().OfType<XText>().Select(text => text.Value));
			subNodes = element.Elements().Select(child => new NanoXMLNode(child)).ToList();

			if (element.HasAttributes)
				attributes = element.Attributes().Select(attribute => new NanoXMLAttribute(attribute.Name.LocalName, attribute.Value)).ToList();
		}

		/// <summary>
		/// The child elements of that name, or null when there are none.
		/// </summary>
		public List<NanoXMLNode> SelectNodes(string nodeName)
		{
			var nodes = subNodes.FindAll(node => node.name == nodeName);

			return nodes.Count > 0 ? nodes : null;
		}

		public NanoXMLNode SelectSingleNode(string nodeName)
		{
			return subNodes.Find(node => node.name == nodeName);
		}

		public NanoXMLAttribute GetAttribute(string attributeName)
		{
			return attributes?.Find(attribute => attribute.name == attributeName);
		}
	}

	public class NanoXMLAttribute
	{
		public string name { get; }
		public string value { get; }

		internal NanoXMLAttribute(string name, string value)
		{
			this.name = name;
			this.value = value;
		}
	}
}
