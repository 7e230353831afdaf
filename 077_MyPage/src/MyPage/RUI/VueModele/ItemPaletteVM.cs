/*
 * Wraps one theme colour for a palette list, exposing its Color and a label computed by an
 * optional delegate from the owner. Changing the colour after construction sets IsModified.
 */
using System;
using System.Drawing;
using VelmeRex.BI.Classe.Theme;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyPage.RUI.VueModele
{
    public sealed class ItemPaletteVM : SelectedBaseVM<CouleurTheme>, IModifiable, IDelivery
    {
        private readonly Func<ItemPaletteVM, string> _getLibelleCouleur;

        internal ItemPaletteVM(CouleurTheme item, ISelecteur selecteur, Func<ItemPaletteVM, string> getLibelleCouleur = null) : base(item, selecteur)
        {
            Couleur = item.Couleur;
            _getLibelleCouleur = getLibelleCouleur;
        }

        private bool _isModified;

        public bool IsModified
        {
            get => _isModified;
            set => _isModified = value;
        }

        private static readonly string CouleurPropertyName = ReflexionHelper<ItemPaletteVM>.GetNomMembreAvecAjout(c => c.Couleur);

        private Color? _couleur;

        public Color Couleur
        {
            get => _couleur ?? default;
            set
            {
                // The constructor's assignment finds _couleur null and so does not set IsModified;
                // later assignments of a different colour do.
                if (_couleur != null && !value.Equals(_couleur))
                {
                    IsModified = true;
                }

                _couleur = value;
                OnPropertyChanged(CouleurPropertyName);
            }
        }

        /// <summary>
        /// Null when no delegate was given.
        /// </summary>
        public string LibelleCouleur => _getLibelleCouleur?.Invoke(this);

        /// <summary>
        /// The label is computed, not stored, so callers raise its change when its inputs change.
        /// </summary>
        public void MettreAJourLibelleCouleur()
        {
            OnPropertyChanged(nameof(LibelleCouleur));
        }

        public string NomDelivery => LibelleCouleur;
    }
}
