using MyPersistance.FW.Persistance.Classe;

namespace MyPersistance.FW.Persistance.Interface
{
    public static partial class EnregistrableHelper
    {
        /// <summary>
        /// Enregistre l'objet dans le groupe avec les arguments par défaut (appelé par la persistance cliente de MyKernel.BI).
        /// </summary>
        public static void Enregistrer(this IEnregistrable objet, GroupePersistantDico groupe)
        {
            objet.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
        }
    }
}
