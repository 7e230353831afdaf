using GalroVik.FW.Cryptage;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.MyPreference;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace Launcher
{
    /// <summary>
    /// Whose key encrypts a stored preference: the administrator's.
    /// </summary>
    internal enum EnumTypeCryptageHelper
    {
        Administrateur,
    }

    /// <summary>
    /// MyPage's preference store, saved encrypted: its values are written as one group encrypted under the product,
    /// the kind of key and the key that the program hands in.
    /// </summary>
    internal static class PreferenceCrypteeHelper
    {
        internal static PreferenceBase Instanciation(EnumProduit produit, EnumTypeCryptageHelper typeCryptage, string cle, bool isCrypterEnregistrement)
            => new PreferenceCryptee($"{produit}{typeCryptage}{cle}", isCrypterEnregistrement);

        /// <summary>
        /// The preferences of the program; a store saved in clear (before encryption was asked) is read as it is.
        /// </summary>
        private sealed class PreferenceCryptee : PreferenceBase
        {
            private const string CLE_CRYPTEE = "Crypted";

            private readonly string _sel;
            private readonly bool _isCrypterEnregistrement;

            internal PreferenceCryptee(string sel, bool isCrypterEnregistrement)
            {
                _sel = sel;
                _isCrypterEnregistrement = isCrypterEnregistrement;
            }

            public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
            {
                string crypte = groupe.GetProprieteAndRemove(CLE_CRYPTEE, null, string.Empty);
                GroupePersistantDico clair = string.IsNullOrEmpty(crypte) ? groupe : new GroupePersistantBinaire(MyDES.DeCrypter(crypte, _sel)).ToGroupePersistantDico();
                return base.Charger(clair, args, isChargerDepuisGray);
            }

            public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
            {
                if (!_isCrypterEnregistrement)
                {
                    base.Enregistrer(groupe, args);
                    return;
                }

                GroupePersistantDico clair = new GroupePersistantDico(Cle);
                base.Enregistrer(clair, args);
                groupe.AjouterValeur(MyDES.Crypter(clair.ToGroupePersistantBinaire().GetMessage(), _sel), CLE_CRYPTEE, string.Empty);
            }

            public override ICopyable CreerInstance() => new PreferenceCryptee(_sel, _isCrypterEnregistrement);
        }
    }
}
