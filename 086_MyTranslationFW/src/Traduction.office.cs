namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>Read by its name from the translation resources (the Excel add-in's ribbon).</summary>
        public static string rs_ZoomSurLaDonnee => GetRessource(nameof(rs_ZoomSurLaDonnee), _resMan);
    }
}
