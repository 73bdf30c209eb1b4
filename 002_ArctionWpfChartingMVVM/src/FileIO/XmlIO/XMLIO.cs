/*
 * Maps XML elements to and from a tree of nodes: StyledNode reads an element's attributes into its
 * attribute table and writes itself back as an element, and TextNode holds plain text. On reading,
 * style and transform become NodeStyle and NodeTransform objects and every other attribute stays a
 * string. On writing, a node emits its attributes and then each subnode in turn, so the tree is
 * written depth-first. TextNode rejects sub nodes and attributes by throwing XmlRenderException.
 */
using System;
using System.Xml;
using System.Diagnostics.CodeAnalysis;

namespace FileIO.XmlIO
{
	#region data structure classes

	/// <summary>
	/// Node with style and transform attributes held as objects.
	/// </summary>
	internal class StyledNode : XMLTreeNode
	{
		public StyledNode()
		{
		}
		public StyledNode(string aname) : base(aname)
		{
		}

		/// <summary>
		/// Style and transform go through the property setters so they are stored parsed; any other
		/// attribute is stored as its raw string value through the indexer.
		/// </summary>
		public override void SetAttributes(XmlDocument aDocument, XmlElement aElement)
		{
			foreach (XmlAttribute attrib in aElement.Attributes)
			{
				if (attrib.Name == "style")
					Style = new NodeStyle(attrib.Value);
				else if (attrib.Name == "transform")
					Transform = new NodeTransform(attrib.Value);
				else
					this[attrib.Name] = attrib.Value;
			}
		}

		public override void GetXML(XmlDocument aDocument, XmlElement aElement)
		{
			XmlElement node = aDocument.CreateElement("", TagName, aDocument.NamespaceURI);
			foreach (string attName in attributes_.Keys)
			{
				if (attName == "style")
				{
					WriteStyle(aDocument, node, attributes_[attName]);
				}
				else if (attName == "transform")
				{
					WriteTransform(aDocument, node, attributes_[attName]);
				}
				else
				{
					// When SetAttribute throws for a name, the name is split at ':' into prefix
					// and local name and written as a namespaced attribute instead, e.g. "a:b"
					// gives prefix "a" and local name "b".
					try
					{
						node.SetAttribute(attName, aDocument.NamespaceURI, attributes_[attName].ToString());
					}
					catch (Exception)
					{
						char[] separator = new char[] { ':' };
						XmlAttribute attribute = aDocument.CreateAttribute(attName.Split(separator)[0], attName.Split(separator)[1], "http://namespaces.example/node");
						attribute.Value = attributes_[attName].ToString();
						node.SetAttributeNode(attribute);
					}
				}
			}
			// Subnodes are written into the new element before it is attached, so each child ends
			// up nested under this node.
			foreach (object subnode in subNodes_)
				((XMLTreeNode)subnode).GetXML(aDocument, node);

			// A null parent element means this node becomes the document's root.
			if (aElement != null)
				aElement.AppendChild(node);
			else
				aDocument.AppendChild(node);
		}

		/// <summary>
		/// Style of the node
		/// </summary>
		public NodeStyle Style
		{
			get
			{
				// A missing entry gets a new empty style, a stored NodeStyle is returned as is,
				// and any other value is parsed from its string; the result is saved back so later
				// reads return the same object.
				object o = attributes_["style"];
				NodeStyle style = null;
				if (o == null)
				{
					style = new NodeStyle();
					attributes_["style"] = style;
					return style;
				}
				if (o.GetType() == typeof(NodeStyle))
					return (NodeStyle)o;
				style = new NodeStyle(o.ToString());
				attributes_["style"] = style;
				return style;
			}
			set
			{
				attributes_["style"] = value;
			}
		}

		/// <summary>
		/// Transform of the node
		/// </summary>
		public NodeTransform Transform
		{
			get
			{
				object o = attributes_["transform"];
				NodeTransform transform = null;
				if (o == null)
				{
					transform = new NodeTransform();
					attributes_["transform"] = transform;
					return transform;
				}
				if (o.GetType() == typeof(NodeTransform))
					return (NodeTransform)o;
				transform = new NodeTransform(o.ToString());
				attributes_["transform"] = transform;
				return transform;
			}
			set
			{
				attributes_["transform"] = value;
			}
		}

		private void WriteStyle(XmlDocument aDocument, XmlElement aElement, object value)
		{
			// Values never converted to NodeStyle are written out unchanged through ToString.
			if (value.GetType() != typeof(NodeStyle))
			{
				aElement.SetAttribute("style", aDocument.NamespaceURI, value.ToString());
				return;
			}
			NodeStyle style = (NodeStyle)value;
			aElement.SetAttribute("style", aDocument.NamespaceURI, style.ToString());
			aDocument.CreateEntityReference("style");
		}

		private void WriteTransform(XmlDocument aDocument, XmlElement aElement, object value)
		{
			aElement.SetAttribute("transform", aDocument.NamespaceURI, value.ToString());
		}
	}

	/// <summary>
	/// Node holding plain text content.
	/// </summary>
	internal class TextNode : XMLTreeNode
	{
		private string text_;

		public TextNode()
		{
		}
		public TextNode(string aText)
		{
			Text = aText;
		}

		public override string TagName
		{
			get
			{
				return "Text";
			}
		}

		public override void AddGraphicsDataFile(XMLTreeNode value)
		{
			// Text nodes are leaves, so adding a child always fails.
			throw new XmlRenderException("Text node can not have sub nodes!");
		}

		public override void AddGraphicsDataFiles(params XMLTreeNode[] aDataFiles)
		{
			throw new XmlRenderException("Text node can not have sub nodes!");
		}

		/// <summary>
		/// Text content of this node
		/// </summary>
		public string Text
		{
			get
			{
				return text_;
			}
			set
			{
				text_ = value;
			}
		}

		public override void SetAttributes(XmlDocument aDocument, XmlElement aElement)
		{
			// Text nodes carry no attributes, so SetAttributes cannot be used to fill one from an
			// element.
			throw new XmlRenderException("Text node can not have attributes!", "");
		}

		public override void GetXML(XmlDocument aDocument, XmlElement aElement)
		{
			// The text is written as a text node rather than an element, so the "Text" tag name
			// never appears in the output.
			XmlText text = aDocument.CreateTextNode(text_);
			if (aElement != null)
				aElement.AppendChild(text);
			else
				aDocument.AppendChild(text);
		}
	}

    #endregion data structure classes

}
