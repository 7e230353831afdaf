/*
 * Presents an IAttributeStore as a DataItem, calling the store's ZH for reads and its cc for
 * writes. Reads convert the store's ArrayList to an ObjectList and pick one value by index; public
 * callers use one-based indexes and GetValueAt uses zero-based ones. Most writers swallow
 * ProviderException, TrySetValue turns it into false, and SetValueOrThrow and RemoveValue let it
 * reach the caller. ServerModeRules separately answers whether a numeric operation code is
 * supported, and codes 1 and 9 depend on the server software the current context reports.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace DataAccess
{
    internal sealed class AttributeAdapter : DataItem
    {
        internal IAttributeStore Store;

        /// <summary>
        /// Label used in the messages of the unsupported operations; the constructor replaces this
        /// default with the store's dK() result.
        /// </summary>
        public string TempName = "_dyntemp";

        public AttributeAdapter(IAttributeStore b)
        {
            this.Store = b;
            TempName = b.dK();
        }

        /// <summary>
        /// Zero-based lookup in which a negative d means no index was given. That is rejected when
        /// e.f() exceeds 1 and otherwise reads index 0. A null list, or d at or past e.f(), gives
        /// null; for example d = 2 with e.f() equal to 2 returns null.
        /// </summary>
        private object GetValueAt(string b, int d) {
            var e = ToList(this.Store.ZH(b));
            if (e == null) {
                return null;
            }
            if (e.f() > 1 && d < 0) {
                throw new ProviderException("mirorel:item", "More than one value is available for the attribute '" + b + "'. Please be explicit by using a name of the form attrname#1.");
            }
            if (d < 0) {
                d = 0;
            }
            if (d >= e.f()) {
                return null;
            }
            return e.f(d);
        }

        public override void CopyFrom(DataItem b, bool d) {
            throw new ProviderException("mirorel:item", "CopyFrom operation is not supported by " + TempName);
        }

        /// <summary>
        /// Index e is one-based: e = 1 becomes 0 before GetValueAt, and 0 or less throws. After the
        /// shift e is never negative, so GetValueAt's multi-value check never fires from here, and
        /// GetValue, which passes 1, reads the first of several values.
        /// </summary>
        public override string GetNthValue(string b, bool d, int e) {
            if (e <= 0) {
                throw new ProviderException("mirorel:item", "Attribute value index cannot be 0. Attribute value index start from 1.");
            }
            e--;
            object j = GetValueAt(b, e);
            if (j == null) {
                return null;
            }
            return j.ToString();
        }

        /// <summary>
        /// Counts on the store's raw list directly and gives 0 when ZH returns null.
        /// </summary>
        public override int CountValues(string b, bool d) {
            var e = this.Store.ZH(b);
            if (e != null) {
                return e.Count;
            }
            return 0;
        }

        public override string GetValue(string b, bool d) {
            return GetNthValue(b, d, 1);
        }

        /// <summary>
        /// A ProviderException is swallowed, so null stands both for a missing attribute and for a
        /// failed read.
        /// </summary>
        public override ObjectList GetList(string b, bool d) {
            try {
                return ToList(this.Store.ZH(b));
            } catch (ProviderException) {
            }
            return null;
        }

        /// <summary>
        /// Only d.h(0), cast to string, is written; a null or empty list writes nothing.
        /// </summary>
        public override void SetList(string b, ObjectList d) {
            if (d != null && d.f() > 0) {
                try {
                    this.Store.cc(b, (string) d.h(0));
                } catch (ProviderException) {
                }
            }
        }

        public override void SetValue(string b, string d) {
            try {
                this.Store.cc(b, d);
            } catch (ProviderException) {
            }
        }

        /// <summary>
        /// A null pattern becomes "*". Each store name for which AttributeKeys.Cm(name, pattern)
        /// returns true is kept, and a null name array gives an empty list.
        /// </summary>
        public override ObjectList GetNames(string b, bool d) {
            if (b == null) {
                b = "*";
            }
            var e = this.Store.dB();
            var j = new ObjectList();
            for (var m = 0; e != null && m < e.Length; m++) {
                var p = e[m];
                if (AttributeKeys.Cm(p, b)) {
                    j.Add(p);
                }
            }
            return j;
        }

        public override void Touch(string b, string d) {}

        public override void ResetValue(string b, string d) {}

        public override bool TrySetValue(string b, string d) {
            try {
                this.Store.cc(b, d);
                return true;
            } catch (ProviderException) {
                return false;
            }
        }

        public override void SetValueOrThrow(string b, string d) {
            this.Store.cc(b, d);
        }

        public override void AppendValue(string b, string d) {
            throw new ProviderException("mirorel:item", "appendAttr operation is not supported by " + TempName);
        }

        public override string GetRawValue(string b) {
            return null;
        }

        public override void RemoveValue(string b) {
            this.Store.cc(b, null);
        }

        public override ColumnIndex CreateCollection() {
            return new ColumnIndex();
        }

        /// <summary>
        /// A list that already is an ObjectList is returned as the same instance; any other list is
        /// wrapped in a new ObjectList.
        /// </summary>
        private static ObjectList ToList(System.Collections.ArrayList b) {
            if (b == null) {
                return null;
            }
            if ((object) b is ObjectList) {
                return (object) b as ObjectList;
            }
            return new ObjectList((System.Collections.ICollection) b);
        }
    }

    internal sealed class ServerModeRules
    {
        /// <summary>
        /// True only when a current context exists and its SERVER_SOFTWARE entry from
        /// OpenSection().N starts with a fixed prefix.
        /// </summary>
        internal static bool IsDesktopServer() {
            var a = ContextProvider.CurrentContext();
            if (a != null && a.OpenSection().N("SERVER_SOFTWARE").StartsWith("MelmeTro Desktop Server")) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Codes 2, 3, 4, 5, 7, 8, 10 and 12 are always supported. Code 1 is supported only when
        /// IsDesktopServer is false, code 9 only when it is true, and every other code is not.
        /// </summary>
        internal static bool IsSupportedOperation(int a) {
            bool b;
            switch (a) {
            case 1:
                if (IsDesktopServer()) {
                    b = false;
                } else {
                    b = true;
                }
                break;
            case 2:
            case 8:
            case 3:
                b = true;
                break;
            case 4:
                b = true;
                break;
            case 5:
            case 7:
                b = true;
                break;
            case 10:
                b = true;
                break;
            case 12:
                b = true;
                break;
            case 9:
                if (IsDesktopServer())
                    b = true;
                else
                    b = false;
                break;
            default:
                b = false;
                break;
            }
            return b;
        }
    }
}
