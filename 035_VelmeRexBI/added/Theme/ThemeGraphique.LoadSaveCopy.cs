using MyException.FW.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Resources;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using VelmeRex.BI.MyEnum;
using VelmeRex.BI.MyEnum.Theme;

namespace VelmeRex.BI.Classe.Theme
{
    /// <summary>
    /// The members that ClasseAutomatized generates for ThemeGraphique (no part holds the generator), as its attributes
    /// define them: its key "Theme", its complementary colours (AdditionalColors) and its colour order (PaletteOrder)
    /// saved as lists, each new entry made by its attribute's default, and the TelbeZa palette's variation
    /// (VariationPaletteTelbeZa) when one is chosen.
    /// </summary>
    public partial class ThemeGraphique
    {
        private const string CleCouleursComplementaires = "AdditionalColors";
        private const string CleOrdre = "PaletteOrder";
        private const string CleVariationPalette = "VariationPaletteTelbeZa";

        public string Cle => "Theme";

        public ICopyable CreerInstance() => new ThemeGraphique();

        private void Initialiser()
        {
            CouleursComplementaires = new List<CouleurTheme>();
            Ordre = new List<IdentifiantCouleur>();
            VariationPalette = null;
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            Initialiser();
            RetourAvecListErreur retour = new RetourAvecListErreur();
            retour.AddRange(groupe.GetListAndRemove(CouleursComplementaires, isChargerDepuisGray, args, CleCouleursComplementaires, null,
                _ => new CouleurTheme(EnumTypeCouleur.Complementaire, CouleursComplementaires.Count, CouleursTheme.DefaultCouleurPalette)));
            retour.AddRange(groupe.GetListAndRemove(Ordre, isChargerDepuisGray, args, CleOrdre, null, _ => new IdentifiantCouleur(EnumTypeCouleur.Palette, 0)));
            VariationPalette = groupe.GetProprieteAsNullableAndRemove<EnumVariationPalette>(CleVariationPalette);
            return retour;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            groupe.AjouterFromList(args, CouleursComplementaires, CleCouleursComplementaires);
            groupe.AjouterFromList(args, Ordre, CleOrdre);
            if (VariationPalette.HasValue)
            {
                groupe.AjouterValeur(VariationPalette.Value, CleVariationPalette);
            }
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            if (elementACopier is not ThemeGraphique theme)
            {
                throw new MyCore.FW.Classe.InterneException("Impossible de copier " + elementACopier.GetType() + " depuis " + GetType());
            }
            Cloneur.CopyList(CouleursComplementaires, theme.CouleursComplementaires, copyArgs);
            Cloneur.CopyList(Ordre, theme.Ordre, copyArgs);
            VariationPalette = theme.VariationPalette;
        }
    }
}
