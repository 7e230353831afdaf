namespace Extension.Domain.Commun
{
    /// <summary>
    /// Types of the extensions, as their services give them (GetExtensionType) and as the extension details name them.
    /// </summary>
    public static class ExtensionType
    {
        public const string Lucca = "Lucca";
        public const string XRPFlex = "XRPFlex";
        public const string Talneria = ExtensionTalneria.ExtensionTalneria.TYPE_NAME;
    }
}
