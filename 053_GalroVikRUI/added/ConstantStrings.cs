namespace GalroVik.RUI.Vue.Resources
{
    /// <summary>
    /// Formats shared by the screens' converters.
    /// </summary>
    public static class ConstantStrings
    {
        /// <summary>Hours, minutes and seconds of a duration (TimeSpan).</summary>
        public const string FORMAT_CHAINE_HHMMss = @"hh\:mm\:ss";
    }
}
