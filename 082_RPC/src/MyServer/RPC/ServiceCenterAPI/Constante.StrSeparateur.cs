namespace MyBuilder.BI.Constante
{
    /// <summary>
    /// The separator of the names that make the id of a Center folder (the folders of a distribution's Center path).
    /// </summary>
    public static class Constante
    {
        public const string StrSeparateur = "/";
    }
}
