using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace MyPersistance.FW.Persistance.Interface
{
    public static partial class EnregistrableHelper
    {
        /// <summary>
        /// Extensions de IEnregistrable : objet.Enregistrer(args) rend la forme binaire, objet.Charger(groupe)
        /// charge depuis un groupe binaire ou dictionnaire avec les arguments par défaut.
        /// Enregistre l'objet dans un nouveau groupe et le rend sous sa forme binaire.
        /// </summary>
        public static GroupePersistantBinaire Enregistrer(this IEnregistrable objet, EnumEnregistrerArgs args = EnumEnregistrerArgs.Defaut)
        {
            var groupe = new GroupePersistantDico(objet.Cle);
            objet.Enregistrer(groupe, args);
            return groupe.ToGroupePersistantBinaire();
        }

        /// <summary>
        /// Recharge l'objet depuis la forme binaire d'un groupe.
        /// </summary>
        public static RetourAvecListErreur Charger(this IEnregistrable objet, GroupePersistantBinaire groupe, EnumEnregistrerArgs args = EnumEnregistrerArgs.Defaut, bool isChargerDepuisGray = false)
        {
            return objet.Charger(groupe.ToGroupePersistantDico(), args, isChargerDepuisGray);
        }

        public static RetourAvecListErreur Charger(this IEnregistrable objet, GroupePersistantDico groupe, EnumEnregistrerArgs args = EnumEnregistrerArgs.Defaut, bool isChargerDepuisGray = false)
        {
            return objet.Charger(groupe, args, isChargerDepuisGray);
        }
    }
}
