using System.Collections.Generic;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les paramètres d'une connexion à une base.
    /// </summary>
    public static class ConnexionHelper
    {
        /// <summary>
        /// Les paramètres par défaut du type de connexion, chacun remplacé par la valeur enregistrée s'il y en a une ;
        /// les valeurs enregistrées hors de ces paramètres sont laissées.
        /// </summary>
        public static Dictionary<string, string> BuildConnexionParams(EnumConnexion typeConnexion, Dictionary<string, string> parametresSauvegardes, Dictionary<string, string> parametresParDefaut)
        {
            Dictionary<string, string> parametres = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> parDefaut in parametresParDefaut)
            {
                parametres[parDefaut.Key] = parametresSauvegardes.TryGetValue(parDefaut.Key, out string valeur) ? valeur : parDefaut.Value;
            }
            return parametres;
        }

        /// <summary>
        /// The errors of a connection (a REST model's server names its errors by their translation resource, rs_...):
        /// a message or detail that is such a name is shown in the user's language, any other text stays.
        /// </summary>
        public static RetourAvecErreur TraduireLesErreurs(IRetourAvecErreur retour)
        {
            static string Traduire(string texte) => texte != null && texte.StartsWith("rs_") && !texte.Contains(' ')
                ? MyTranslation.FW.Traduction.GetRessource(texte, System.Globalization.CultureInfo.CurrentUICulture) : texte;
            return new RetourAvecErreur(retour.IsOperationReussie, retour.IsAnnuled, Traduire(retour.MessageErreur), Traduire(retour.DetailErreur));
        }

        /// <summary>
        /// The addresses that a connection's REST and OData databases reach must be absolute web URLs; the first
        /// database whose address is not fails the check, its name in the detail.
        /// </summary>
        public static RetourAvecErreur AllerVoirLesPiloteEtLesURLDeLaConnexion(ConnexionBase connexion)
        {
            if (connexion is not ConnexionBaseDeDonnee connexionBaseDeDonnee)
            {
                return RetourAvecErreur.OperationReussie;
            }
            foreach (BaseDeDonnee baseDeDonnee in connexionBaseDeDonnee.BaseDeDonnees)
            {
                string url = baseDeDonnee switch
                {
                    BaseDeDonneeCDataRest rest => rest.URI,
                    BaseDeDonneeCDataOdata odata => odata.URL,
                    _ => null,
                };
                if (url != null && !(System.Uri.TryCreate(url, System.UriKind.Absolute, out System.Uri uri) && (uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps)))
                {
                    return new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_UrlPasValide, baseDeDonnee.Nom);
                }
            }
            return RetourAvecErreur.OperationReussie;
        }
    }
}
