/*
 * Holds one XML element's prefix, local name, namespace URI and attribute list, with attributes
 * stored as NamespaceBinding objects. The qualified name is "prefix:local", or just the local name
 * when the prefix is empty, so "D:href" or "href".
 */
using System;
using System.Data.CData.Shared;
using System.Resources;

namespace DataAccess
{
	internal sealed class XmlElementNode2
	{
		public ObjectList3 Attributes = new ObjectList3();
		public string LocalName;
		public string Prefix;
		public string NamespaceUri;
		public bool IsDefault;
		public XmlElementNode2() : this("", "", "")
		{
		}
		
		public XmlElementNode2(string prefix, string localName, string namespaceUri)
		{
			LocalName = localName;
			NamespaceUri = namespaceUri;
			Prefix = prefix;
		}
		
		public string GetQualifiedName()
		{
			if (Prefix.Length > 0)
			{
				return Prefix + ":" + LocalName;
			}
			else
			{
				return LocalName;
			}
		}
		
		public NamespaceBinding AddAttribute(string name, string value)
		{
			NamespaceBinding attribute = new NamespaceBinding(value, name);
			Attributes.Add(attribute);
			return attribute;
		}
		
		public NamespaceBinding FindAttribute(string name)
		{
			// Searching from the end returns the most recently added attribute with that name, so
			// adding a name twice shadows the earlier value.
			for (int index = Attributes.Count - 1; index >= 0; index--)
			{
				NamespaceBinding attribute = (NamespaceBinding) Attributes[index];
				if (attribute.q().Equals(name))
				{
					return attribute;
				}
			}
			return null;
		}
	}
}
