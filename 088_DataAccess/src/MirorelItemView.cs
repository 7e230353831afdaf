using System;
using System.Collections;
using System.Data;

namespace DataAccess
{
    /// <summary>
    /// A view over a data item giving access to its attributes and values.
    /// </summary>
    internal sealed class MirorelItemView : ConnectionProperties2
    {
        private string nameSpace;
        private string prefix;
        private DataItem row;
        private bool writable;
        /// <summary>
        /// Passed to every name lookup. It is never changed in this class.
        /// </summary>
        private bool lookupFlag = true;

        public MirorelItemView(DataItem a)
        {
            row = a;
        }

        public MirorelItemView(DataItem a, bool b)
        {
            row = a;
            writable = b;
        }

        /// <summary>
        /// Throws ReadOnlyException unless the view was made writable. All setters follow this
        /// rule.
        /// </summary>
        public void SetValue(string a, string b) {
            if (!writable) {
                throw new ReadOnlyException();
            }
            // Names without a colon get the namespace prefix once SetNamespace has been called.
            if (nameSpace != null && a.IndexOf(':') == -1) {
                a = prefix + a;
            }
            row.jH(a, b);
        }

        public void SetValues(string a, ObjectList b) {
            if (!writable) {
                throw new ReadOnlyException();
            }
            if (nameSpace != null && a.IndexOf(":") == -1) {
                a = prefix + a;
            }
            row.E(a, b);
        }

        public void SetValueList(string a, System.Collections.ArrayList b)
        {
            if (b == null)
            {
                return;
            }
            ObjectList e=null;
            if (b is ObjectList) {
                e = (ObjectList) b;
            } else {
                e = new ObjectList(b);
            }
            SetValues(a, e);
        }

        public void RemoveAttribute(string a)
        {
            if (!writable) {
                throw new ReadOnlyException();
            }
            // No namespace prefix is added here, unlike the setters.
            row.XtL(a);
        }

        public void CopyFrom(ConnectionProperties2 a)
        {
            MirorelItemView b=null;
            if (!writable) {
                throw new ReadOnlyException();
            }
            if (a is MirorelItemView) {
                b = (MirorelItemView) a;
            } else {
                throw new ProviderException("mirorel:item", "The item specified to copy the values from is not an MelmeTro item.");
            }

            DataItem e=b.GetRow();
            // The source and this row must have the same case sensitivity.
            if (e.l() ^ row.l()) {
                throw new ProviderException("mirorel:item", "You can only copy from similar items.");
            }
            if (e.l()) {
                row.ID(e.n());
                row.IC(e.R());
                ObjectList2 g=row.o();
                ObjectList2 h=e.o();
                // The child lists are compared by reference, so a row copied onto itself is not
                // doubled.
                if (g != h) {
                    for (int j = 0; j < h.C(); j++) {
                        DataItem k=(DataItem) h.R(j);
                        g.Add(k);
                    }
                }
            } else {
                row.IT(e.w());
                ObjectList2 l=row.o();
                ObjectList2 m=e.o();
                if (l != m) {
                    for (int r = 0; r < m.C(); r++) {
                        DataItem t=(DataItem) m.R(r);
                        l.Add(t);
                    }
                }
            }
        }

        public int GetValueCount(string a)
        {
            return row.x(a);
        }

        public string GetValue(string a)
        {
            return row.jO(a, lookupFlag);
        }

        public string GetValueAt(string a, int b)
        {
            // The value index is 0-based here, but the row takes a 1-based position.
            return row.rI(a, lookupFlag, b + 1);
        }

        public string GetValueByIndex(int a)
        {
            return row.E(a);
        }

        public string GetValueAtIndex(int a, int b)
        {
            return row.jO(a, b);
        }

        public int GetCount(string a)
        {
            return row.sZ(a, lookupFlag);
        }

        public int GetCountAt(int a)
        {
            return row.J(a);
        }

        public DataItem GetRow()
        {
            return row;
        }

        public string GetDisplayValue(string a)
        {
            return row.Xtc(a);
        }

        public bool IsWritable()
        {
            return writable;
        }

        public string[] GetNames()
        {
            return GetNamesMatching(null);
        }

