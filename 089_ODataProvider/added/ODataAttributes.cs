// Designer attributes of the OData connection-string builder, which its properties carry (the
// Connect driver, 087, declares the same pair for its builder).
using System;

namespace System.Data.CData.OData {
    /// <summary>The values a string property of the builder may take, comma-separated.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class CandidateValueAttribute : Attribute {
        private readonly string _value;

        public CandidateValueAttribute(string value) {
            _value = value;
        }

        public string Value {
            get { return _value; }
        }
    }

    /// <summary>Marks a property of the builder that the designer shows.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class MyBrowsableAttribute : Attribute {
    }
}
