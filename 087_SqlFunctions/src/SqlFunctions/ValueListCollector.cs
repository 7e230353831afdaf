/*
 * Works like the keyed name/value collector, but appends to a flat list, so names sit at even
 * positions and their values at the following odd positions.
 */
namespace SqlFunctions {
    using System;
    using System.Xml.Serialization;
    
    using EvdeFen.Sql;
    
    internal sealed class ValueListCollector : XmlEventWriter {
	private string currentName;
	public ItemList<string> GetValueList() {
	    return values;
	}
	public override void OnStartElement(string a, string c, string d, bool f) {
	    currentName = null;
	    base.OnStartElement(a, c, d, f);
	    if (isCapturing && parser.b() > 0) {
		string g = parser.k(0);
		if (g != null && StringHelper.n(g, "name")) {
		    currentName = parser.L(0);
		}
	    }
	}
	public override void OnEndElement(string a, string c, string d, bool f) {
	    // IndexOf searches the entire list, values included, so a name equal to any earlier stored
	    // name or value is skipped.
	    if (isCapturing && currentName != null && !StringUtil2.ge(currentName) && captureBuffer != null && values.IndexOf(currentName) < 0) {
		values.Add(currentName);
		values.Add(captureBuffer.ToString());
	    }
	    base.OnEndElement(a, c, d, f);
	}
	private ItemList<string> values = new ItemList<string>();
    }
}
