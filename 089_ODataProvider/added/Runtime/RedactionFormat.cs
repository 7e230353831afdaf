namespace ODataProvider {
    /// <summary>The kind of text a redaction rule applies to (Redactor, from its callers).</summary>
    internal enum RedactionFormat { Header, KeyValue, Json, Xml, Anything }
}
