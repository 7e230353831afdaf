using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.Theme
{
    /// <summary>
    /// The colours of the older (V5.16) map properties, kept as the identifier of their colour (IdentifiantCouleur, saved
    /// as a group): read back and turned into the colour by creer (ProprieteChampCarte's migration).
    /// </summary>
    internal static class GroupePersistantDicoCouleurHelper
    {
        /// <summary>The colour of the identifier saved under cle, which is removed; defaut when the group has none.</summary>
        public static T GetProprieteAsIEnregistrableAndRemove<T>(this GroupePersistantDico groupe, string cle, T defaut, Func<IdentifiantCouleur, T> creer)
        {
            if (groupe.GetDonneeAndRemove(cle) is not GroupePersistantDico groupeIdentifiant)
            {
                return defaut;
            }
            return groupeIdentifiant.GetProprieteAsIEnregistrable(null, creer);
        }

        /// <summary>The colour of the identifier saved under cle, or, without a key, of the identifier the group itself holds.</summary>
        public static T GetProprieteAsIEnregistrable<T>(this GroupePersistantDico groupe, string? cle, Func<IdentifiantCouleur, T> creer)
        {
            var identifiant = new IdentifiantCouleur();
            if (cle == null)
            {
                identifiant.Charger(groupe, EnumEnregistrerArgs.Defaut, false);
            }
            else
            {
                groupe.ChargerIEnregistrable(false, EnumEnregistrerArgs.Defaut, identifiant, cle);
            }
            return creer(identifiant);
        }
    }
}
