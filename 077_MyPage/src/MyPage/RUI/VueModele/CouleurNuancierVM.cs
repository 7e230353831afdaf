/*
 * Wraps one shade of a colour (CouleurNuancier) for selection lists and turns it into a drawable
 * colour and a display label. The colour comes from the NuancierBase given at construction. It is
 * computed on first read and cached for the object's life, and both Libelle and IsTransparent read
 * it. Selection state is held locally and raised for bindings, while IsOuvert and IsVisible are
 * plain flags.
 */
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Classe.Theme.Nuancier;
using MyCore.FW.Attribut;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using System;
using System.Runtime.CompilerServices;

namespace MyPage.RUI.VueModele
{
    [GenerateVueModelePourBBA]
    public sealed class CouleurNuancierVM: VueModeleBase<CouleurNuancier>, ISelectable, IOuvrable, ICouleurVM
    {
        #region Declarations

        private readonly NuancierBase _nuancier;

        private static readonly String NomProprieteIsSelected = ReflexionHelper<CouleurNuancierVM>.GetNomMembreAvecAjout(_ => _.IsSelected);

        private System.Drawing.Color? _couleur;

        #endregion Declarations

        #region Constructeur

        /// <summary>
        /// The nuancier is used only when Couleur is first read for a shade whose opacity is not
        /// zero.
        /// </summary>
        internal CouleurNuancierVM(CouleurNuancier couleurNuancier, NuancierBase nuancier) : base(couleurNuancier)
        {
            _nuancier = nuancier;            
        }

        #endregion Constructeur

        #region Properties        

        public IdentifiantCouleur Identifiant
        {
            get
            {
                return ObjetBinded.Identifiant;
            }
        }        

        public Int32 Opacite
        {
            get
            {
                return ObjetBinded.Opacite;
            }
        }
        
        /// <summary>
        /// The swatch's rank in its colour's shades, fullest first.
        /// </summary>
        public Int32 Ordre => Opacite;

        public bool IsSansCouleur
        {
            get
            {
                return this.Opacite == 0;
            }
        }

        public bool IsNuance100
        {
            get
            {
                return this.IsSansCouleur || this.Opacite == 100;
            }
        }

        /// <summary>
        /// La propriété Couleur doit être remplie pour le binding dans XAML menu_couleur.xaml
        /// </summary>
        public System.Drawing.Color Couleur
        {
            get
            {
                if (_couleur == null)
                {
                    // Opacity 0 yields Transparent without calling the nuancier. The result is
                    // never recomputed, so later changes to the nuancier do not reach an instance
                    // whose colour was already read.
                    _couleur = this.IsSansCouleur? System.Drawing.Color.Transparent : CalculerTeinteCouleur();
                }
                return _couleur.Value;
            }
        }

        private System.Drawing.Color CalculerTeinteCouleur()
        {
            return _nuancier.GetCouleur(this.ObjetBinded);
        }

        #region ISelectable

        //Non utilisées

        public bool IsOuvert { get; set; } = false;

        private bool _isSelected = false;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Notifies on every set, even when the value is unchanged. CouleurFormatVM sets
                // this flag on the old and new swatch when its selection moves.
                _isSelected = value;
                OnPropertyChanged(NomProprieteIsSelected);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return true;
            }
        }

        public bool IsVisible { get; set; } = true;

        public string Libelle
        {
            get
            {
                // The label depends on the computed colour. Transparent gives the translated
                // transparent text, opacity 100 gives the shade's own label, and any other opacity
                // is appended to it; for example, 50 gives the label followed by 50%.
                if (!IsTransparent)
                {
                    if(Opacite != 100)
                    {
                        return $"{ObjetBinded.GetLibelle()} {Opacite}%";
                    }
                    return ObjetBinded.GetLibelle();                    
                }
                else
                {
                    return MyTranslation.FW.Traduction.rs_Transparent;
                }
            }
        }

        public bool IsTransparent
        {
            get
            {
                // Reading this forces Couleur to be computed and cached.
                return this.Couleur == System.Drawing.Color.Transparent;
            }
        }
        #endregion ISelectable

        #endregion Properties
    }
}
