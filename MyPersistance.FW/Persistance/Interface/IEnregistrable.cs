using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace MyPersistance.FW.Persistance.Interface
{
    /// <summary>
    /// Objet qui s'enregistre dans un groupe persistant et se recharge depuis ce groupe.
    /// </summary>
    public partial interface IEnregistrable
    {
        /// <summary>
        /// Clé du groupe de l'objet quand l'appelant n'en donne pas (et dans les listes). Une classe sans
        /// propriété Cle publique prend le nom de son type.
        /// </summary>
        string Cle => GetType().Name;

        /// <summary> Ecrit l'objet dans le groupe </summary>
        void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args);

        /// <summary> Recharge l'objet depuis le groupe (les clés lues en sont retirées) </summary>
        RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray = false);
    }
}
