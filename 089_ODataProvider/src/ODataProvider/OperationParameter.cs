// An input, output or attribute that a script's info declares (OperationParameter); OperationDescriptor is
// its only user, which reads it from an element's attributes (the texts as given, the flags "true" without case,
// validate "true"/other as 1/0 with -1 for not given) and writes it back as XML, JSON and usage text; 087's and 090's
// info classes keep the same values for their parameters (CommandResult.Parameter, CacheInfo.Parameter). Its allowed
// values are a list split at commas (KeyFactory.Split; the caller trims each in place, ObjectList.Set(value, index)).
namespace ODataProvider {
    internal sealed class OperationParameter {
        public string Name;
        public string Alias;
        public string DataType;
        public string DefaultValue;
        public string Other;
        public string Description;
        public string Style;
        public string Source;
        public string Precision;
        public string Scale;
        public string ColumnSize;
        public string Group;
        public string Properties;
        public string References;
        public string Relationships;
        public bool Required;
        public bool IsKey;
        public bool Nullable;
        public bool ReadOnly;
        public bool Normalized;
        public bool StreamInput;
        public bool StreamOutput;
        public int Validate = -1;
        public ObjectList Values = new ObjectList();
        public ArgumentList OtherAttributes = new ArgumentList();
    }

    internal static partial class KeyFactory {
        public static ObjectList Split(string text, string separator) {
            return new ObjectList(text == null ? new string[0] : text.Split(new[] { separator }, System.StringSplitOptions.None));
        }
    }

    public partial class ObjectList {
        /// <summary>A text put at a position (ObjectList.g's order: the value, then the index).</summary>
        public void Set(string value, int index) { this[index] = value; }
    }
}
