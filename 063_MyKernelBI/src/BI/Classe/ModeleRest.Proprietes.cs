using System.Collections.Generic;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Propriétés du modèle REST que Charger, Enregistrer, Copy et Initialiser lisent et écrivent.
    /// </summary>
    public sealed partial class ModeleRest
    {
        /// <summary>Paramètres de la chaîne de connexion propres au modèle.</summary>
        public List<(string parametre, string sousParametre)> ParametresConnexionsString { get; set; }

        /// <summary>Complément ajouté à l'URI de la base.</summary>
        public string ComplementURL { get; set; }

        /// <summary>RSD (schémas) du modèle.</summary>
        public List<RsdCDataRest> ListRsd { get; set; }

        /// <summary>Format des données renvoyées.</summary>
        public EnumFormatDonneeREST Format { get; set; }

        /// <summary>Les RSD sont générés par le pilote (vrai) ou donnés par ListRsd (faux).</summary>
        public bool IsRsdModeAuto { get; set; }

        public string Pageoffsetparam { get; set; }

        public string Pagesizeparam { get; set; }

        public string Pagenumberparam { get; set; }

        public int Pagesize { get; set; }

        public string Pageurlpath { get; set; }
    }
}
