/*
 * Keeps a list of string key/value pairs and loads it from an XML element given to the
 * constructor.
 */
using System.Collections.Generic;
using System.Xml;

internal sealed partial class AttributeMap
{
  private List<NamePair> _listeCouleurs;

  public AttributeMap(XmlElement xmlElement)
  {
    // With a null element nothing is loaded.
    if (xmlElement is not null)
    {
      ChargerFondEcrans(xmlElement);
    }
  }

  private sealed class NamePair
  {
    public readonly string Key;
    public readonly string Value;

    public NamePair(string key, string value)
    {
      Key = key;
      Value = value;
    }
  }
}
