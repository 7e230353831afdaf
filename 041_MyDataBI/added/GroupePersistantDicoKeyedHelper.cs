using System;
using MyCore.FW.Classe;
using MyCore.FW.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyData.BI.Helper
{
    /// <summary>
    /// La liste d'une clé relue dans une collection à clés (pour ProjetData.ChargerValeursDico).
    /// </summary>
    public static class GroupePersistantDicoKeyedHelper
    {
        public static MyKeyedCollection<TKey, T> GetListAndRemove<TKey, T>(this GroupePersistantDico groupe, bool isChargerDepuisGray, EnumEnregistrerArgs args, string cle, string cleGray, Func<GroupePersistantDico, T> creer)
            where T : IEnregistrable, IMyKeyedItem<TKey>
        {
            return new MyKeyedCollection<TKey, T>(groupe.GetListAndRemove(isChargerDepuisGray, args, cle, cleGray, creer));
        }
    }
}
