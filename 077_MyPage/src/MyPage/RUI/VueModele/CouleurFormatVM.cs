using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Classe.Theme.Nuancier;
using VelmeRex.BI.Interface.Theme;
using MyCore.FW.Attribut;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace MyPage.RUI.VueModele
{
    /// <summary>
    /// VueModele pour la couleur de format actuellement sélectionnée
    /// Indique aussi les couleurs disponibles en fonction du type de format
    /// </summary>
    [GenerateVueModelePourBBA]
    public sealed class CouleurFormatVM : VueModeleBase<FormatTitre>
    {
        #region Declarations

        private readonly UndoRedoManager _undoRedoManager;
        private readonly Action _actionMiseAJourUI;

        #endregion Declarations

        #region Constructeurs

        /// <summary>
        /// Candidate colours come from the theme, so a colour edited in the theme shows here live.
        /// </summary>
        public CouleurFormatVM(FormatTitre formatTitre, IThemeDashboard themeDashboard, UndoRedoManager undoRedoManager, Action actionMiseAJourUI = null) : base(formatTitre)
        {
            _undoRedoManager = undoRedoManager;
            _actionMiseAJourUI = actionMiseAJourUI;

            //nuancier sans la couleur transparente - récupérée dans le thème pour pouvoir la modifier en live via la palette
            NuancierTitre nuancierTitre = new NuancierTitre(themeDashboard);
            var nuanciers = nuancierTitre.GetCouleursNuanciersParTypeCouleur();
            // Main colours are listed dark text first, then central-object colours; this order is
            // the display order.
            CouleursPrincipales.AddRange(nuanciers[VelmeRex.BI.MyEnum.Theme.EnumTypeCouleur.Complementaire].Select(_ => new CouleurNuancierVM(_, nuancierTitre)));
            CouleursPrincipales.AddRange(nuanciers[VelmeRex.BI.MyEnum.Theme.EnumTypeCouleur.Independante].Select(_ => new CouleurNuancierVM(_, nuancierTitre)));

            Couleurs.AddRange(nuanciers[VelmeRex.BI.MyEnum.Theme.EnumTypeCouleur.Palette].Select(_ => new CouleurNuancierVM(_, nuancierTitre)));

            // Nuanciers joins both lists so the current or restored colour can be found whichever
            // list holds it.
            Nuanciers.AddRange(CouleursPrincipales);
            Nuanciers.AddRange(Couleurs);

            //définition de la couleur actuellement sélectionné par le format
            SelectedCouleurNuancierVM = Nuanciers.FirstOrDefault(_ => _.ObjetBinded == ObjetBinded.Couleur);
        }

        #endregion Constructeurs

        #region Properties

        /// <summary>
        /// Liste des couleurs non-principales disponibles pour le format de titre (Bleu/Vert/Violet/Rouge/Orange...)
        /// Cette liste est triée par ordre dans le thème et par ceux partagés avec les rapports d'objets centraux (via l'espace de valeurs)
        /// </summary>
        public List<CouleurNuancierVM> Couleurs { get; } = [];

        /// <summary>
        /// Liste des couleurs principales disponibles pour le format de titre (Automatique/Noir/Blanc)
        /// </summary>
        public List<CouleurNuancierVM> CouleursPrincipales { get; } = [];

        private List<CouleurNuancierVM> Nuanciers { get; } = [];

        private CouleurNuancierVM _selectedCouleurNuancierVM = null;
        public CouleurNuancierVM SelectedCouleurNuancierVM
        {
            get
            {
                return _selectedCouleurNuancierVM;
            }
            set
            {
                // The previous entry is deselected before switching so only one entry shows as
                // selected.
                if (_selectedCouleurNuancierVM != null)
                    _selectedCouleurNuancierVM.IsSelected = false;
                _selectedCouleurNuancierVM = value;
                if (_selectedCouleurNuancierVM != null)
                    _selectedCouleurNuancierVM.IsSelected = true;
                // Setting the selection also records an undo step unless it already matches the
                // format.
                OnSelectedCouleurNuancierVM();
            }
        }

        private void OnSelectedCouleurNuancierVM()
        {
            if (_selectedCouleurNuancierVM == null)
                return;

            // This guard stops a loop: AppliquerCouleur sets the selection again, and by then the
            // format already holds that colour, so no second undo step is added.
            if (this.ObjetBinded.Couleur == _selectedCouleurNuancierVM.ObjetBinded)
                return;

            //on lance l'undo-redo
            UndoRedoGenerique<CouleurNuancier> undoRedo = new UndoRedoGenerique<CouleurNuancier>(ObjetBinded.Couleur, _selectedCouleurNuancierVM.ObjetBinded, AppliquerCouleur, MyTranslation.FW.Traduction.rs_ModificationCouleurTitreReport);
            _undoRedoManager.AjouterEtDo(undoRedo);
        }

        private RetourAvecErreur AppliquerCouleur(CouleurNuancier couleurNuancier)
        {
            // The format is written before the selection so the guard above sees them equal; this
            // runs on do, undo and redo.
            this.ObjetBinded.Couleur = couleurNuancier;
            SelectedCouleurNuancierVM = Nuanciers.FirstOrDefault(_ => _.ObjetBinded == couleurNuancier);
            _actionMiseAJourUI?.Invoke();
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// La liste des actions possibles sur les CouleurNuanciersVM de la palette
        /// </summary>
        public ICommand SelectionnerCouleurCommand
        {
            get
            {
                return _selectionnerCouleurCommand ??= new DelegateCommand<CouleurNuancierVM>(SelectionCouleur, null);
            }
        }

        private ICommand _selectionnerCouleurCommand = null;
        #endregion Properties

        #region Actions

        private void SelectionCouleur(CouleurNuancierVM couleurNuancierVM)
        {
            SelectedCouleurNuancierVM = couleurNuancierVM;
        }

        #endregion Actions
    }
}
