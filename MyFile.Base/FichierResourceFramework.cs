namespace MyFile.Base
{
    /// <summary>The names under which the framework's modules are registered.</summary>
    public static class FichierResourceFramework
    {
        /// <summary>The key of the Excel add-in among Excel's COM add-ins (its assembly name), through which the Builder reaches it.</summary>
        public const string MODULE_PW_CSHARP_ACCES_WORD = "Builder.AddIn";
    }
}
