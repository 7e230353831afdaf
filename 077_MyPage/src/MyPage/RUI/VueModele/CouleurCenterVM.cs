/*
 * Shows a colour token as a grid of palette cells and keeps the token's IndexCouleur and Nuance
 * matched to the picked cell. The selected cell is not stored; it is found each time by matching
 * that pair. Picks go through CouleurPaletteUndoRedo, which hands an undoable change to the
 * manager; applying it writes the token, raises notifications and runs the UI callback.
 * RefreshPalettes makes the cells and the preview re-read their colours after the palette behind
 * funcCouleurs changes.
 */
using VelmeRex.BI.Classe;
using MyCore.FW.Attribut;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace MyPage.RUI.VueModele
{
    [GenerateVueModelePourBBA]
    public class CouleurCenterVM : SelectedBaseVM<CouleurCenter>
    {
        #region Declarations

        private readonly String _undoRedoLibelle;
        private readonly UndoRedoManager _undoRedoManager;
        private readonly Action _actionMiseAJourUI;

        /// <summary>
        /// Names of the properties raised from the _CouleurPalette setter and from RefreshPalettes,
        /// computed once for the type.
        /// </summary>
        private static readonly String NomProprieteCouleurPaletteUndoRedo = ReflexionHelper<CouleurCenterVM>.GetNomMembreAvecAjout(_ => _.CouleurPaletteUndoRedo);
        private static readonly String NomProprieteCouleurPaletteApercu = ReflexionHelper<CouleurCenterVM>.GetNomMembreAvecAjout(_ => _.CouleurPaletteApercu);

        #endregion

        #region Constructeur

        internal CouleurCenterVM(CouleurCenter leJeton,
                                 Func<IEnumerable<System.Drawing.Color>> funcCouleurs,  //fonction renvoyant de la palette de couleur courante
                                 IEnumerable<Int32> couleur,
                                 String undoRedoLibelle,
                                 UndoRedoManager undoRedoManager,
                                 ISelecteur selecteur,
                                 Action actionMiseAJourUI,
                                 Boolean avecSansCouleur = false) : base(leJeton, selecteur)
        {
            _undoRedoLibelle = undoRedoLibelle;
            _undoRedoManager = undoRedoManager;
            _actionMiseAJourUI = actionMiseAJourUI;

            // Cells are ordered with the optional no-colour cell first, then nuance by nuance with
            // every palette index inside each nuance. The no-colour cell gets a null palette
            // function because its brush never reads it.
            ObservableCollection<CouleurPaletteVM> sources = new ObservableCollection<CouleurPaletteVM>();
            //transparent si voulue
            if (avecSansCouleur)
            {
                //couleur transparent
                sources.Add(new CouleurPaletteVM(-10, -10, null));
            }

            // The palette size is read only once, here, so colours added to the palette later get
            // no cell. Example: nuances {100, 50} and three palette colours give (0,100), (1,100),
            // (2,100), (0,50), (1,50), (2,50), with the (-10,-10) cell first when avecSansCouleur
            // is set.
            int indexCouleurMax = funcCouleurs().Count();
            foreach (int _i in couleur)
            {
                for (int _j = 0; _j < indexCouleurMax; _j++)
                {
                    sources.Add(new CouleurPaletteVM(_j, _i, funcCouleurs));
                }
            }

            CouleursPalette = new MyObservableCollectionSimple<CouleurPaletteVM>(sources);
        }

        #endregion


        #region Liste des couleurs

        public MyObservableCollectionSimple<CouleurPaletteVM> CouleursPalette { get; }

        #endregion Liste des couleurs


        #region Couleur de la palette

        [NePasGenererPourBBA]
        protected CouleurPaletteVM _CouleurPalette
        {
            // MAJ de la VM selon le jeton actuellement mis à jour et faire les maj bindés
            get
            {
                // Null when no cell matches the token's pair, which also leaves
                // CouleurPaletteApercu null.
                return CouleursPalette.FirstOrDefault(ValiderCouleurPaletteSelectionne);
            }
            set
            {
                // A null value leaves the token unchanged but still raises both notifications and
                // runs the UI callback.
                if (value != null)
                {
                    // MAJ du jeton selon la valeur avant de lancer les binding
                    ObjetBinded.IndexCouleur = value.GetIndexCouleur();
                    ObjetBinded.Nuance = value.GetNuance();
                }

                //notification spécifique pour les valeurs bindées
                OnPropertyChanged(NomProprieteCouleurPaletteUndoRedo);
                OnPropertyChanged(NomProprieteCouleurPaletteApercu);

                _actionMiseAJourUI?.Invoke();
            }
        }

        public CouleurPaletteVM CouleurPaletteUndoRedo
        {
            get
            {
                return _CouleurPalette;
            }
            set
            {
                //on lance l'undo-redo, qui appelera la méthode AjouterEtDo
                ChangerPropriete<CouleurCenterVM, CouleurPaletteVM> undoRedo = new ChangerPropriete<CouleurCenterVM, CouleurPaletteVM>(this, (tmp, newValue) => tmp._CouleurPalette = newValue, _CouleurPalette, value, _undoRedoLibelle);
                _undoRedoManager?.AjouterEtDo(undoRedo);
            }
        }

        public SolidColorBrush CouleurPaletteApercu
        {
            get
            {
                return _CouleurPalette?.Couleur;
            }
        }

        #endregion Couleur de la palette

        #region Méthodes publiques

        /// <summary>
        /// Each cell recomputes its brush from funcCouleurs when read, so notifying Couleur on
        /// every cell and then the preview is enough to show the new palette without rebuilding the
        /// grid.
        /// </summary>
        internal void RefreshPalettes()
        {
            //maj
            foreach (var _couleur in this.CouleursPalette)
            {
                _couleur.NotifyApercuChanged();
            }

            //notification spécifique pour les valeurs bindées
            OnPropertyChanged(NomProprieteCouleurPaletteApercu);
        }

        #endregion Méthodes publiques

        #region Méthodes privées

        //test si c'est la couleur de la palette, pour dire est sélectionné
        private bool ValiderCouleurPaletteSelectionne(CouleurPaletteVM _couleurPaletteVM)
        {
            // The no-colour cell only matches a token whose IndexCouleur and Nuance are both -10.
            return _couleurPaletteVM.GetIndexCouleur() == ObjetBinded.IndexCouleur
                   && _couleurPaletteVM.GetNuance() == ObjetBinded.Nuance;
        }

        #endregion Méthodes privées
    }
}
