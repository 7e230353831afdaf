/*
 * Carries a named attribute as raw bytes, optionally with the string it came from, plus flags and
 * a DecodingOptions object that shapes what GetValue returns. Decoding runs on every GetValue
 * call. It applies only to names ending in "GUID" or "Sid" when the matching option is on; in
 * every other case the raw bytes come back unchanged.
 */
using System;

namespace ODataProvider
{
    internal sealed class AttributeValue : AmqpObject
    {
        private int flags;

        private string name;

        private byte[] rawValue;

        private string stringValue;

        private DecodingOptions syntax;
        public AttributeValue()
            : this("", "", 0)
        {
        }

        /// <summary>
        /// The string is turned into the raw bytes through StringHelper.WM and also kept as given,
        /// so GetStringValue returns the caller's text.
        /// </summary>
        public AttributeValue(string name, string value, int flags)
            : this(name, StringHelper.WM(value), flags)
        {
            this.stringValue = value;
        }

        public AttributeValue(string name, byte[] value, int flags)
            : this(null, name, value, flags)
        {
        }

        public AttributeValue(DecodingOptions syntax, string name, byte[] value, int flags)
        {
            this.syntax = syntax;
            this.flags = flags;
            this.name = name;
            this.rawValue = value;
        }

        public int GetFlags()
        {
            return this.flags;
        }

        public string GetName()
        {
            return this.name;
        }

        public byte[] GetRawValue()
        {
            return this.rawValue;
        }

        public byte[] GetValue()
        {
            return this.Decode(this.GetRawValue());
        }

        public string GetStringValue()
        {
            return this.stringValue;
        }

        /// <summary>
        /// Clearing stringValue stops it from describing bytes that no longer match it.
        /// </summary>
        public void SetRawValue(byte[] value)
        {
            this.rawValue = value;
            this.stringValue = null;
        }

        public void SetSyntax(DecodingOptions value)
        {
            this.syntax = value;
        }
        /// <summary>
        /// Any exception while decoding is swallowed and the raw array is returned as it is. The
        /// name checks are ordinal, so endings such as "guid" or "SID" do not match.
        /// </summary>
        private byte[] Decode(byte[] value)
        {
            byte[] result = value;
            try
            {
                if (this.syntax != null && !StringHelper.ia(this.name) && value != null && value.Length != 0)
                {
                    if (this.syntax.y() && this.name.EndsWith("GUID", System.StringComparison.Ordinal))
                    {
                        result = this.syntax.QV(StringHelper.iy(value));
                    }
                    else if (this.syntax.f() && this.name.EndsWith("Sid", System.StringComparison.Ordinal) && value.Length >= 8)
                    {
                        int offset = 0;
                        string text = "S";
                        text = text + "-" + value[offset++];
                        int subAuthorityCount = value[offset++];
                        text = text + "-" + StringHelper.MI(value, offset, 6);
                        offset += 6;
                        for (int i = 0; i < subAuthorityCount; i++)
                        {
                            text = text + "-" + StringHelper.MY(value, offset, 4);
                            offset += 4;
                        }
                        result = this.syntax.QV(text);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the same rawValue array and
        /// DecodingOptions instance as the original.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }

        public override string Ib()
        {
            // Reports "UTF-8" once syntax.u() is 3 or more; without a syntax object it defers to
            // the base class.
            if (this.syntax != null && this.syntax.u() >= 3)
            {
                return "UTF-8";
            }
            return base.Ib();
        }
    }
}
