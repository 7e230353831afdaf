/*
 * Opens online documentation pages through ProcessHelper.Start. Each address is built from a fixed
 * base, a language-specific guide path and a tracking segment that describes the running product.
 */
using System;
using System.Text;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur;
using MyKernel.RUI.Commun;
using MyTranslation.FW.MyEnum;
using Newtonsoft.Json;

namespace MyKernel.RUI.Helper
{
    public static class ManExHelper
    {
        private const string BASE_URL_DOCUMENTATION_WEB = "https://www.torsavex.fr/documentation/";

        public static void AfficherManEx(EnumLangue langue)
        {
            string cheminGuide = GetPath(langue);
            string path = BASE_URL_DOCUMENTATION_WEB;
            // Freemium editions get an extra segment inserted between the base address and the
            // guide path.
            if (Editeur.IsEditeurFreemium)
            {
                path += "documentation-francais/manuel-freemium/";
            }

            path += cheminGuide;

            ProcessHelper.Start(path);
        }

        public static void AfficherManuelAutoformation(EnumLangue langue)
        {
            string path = $"{BASE_URL_DOCUMENTATION_WEB}campus-formation-en-ligne/{GetPath(langue)}";
            ProcessHelper.Start(path);
        }

        public static void AfficherAideSmtp()
        {
            string path = "https://www.torsavex.fr/documentation/documentation-francais/guide-utilisateur/administratif/smtp.htm#mail.htm";
            ProcessHelper.Start(path);
        }

        private static string GetPath(EnumLangue langue)
        {
            // Any language other than French or English falls back to the French guide path.
            string unite = "/guide-utilisateur";
            switch (langue)
            {
                case EnumLangue.French:
                    unite = "/guide-utilisateur";
                    break;

                case EnumLangue.English:
                    unite = "/user-guide";
                    break;
            }

            // Describes the running product (solution, range, product name, version and freemium
            // flag) with an empty email; this is embedded in every guide address built here.
            var objetTracking = new EntreeTracking
            {
                Solution = Editeur.Solution,
                Range = Editeur.GammeCourt,
                Product = EditeurRUI.GetNomProduit(false),
                Version = Editeur.VersionComplete,
                IsFreemium = Editeur.IsEditeurFreemium,
                Email = string.Empty
            };
            // The JSON is encoded as UTF-8 bytes and then as Base64, so it travels as plain ASCII
            // text in the address.
            var trackingBase64 = GetTrackingBase64(JsonConvert.SerializeObject(objetTracking));

            string path = $"{trackingBase64}/index.htm#{unite}/mysystem.htm";
            return path;
        }

        private static string GetTrackingBase64(string link)
        {
            var bytes = Encoding.UTF8.GetBytes(link);
            return Convert.ToBase64String(bytes);
        }
    }
}
