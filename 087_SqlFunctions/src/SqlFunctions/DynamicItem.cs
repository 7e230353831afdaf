/*
 * Adapts an IContextValue to the AttributeItem interface, so values held by that source can be
 * read and written by name like item attributes. Reads go through GetValues and come back as an
 * ObjectList; writes pass one string to SetValue. Namespace, merge and append operations are
 * either no-ops or rejected. None of the members here consult their useprivate flags.
 */
using System;
using System.Collections;

using SqlFunctions;
namespace SqlFunctions
{
    internal sealed class DynamicItem : AttributeItem
    {
        /// <summary>
        /// Replaced in the constructor by the source's own name; used only to build error messages
        /// for unsupported operations.
        /// </summary>
        public string itemName = "_dyntemp";

        internal IContextValue attributes;
        
        public DynamicItem(IContextValue source)
        {
            attributes = source;
            itemName = source.GetName();
        }

        /// <summary>
        /// ind is zero-based, and a negative value means no index was given, which is only allowed
        /// while the attribute has at most one value. For example, two values with ind -1 throws,
        /// and ind 2 with two values returns null. A missing attribute returns null before any
        /// index check.
        /// </summary>
        private object FindValue(string key, int ind)
        {
            ObjectList attr = ToObjectList(attributes.GetValues(key));

            if (attr == null)
            {
                return null;
            }

            if (attr.GetCount() > 1 && ind < 0)
            {
                throw new ProviderException("mirorel:item", "More than one value is available for the attribute '" + key + "'. Please be explicit by using a name of the form attrname#1.");
            }

            if (ind < 0)
            {
                ind = 0;
            }

            if (ind >= attr.GetCount())
            {
                return null;
            }

            return attr.Fetch(ind);
        }

        public override void MergeFrom(AttributeItem _rsi, bool useprivate)
        {
            throw new ProviderException("mirorel:item", "CopyFrom operation is not supported by " + itemName);
        }

        /// <summary>
        /// The index is one-based, so index 1 reads FindValue(attrname, 0). Returns null when the
        /// attribute is missing or the index is past its last value; otherwise returns the stored
        /// object's ToString.
        /// </summary>
        public override String GetIndexedValue(string attrname, bool useprivate, int index)
        {
            if (index <= 0)
            {
                throw new ProviderException("mirorel:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
            }

            //Attribute value index starts from 1, Conversion to base 0
            index--;
            object ret = FindValue(attrname, index);
            if (ret == null)
            {
                return null;
            }

            return ret.ToString();
        }

        /// <summary>
        /// Counts on the raw ArrayList from the source without converting it; a missing attribute
        /// counts as 0.
        /// </summary>
        public override int CountValuesIn(string attrname, bool useprivate)
        {
            ArrayList attrvals = attributes.GetValues(attrname);

            if (attrvals != null)
            {
                return attrvals.Count;
            }

            return 0;
        }

        public override String GetFirstValue(string attrname, bool useprivate)
        {
            return GetIndexedValue(attrname, useprivate, 1);
        }

        /// <summary>
        /// A ProviderException from the source is swallowed and reported as null, the same result
        /// as a missing attribute.
        /// </summary>
        public override ObjectList FindValues(string attrname, bool useprivate)
        {
            try
            {
                return ToObjectList(attributes.GetValues(attrname));
            }
            catch (ProviderException)
            {
            }
            return null;
        }

        /// <summary>
        /// Only the first element is stored, cast to string, and any later elements are dropped. A
        /// null or empty list leaves the attribute untouched, and write failures are ignored.
        /// </summary>
        public override void ReplaceAttributeValues(string attrname, ObjectList values)
        {
            if (values != null && values.GetCount() > 0)
            {
                try
                {
                    attributes.SetValue(attrname, (String)values.GetAt(0));
                }
                catch (ProviderException)
                {
                }
            }
        }

        /// <summary>
        /// Same write as TrySetAttribute and AddAttribute: this one ignores failures,
        /// TrySetAttribute reports them as false, and AddAttribute lets them propagate.
        /// </summary>
        public override void ReplaceAttribute(string attrname, string values)
        {
            try
            {
                attributes.SetValue(attrname, values);
            }
            catch (ProviderException)
            {
            }
        }

        /// <summary>
        /// A null prefix becomes the pattern "*". Each name from GetNames is tested with
        /// MirorelUtils.MatchesPattern, and traverse is not used. If the source returns no names,
        /// an empty list comes back.
        /// </summary>
        public override ObjectList MatchKeys(string prefix, bool traverse)
        {
            if (prefix == null)
            {
                prefix = "*";
            }

            string[] rsp_attrs = attributes.GetNames();

            ObjectList retnames = new ObjectList();

            for (int i = 0; rsp_attrs != null && i < rsp_attrs.Length; i++)
            {
                string rsp_attr = rsp_attrs[i];
                if (MirorelUtils.MatchesPattern(rsp_attr, prefix) == true)
                {
                    retnames.Add(rsp_attr);
                }
            }
            return retnames;
        }

        public override void AddNamespace(string prefix, string uri)
        {
            //No such construct for this item
            return;
        }

        public override void RemoveNamespace(string prefix, string uri)
        {
            //No such construct for this item
            return;
        }

        public override bool TrySetAttribute(string attrname, string value)
        {
            try
            {
                attributes.SetValue(attrname, value);
                return true;
            }
            catch (ProviderException)
            {
            }
            return false;
        }

        public override void AddAttribute(string attrname, string value)
        {
            attributes.SetValue(attrname, value);
        }

        public override void SetAttribute(string attrname, string value)
        {
            throw new ProviderException("mirorel:item", "appendAttr operation is not supported by " + itemName);
        }

        public override string GetNamespaceUri(string attrname)
        {
            return null;
        }

        /// <summary>
        /// Removal is a SetValue with null, so the source's handling of null decides whether the
        /// entry disappears.
        /// </summary>
        public override void RemoveAttributes(string attrname)
        {
            attributes.SetValue(attrname, null);
        }

        /// <summary>
        /// Returns a fresh empty table on every call.
        /// </summary>
        public override SynchronizedHashtable GetNamespaces()
        {
            return new SynchronizedHashtable();
        }

        //convert any non-ObjectList list to an ObjectList. Return input if input is already an ObjectList.
        private static ObjectList ToObjectList(ArrayList obj)
        {
            if (obj == null)
            {
                return null;
            }

            if (obj is ObjectList)
            {
                return ((ObjectList)obj);
            }

            return new ObjectList(obj);
        }

    }
}
