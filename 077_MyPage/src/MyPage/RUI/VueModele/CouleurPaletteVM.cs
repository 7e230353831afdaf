/*
 * Represents one palette cell by a colour index and a nuance and turns it into a WPF brush on
 * demand. Nothing is cached: each read of Couleur asks funcCouleurs for the current palette, so
 * raising a Couleur notification is enough to show a changed palette.
 */
using MyCore.FW.Attribut;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace MyPage.RUI.VueModele
{
    /// <summary>
    /// Jeton représente une case qui peut avoir une couleur ou non via l'usage de la nuance
    /// </summary>
    [GenerateVueModelePourBBA]
    public sealed class CouleurPaletteVM : VueModeleBase
    {
        #region Declrations

        private readonly Func<IEnumerable<System.Drawing.Color>> _funcCouleurs;
        private readonly Int32 _indexCouleur;
        private readonly Int32 _nuance;

        private static readonly String NomProprieteCouleur = ReflexionHelper<CouleurPaletteVM>.GetNomMembreAvecAjout(_ => _.Couleur);
        #endregion

        #region Constructeur

        internal CouleurPaletteVM(Int32 indexCouleur, Int32 nuance, Func<IEnumerable<System.Drawing.Color>> funcCouleurs)
        {
            _funcCouleurs = funcCouleurs;
            _indexCouleur = indexCouleur;
            _nuance = nuance;
        }

        #endregion

        #region Properties

        internal Int32 GetIndexCouleur() => _indexCouleur;
        internal Int32 GetNuance() => _nuance;
        /// <summary>
        /// (-10, -10) is the no-colour pair, which CouleurCenterVM builds with a null palette
        /// function.
        /// </summary>
        public Boolean IsSansCouleur => GetNuance() == -10 && GetIndexCouleur() == -10;
        public Boolean IsNuance100 => IsSansCouleur || GetNuance() == 100;

        public System.Windows.Media.SolidColorBrush Couleur
        {
            get
            {
                // The no-colour cell shows white and returns before funcCouleurs is called, which
                // matters because its function is null. A new brush is created on every read.
                if (IsSansCouleur)
                {
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                }
                return CalculerTeinteCouleur();
            }
        }

        #endregion

        #region Calcul couleur (Affiché si couleur n'est pas transparent grace à binding)

        SolidColorBrush CalculerTeinteCouleur()
        {
            // The index must fall within the current palette, or ElementAt throws. The colour, its
            // nuance and its complementary colour are then passed to TraitementCouleursHelper.
            var couleur = _funcCouleurs().ElementAt(GetIndexCouleur());
            return TraitementCouleursHelper.GetNuanceCouleur(couleur, GetNuance(), TraitementCouleursHelper.GetCouleurComplementaire(couleur)).ToSolidColorBrush();
        }

        #endregion

        #region Methode (appelée par VueModele Parent)
        internal void NotifyApercuChanged()
        {
            OnPropertyChanged(NomProprieteCouleur); // Affichage de la couleur qui a changé grâce à return CalculerTeinteCouleur();
        }
        #endregion
    }
}