        public string[] GetNamesMatching(string a)
        {
            ObjectList b=row.jy(a, lookupFlag);
            string[] e=new string[b.f()];
            for (int g = 0; g < b.f(); g++) {
                e[g] = (string) b.h(g);
            }
            return e;
        }

        public void SetAttribute(string a, string b) {
            if (!writable) {
                throw new ReadOnlyException();
            }
            if (nameSpace != null && a.IndexOf(':') == -1) {
                a = prefix + a;
            }
            row.jQ(a, b);
        }

        public void SetValueAt(string a, string b, int e) {
            if (!writable) {
                throw new ReadOnlyException();
            }
            if (nameSpace != null && a.IndexOf(':') == -1) {
                a = prefix + a;
            }
            // Case-sensitive rows set the position directly. Others store it as a name with the
            // suffix "#n".
            if (row.l()) {
                // Sets the value for the specified index.
                row.rm(a, b, e);
            } else {
                // We are adding the index + 1 because the names are 1-indexed.
                row.jQ(a + "#" + (e + 1), b);
            }
        }

        public void SetValueByIndex(int a, string b) {
            if (!writable) {
                throw new ReadOnlyException();
            }
            row.jQ(a, b);
        }

        public void SetValueAtIndex(int a, string b, int e) {
            if (!writable) {
                throw new ReadOnlyException();
            }
            // Sets the value at <index> for the value at position <valueIndex>
            // Basically accessing a multi-value name/value pair
            row.rm(a, b, e);
        }

        public void SetNamespace(string a)
        {
            // A null namespace leaves the current one unchanged, so the prefix cannot be cleared.
            if (a != null) {
                nameSpace = a;
                prefix = a + ":";
            }
        }

        public void SetDirect(string a, string b) {
            if (!writable) {
                throw new ReadOnlyException();
            }
            row.jt(a, b);
        }

        public void SetWritable(bool a)
        {
            writable = a;
        }

        public override string ToString()
        {
            string a="<table>";
            string[] b=GetNames();
            for (int e = 0; e < b.Length; e++) {
                try {
                    int g=GetCount(b[e]);
                    for (int h = 0; h < g; h++) {
                        string j=b[e];
                        // The "#n" suffix is only added to names with more than one value,
                        // matching the form GetValueAt asks for.
                        if (g > 1) {
                            j += "#" + (h + 1);
                        }
                        string k=GetValueAt(b[e], h);
                        a += "<tr>";
                        a += "<td>" + j + "</td>";
                        a += "<td>" + k + "</td>";
                        a += "</tr>";
                    }
                } catch (System.Exception l) {
                    // OK
                }
            }
            a += "</table>";
            return a;
        }

        public void SetCaseSensitivity(bool a)
        {
            row.Ia(a);
        }

        /// <summary>
        /// Determine if the item is case sensitive.
        /// </summary>
        /// <returns>   true if it is, false otherwise.  </returns>
        public bool IsCaseSensitive() {
            return row.l();
        }

        /// <summary>
        /// Get the attribute names or keys.
        /// </summary>
        /// <returns> The data structure containing the attribute names or keys. </returns>
        public System.Collections.Hashtable GetAttributes()
        {
            return row.n();
        }

        /// <summary>
        /// Set the list of attribute names or keys.
        /// NOTE: This method is for internal use only and should not be used.
        /// </summary>
        /// <param name="a">
        /// The data structure containing the attribute names or keys. </param>
        public void SetAttributes(System.Collections.Hashtable a)
        {
            ColumnIndex b=null;
            if (a is ColumnIndex) {
                b = (ColumnIndex) a;
            } else {
                b = new ColumnIndex(a);
            }
            row.ID(b);
        }

        /// <summary>
        /// Get the values of all the attribute names.
        /// </summary>
        /// <returns>
        /// The data structure containing the the list of values. </returns>
        public System.Collections.ArrayList GetItems()
        {
            return row.R();
        }

        /// <summary>
        /// Set the values of all the attribute names.
        /// NOTE: This method is for internal use only and should not be used.
        /// </summary>
        /// <param name="a">
        /// The data structure containing the the list of values. </param>
        public void SetItems(System.Collections.ArrayList a)
        {
            ObjectList b=null;

            if (a is ObjectList) {
                b = (ObjectList) a;
            } else {
                b = new ObjectList(a);
            }
            row.IC(b);
        }
    }
}
