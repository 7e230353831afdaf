using MyException.FW.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.Theme
{
    /// <summary>
    /// The members that ClasseAutomatized generates for ThemeWaterfall (no part holds the generator), as its attributes
    /// define them: its key "WaterfallTheme", its three colours saved under TotalColor, IncreaseColor and LoweringColor,
    /// copied into the existing colours, initialised to clones of their defaults, and after loading its post-load check
    /// (VerifierCouleurTotalSelonPalette: a complementary total colour becomes palette colour 0).
    /// </summary>
    public partial class ThemeWaterfall
    {
        private const string CleCouleurTotal = "TotalColor";
        private const string CleCouleurHausse = "IncreaseColor";
        private const string CleCouleurBaisse = "LoweringColor";

        public string Cle => "WaterfallTheme";

        public ICopyable CreerInstance() => new ThemeWaterfall();

        private void Initialiser()
        {
            CouleurTotal = CouleurTotalDefaut.Cloner();
            CouleurHausse = CouleurHausseDefaut.Cloner();
            CouleurBaisse = CouleurBaisseDefaut.Cloner();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();
            RetourAvecListErreur retour = new RetourAvecListErreur();
            retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, CouleurTotal, CleCouleurTotal));
            retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, CouleurHausse, CleCouleurHausse));
            retour.AddRange(groupe.ChargerIEnregistrable(isChargerDepuisGray, args, CouleurBaisse, CleCouleurBaisse));
            retour.AddRange(VerifierCouleurTotalSelonPalette(groupe, args, isChargerDepuisGray));
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterIEnregistrable(args, CouleurTotal, false, CleCouleurTotal);
            groupe.AjouterIEnregistrable(args, CouleurHausse, false, CleCouleurHausse);
            groupe.AjouterIEnregistrable(args, CouleurBaisse, false, CleCouleurBaisse);
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is not ThemeWaterfall theme)
            {
                throw new MyCore.FW.Classe.InterneException("Impossible de copier " + elementACopier.GetType() + " depuis " + GetType());
            }
            CouleurTotal.Copy(theme.CouleurTotal, copyArgs);
            CouleurHausse.Copy(theme.CouleurHausse, copyArgs);
            CouleurBaisse.Copy(theme.CouleurBaisse, copyArgs);
        }
    }
}
