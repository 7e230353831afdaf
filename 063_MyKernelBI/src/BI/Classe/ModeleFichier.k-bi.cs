using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Champs et clés de persistance du modèle fichier que le premier commit utilise sans les déclarer. Les clés
    /// reprennent le nom de leur constante (README).
    /// </summary>
    public partial class ModeleFichier
    {
        private bool _IsModeleMySystem;
        private EnumTypeModele _TypeModele;
        private ConfigurationFichier _Configuration;
        private string _cheminFichierCourantServeur;
        private string _cheminDossierCourantServeur;

        private const string cle_Configuration = "Configuration";
        private const string cle_ConfigurationAcces = "Acces";
        private const string cle_ConfigurationStructure = "Structure";
        private const string cle_Dossier = "Dossier";
        private const string cle_DossierRacine = "DossierRacine";
    }
}
