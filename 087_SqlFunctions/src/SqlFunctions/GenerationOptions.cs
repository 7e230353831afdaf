/*
 * A plain holder of public, mutable generation settings, with no logic. Each instance gets its own
 * Names list and Scope table. Strings default to empty except Wildcard, which is "*", and Prefix,
 * which stays null. MaxDepth starts at -1, and Enabled and Visible start true.
 */
namespace SqlFunctions
{
    internal sealed class GenerationOptions
    {
        public string Header = "";
        public string Footer = "";
        public string Wildcard = "*";
        public string Separator = "";
        public string Prefix;
        public string Suffix = "";
        public string Template = "";
        public string Comment = "";
        public string Indent = "";
        public string Prelude = "";
        public string Epilogue = "";
        public string Alias = "";
        public bool ExposeAll;
        public string Qualifier = "";
        public string Delimiter = "";
        public string Marker = "";
        public bool ReadOnly;
        public bool Sealed;
        public bool Virtual;
        public string Label = "";
        public ObjectList Names = new ObjectList();
        public bool Enabled = true;
        public bool Visible = true;
        public int MaxDepth = -1;
        public bool Abstract;
        public SynchronizedHashtable Scope = new SynchronizedHashtable();
    }

}
