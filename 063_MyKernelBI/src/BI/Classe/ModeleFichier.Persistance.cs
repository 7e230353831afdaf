using MyCore.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW.MyEnum;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Champs et clés de persistance du modèle fichier que le premier commit utilise sans les déclarer. Les clés
    /// reprennent le nom de leur constante (README), sauf celles de la configuration : celles que
    /// ConfigurationFichier.Enregistrer écrit.
    /// </summary>
    public partial class ModeleFichier
    {
        private bool _IsModeleMySystem;
        private EnumTypeModele _TypeModele;
        private ConfigurationFichier _Configuration;
        private string _cheminFichierCourantServeur;
        private string _cheminDossierCourantServeur;

        /// <summary>
        /// Le modèle lit une source de données (une connexion web service parente) et non un fichier.
        /// </summary>
        public bool IsDatasource => GetConnexionWebServiceParent() != null;

        private const string cle_Configuration = "Configuration";
        private const string cle_ConfigurationAcces = "AccesFichier";
        private const string cle_ConfigurationStructure = "StructureFichier";
        private const string cle_Dossier = "Dossier";
        private const string cle_DossierRacine = "DossierRacine";

        /// <summary>Filtre dont la formule peut citer des zones à convertir en champs.</summary>
        private static bool IsFiltreAConvertir(Filtre filtre) => !filtre.TexteFormuleTelbeZa.IsFormuleVide();

        /// <summary>Écrit dans une formule la référence au champ généré pour une zone.</summary>
        private static class FormulaTextBuilder
        {
            internal static string EcrireFormuleParametre(Champ champ, EnumChamp type, EnumLangue langue) => champ.Identifiant.AjouterCrochet();
        }
    }
}
