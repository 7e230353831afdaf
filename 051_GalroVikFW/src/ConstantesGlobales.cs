/*
 * Shared constants: Excel field delimiters, a tag name, path and URL separator fragments, TCP port
 * bounds and an API scope.
 */
namespace GalroVik.FW
{
    public static class ConstantesGlobales
    {
        public const string SEPARATEUR_GAUCHE_CHAMP_EXCEL = "{{{";
        public const string SEPARATEUR_DROIT_CHAMP_EXCEL = "}}}";
        public const string NOM_TAG_PPT = "fileLocation";
        public const string SLASH = "/";
        public const string DOUBLESLASH = "//";
        public const string ANTISLASH = "\\";
        public const string DEUXPOINTS = ":";
        public const string RACINERESEAU = @"\\";
        /// <summary>
        /// Valid ports span MIN_PORT to MAX_PORT, which is the 16-bit maximum; 1024 is the first
        /// port above the well-known 0–1023 range.
        /// </summary>
        public const int MIN_PORT = 1;
        public const int MIN_PORT_LEGAUX = 1024;
        public const int MAX_PORT = 65535;
        /// <summary>The API scope of the Center's tokens.</summary>
        public const string ScOPEAPI1 = "api1";

    }
}
