/*
 * Holds an editable copy of an IPalette for the palette editor: the constructor copies the
 * palette's name, colours, trend colours and, for PaletteTelbeZa, its variation into local state.
 * Each colour becomes an ItemPaletteVM whose label comes from its current position in
 * ListeCouleur. IsModified combines the view model's own flag with the flags of every colour item.
 * The editing flags come from the locked-view argument and from whether the palette is
 * PaletteTelbeZa.
 */
using MyKernel.RUI.VueModele;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using MyCore.FW.Helper;
using VelmeRex.BI.MyEnum;
using VelmeRex.BI.Interface.Theme;
using VelmeRex.BI.Classe.Theme;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele.Interface;
using MyPage.RUI.VueModele;
using MyTranslation.FW;

namespace Dialogs
{
    internal sealed partial class PaletteEditorVM : SelectedBaseVM<IPalette>, INom, IModifiable, IDelivery
    {
        internal readonly Boolean IsReadOnly;
        private Boolean isModified;
        private String? nom;
        /// <summary>
        /// Property names are resolved once in the static constructor and passed to
        /// OnPropertyChanged.
        /// </summary>
        private static readonly String nomPropertyName;

        private CouleurTheme? couleurTendancePositive;
        private CouleurTheme? couleurTendanceNeutre;
        private CouleurTheme? couleurTendanceNegative;
        private EnumVariationPalette variation;
        private static readonly String variationPropertyName;
        private readonly ObservableCollection<ItemPaletteVM> listeCouleur;

        internal PaletteEditorVM(IPalette palette, ISelecteur selecteur, Boolean isViewVerrouillee)
            : base(palette, selecteur)
        {
            this.nom = this.ObjetBinded.Nom;
            this.IsReadOnly = isViewVerrouillee;
            // The list must exist before the colours are added below, because AjouterCouleur adds
            // to it.
            this.listeCouleur = new ObservableCollection<ItemPaletteVM>();

            this.ObjetBinded.GetCouleurs()
                .ForEach(this.AjouterCouleur);

            this.CouleurTendancePositive = this.ObjetBinded.TendancePositive;
            this.CouleurTendanceNeutre = this.ObjetBinded.TendanceNeutre;
            this.CouleurTendanceNegative = this.ObjetBinded.TendanceNegative;

            // Only PaletteTelbeZa carries a variation; for other palettes Variation keeps its
            // default value.
            if (palette is PaletteTelbeZa paletteTelbeZa)
            {
                this.Variation = paletteTelbeZa.Variation;
            }
        }
        static PaletteEditorVM()
        {
            nomPropertyName = ReflexionHelper<PaletteEditorVM>.GetNomMembreAvecAjout(e => e.Nom);

            variationPropertyName = ReflexionHelper<PaletteEditorVM>.GetNomMembreAvecAjout(e => e.Variation);
        }
        private String GetLibelleCouleur(ItemPaletteVM chaine)
        {
            // The number is the item's index in ListeCouleur plus one, read at call time. The
            // first item gets the rs_Couleur text followed by " 1", and labels follow the item's
            // position after reordering or removal.
            return Traduction.rs_Couleur + " " + (this.ListeCouleur.IndexOf(chaine) + 1).ToString();
        }

        public Boolean IsModified
        {
            get
            {
                // Clearing this flag does not clear the colour items' own flags, so IsModified can
                // stay true.
                if (isModified)
                    return true;

                return this.listeCouleur.Any(chaine => chaine.IsModified);
            }
            set
            {
                isModified = value;
            }
        }
        public String? Nom
        {
            get
            {
                return this.nom;
            }
            set
            {
                // This requires the current name to be non-null. The ordinal comparison means a
                // case-only change such as "Rouge" to "rouge" marks the palette modified. Setting
                // the same value still raises PropertyChanged but leaves the flag unchanged.
                if (!this.nom!.Equals(value, StringComparison.Ordinal))
                {
                    this.IsModified = true;
                }
                this.nom = value;
                this.OnPropertyChanged(nomPropertyName);
            }
        }
        public Boolean IsSupprimable
        {
            get
            {
                // A palette can be deleted only if it is not PaletteTelbeZa and the view was not
                // locked.
                return !this.ObjetBinded.IsPaletteTelbeZa
                    && !this.IsReadOnly;
            }
        }
        public Boolean IsEditable
        {
            get
            {
                return !this.IsReadOnly;
            }
        }
        public Boolean IsPaletteTelbeZa
        {
            get
            {
                return this.ObjetBinded.IsPaletteTelbeZa;
            }
        }
        public Boolean IsPaletteEditable
        {
            get
            {
                return this.IsEditable
                    && !this.IsPaletteTelbeZa;
            }
        }
        /// <summary>
        /// The three trend colours are stored values only: setting one raises no PropertyChanged
        /// and does not set IsModified.
        /// </summary>
        public CouleurTheme? CouleurTendancePositive
        {
            get
            {
                return this.couleurTendancePositive;
            }
            set
            {
                this.couleurTendancePositive = value;
            }
        }
        public CouleurTheme? CouleurTendanceNeutre
        {
            get
            {
                return this.couleurTendanceNeutre;
            }
            set
            {
                this.couleurTendanceNeutre = value;
            }
        }
        public CouleurTheme? CouleurTendanceNegative
        {
            get
            {
                return this.couleurTendanceNegative;
            }
            set
            {
                this.couleurTendanceNegative = value;
            }
        }
        public EnumVariationPalette Variation
        {
            get
            {
                return this.variation;
            }
            set
            {
                // Variation raises PropertyChanged but does not set IsModified.
                this.variation = value;
                this.OnPropertyChanged(variationPropertyName);
            }
        }
        public ObservableCollection<ItemPaletteVM> ListeCouleur
        {
            get
            {
                return this.listeCouleur;
            }
        }
        public String? NomDelivery
        {
            get
            {
                // This returns the edited name, not the name still held by ObjetBinded.
                return this.nom;
            }
        }

        private void AjouterCouleur(CouleurTheme couleurTheme)
        {
            // Each item receives null as its second argument and GetLibelleCouleur as a delegate,
            // so every label is computed by this view model.
            this.ListeCouleur.Add(
                new ItemPaletteVM(
                    couleurTheme,
                    null,
                    this.GetLibelleCouleur
                )
            );
        }
    }
}
