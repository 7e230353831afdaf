using System.Globalization;

// The translator and language configuration that the command line's start (063 InitialiserAppHelperBI) hands to
// MyException.FW, under the name it calls them: the texts are Traduction's, in the current UI culture.
namespace MyTranslationFW
{
    public static class Traducteur
    {
        public static string Tr(string nomRessource) => MyTranslation.FW.Traduction.GetRessource(nomRessource, CultureInfo.CurrentUICulture);
    }

    public static class Configuration
    {
        public static string CodeLangueEnCours => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
    }
}
