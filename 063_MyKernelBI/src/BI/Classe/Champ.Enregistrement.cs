using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Classe
{
    public partial class Champ
    {
        /// <summary>
        /// Le champ enregistré avec les arguments par défaut (sans son identifiant de persistance), comme les
        /// requêteurs fichier le passent à leur lecteur.
        /// </summary>
        internal GroupePersistantBinaire EnregistrerSimplement() => this.Enregistrer(EnumEnregistrerArgs.Defaut);

        /// <summary>Un champ binaire (blob) ne se filtre pas et sa valeur est masquée dans les listes.</summary>
        public bool IsFiltrable => !IsBlob;

        /// <summary>
        /// Le champ enregistré avec son identifiant et sa persistance, pour la lecture d'un requêteur web service.
        /// </summary>
        internal GroupePersistantBinaire EnregistrerEnBinaire() => this.Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance);

        /// <summary>
        /// Le champ enregistré simplement, pour la configuration d'un requêteur web service.
        /// </summary>
        internal GroupePersistantBinaire EnregistrerPourConfigurationEnBinaire() => EnregistrerSimplement();
    }
}
