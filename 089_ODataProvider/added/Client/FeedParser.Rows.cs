// What FeedParser and ODataReader call on the driver's rows and the feed model:
// FeedProperty's Name and EdmType are the J and T the metadata parser fills (FeedParser builds the same schema
// model from a feed: Close puts its properties in a type's Members and MemberMap), IsInferred marks one typed from
// a JSON sample; DataRow2's De/FindNames, the names that match a wildcard pattern ("parentid:*", "name_*"), and
// GetOrdinal, a name's position (in the row's column map when it holds one, else among its names); ToXml/LoadXml,
// a row written as XML and read into another entry's document (FeedParser copies the reader's sample row so);
// StringUtil.SortBy, items in the order of their keys; IStreamContext.Mh, a value at an index set on the output item
// (as ODataReader.AddHeaderRows sets the same header pairs through ph().Mw).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace ODataProvider {
    internal partial class FeedProperty {
        public string Name { get { return J; } set { J = value; } }
        public string EdmType { get { return T; } set { T = value; } }
        public bool IsInferred;
    }

    public partial class DataRow2 {
        public string[] De(string pattern) { return FindNames(pattern); }

        public string[] FindNames(string pattern) {
            List<string> found = new List<string>();
            foreach (string name in ps()) {
                if (GlobMatcher.N(name, pattern)) found.Add(name);
            }
            return found.ToArray();
        }

        public int GetOrdinal(string name) {
            IDictionary map = pk();
            if (map != null && map.Contains(name)) return Convert.ToInt32(map[name]);
            return Array.IndexOf(ps(), name);
        }
    }

    internal partial class ODataEntryReader {
        /// <summary>The row as &lt;item&gt; of &lt;v n="name"&gt; values: those of its positional row in column order when it
        /// holds one, else its named values, as NameValueCollector reads a row (a repeated value once per value; null as
        /// an empty v with nil="1").</summary>
        public string ToXml() {
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true })) {
                writer.WriteStartElement("item");
                IDictionary map = pk();
                ObjectList row = pp();
                if (!px()) {
                    foreach (string name in ps()) {
                        for (int index = 0; index < Dc(name); index++) WriteValue(writer, name, Lq(name, index));
                    }
                } else if (map != null && row != null) {
                    string[] names = new string[map.Count];
                    int[] ordinals = new int[map.Count];
                    int at = 0;
                    foreach (DictionaryEntry column in map) {
                        names[at] = (string)column.Key;
                        ordinals[at++] = Convert.ToInt32(column.Value);
                    }
                    Array.Sort(ordinals, names);
                    for (int i = 0; i < names.Length; i++) {
                        object value = ordinals[i] < row.Count ? row[ordinals[i]] : null;
                        if (value is ObjectList list) {
                            foreach (object item in list) WriteValue(writer, names[i], (string)item);
                        } else {
                            WriteValue(writer, names[i], (string)value);
                        }
                    }
                }
                writer.WriteEndElement();
            }
            return text.ToString();
        }

        private static void WriteValue(XmlWriter writer, string name, string value) {
            writer.WriteStartElement("v");
            writer.WriteAttributeString("n", name);
            if (value == null) writer.WriteAttributeString("nil", "1"); else writer.WriteString(value);
            writer.WriteEndElement();
        }
    }

    internal partial class ODataEntryDocument {
        /// <summary>Adds the values of a row written by ODataEntryReader.ToXml to the entry (the flag, true at the one
        /// call, is not told by it).</summary>
        public void LoadXml(string xml, bool flag) {
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            document.LoadXml(xml);
            foreach (System.Xml.XmlElement value in document.DocumentElement.SelectNodes("v")) {
                Entry.Le(value.GetAttribute("n"), value.GetAttribute("nil") == "1" ? null : value.InnerText);
            }
        }
    }

    public static partial class StringUtil {
        internal static object[] SortBy(ObjectList items, ObjectList keys) {
            object[] sorted = items.ToArray();
            Array.Sort(keys.ToArray(), sorted);
            return sorted;
        }
    }

    internal partial interface IStreamContext {
        void Mh(string name, string value, int index) { ph().Mw(name, value, index); }
    }
}
