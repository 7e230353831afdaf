using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace VelmeRex.BI.Classe.Theme
{
    /// <summary>
    /// The members that ClasseAutomatized generates for ThemeProjet (no part holds the generator), as its attributes
    /// define them: its key "ThemeProject", the chosen palette's identifier saved under "PaletteId" (default
    /// "PaletteTelbeZa"), after its pre-save (SetPaletteId: the identifier of the selected palette); the selected palette
    /// itself is not saved (OwnerChargementFini finds it again) and is shared by a copy.
    /// </summary>
    public partial class ThemeProjet
    {
        private const string ClePaletteId = "PaletteId";
        private const string PaletteIdParDefaut = "PaletteTelbeZa";

        public string Cle => "ThemeProject";

        public ICopyable CreerInstance() => new ThemeProjet();

        private void Initialiser()
        {
            PaletteId = PaletteIdParDefaut;
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();
            PaletteId = groupe.GetProprieteAndRemove(ClePaletteId, null, PaletteIdParDefaut);
            return new RetourAvecListErreur();
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            SetPaletteId();
            groupe.AjouterValeur(PaletteId, ClePaletteId, PaletteIdParDefaut);
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is not ThemeProjet theme)
            {
                throw new InterneException(Langue.NameSpace_InterneException + elementACopier.GetType() + Langue.NameSpace_InterneExceptionPasse + GetType());
            }
            PaletteId = theme.PaletteId;
            PaletteSelectionnee = theme.PaletteSelectionnee;
        }
    }
}
