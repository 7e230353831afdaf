using System.Globalization;
using MyTranslation.FW;

namespace MyData.RUI.Properties
{
    /// <summary>
    /// The Data screens' message resources, as the OAuth connection page's rules read them: each text read by its name
    /// from the translation resources, in the current language (a name that they do not hold shows the missing-reference
    /// marker).
    /// </summary>
    public static class Resources
    {
        private static string Lire(string nom) => Traduction.GetRessource(nom, CultureInfo.CurrentUICulture);

        public static string ValidationLoginObligatoire => Lire(nameof(ValidationLoginObligatoire));
        public static string ValidationMotDePasseObligatoire => Lire(nameof(ValidationMotDePasseObligatoire));
        public static string ValidationIdClientObligatoire => Lire(nameof(ValidationIdClientObligatoire));
        public static string ValidationSchretClientObligatoire => Lire(nameof(ValidationSchretClientObligatoire));
        public static string ValidationUrlTokenObligatoire => Lire(nameof(ValidationUrlTokenObligatoire));
        public static string ValidationUrlAuthObligatoire => Lire(nameof(ValidationUrlAuthObligatoire));
        public static string ValidationUrlRetourObligatoire => Lire(nameof(ValidationUrlRetourObligatoire));
    }
}
