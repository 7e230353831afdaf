using System.Collections.Generic;
using MyDatabase.Interface.MyEnum;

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
    }
}
