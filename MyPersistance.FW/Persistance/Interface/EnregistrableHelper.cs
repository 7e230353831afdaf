using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace MyPersistance.FW.Persistance.Interface
{
    public static partial class EnregistrableHelper
    {
        /// <summary>
        /// Enregistre l'objet dans un nouveau groupe et le rend sous sa forme binaire.
        /// </summary>
        public static GroupePersistantBinaire Enregistrer(IEnregistrable objet, EnumEnregistrerArgs args = EnumEnregistrerArgs.Defaut)
        {
            var groupe = new GroupePersistantDico(string.Empty);
            objet.Enregistrer(groupe, args);
            return groupe.ToGroupePersistantBinaire();
        }

        /// <summary>
        /// Recharge l'objet depuis la forme binaire d'un groupe.
        /// </summary>
        public static RetourAvecListErreur Charger(IEnregistrable objet, GroupePersistantBinaire groupe, EnumEnregistrerArgs args = EnumEnregistrerArgs.Defaut, bool isChargerDepuisGray = false)
        {
            return objet.Charger(groupe.ToGroupePersistantDico(), args, isChargerDepuisGray);
        }

        public static RetourAvecListErreur Charger(IEnregistrable objet, GroupePersistantDico groupe, EnumEnregistrerArgs args = EnumEnregistrerArgs.Defaut, bool isChargerDepuisGray = false)
        {
            return objet.Charger(groupe, args, isChargerDepuisGray);
        }
    }
}
