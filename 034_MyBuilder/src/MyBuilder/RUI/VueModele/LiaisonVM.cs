/*
 * View model for a link: it wraps a Liaison, builds detail view models for its details and
 * registers a LiaisonChampsTypeRule among its rules. Renaming takes two steps. The UI first edits
 * NomEnCoursRenommage. RenommerCommand then records a change from the current Nom to that text
 * with the provider's undo/redo manager, which applies it, and clears the pending text. The object
 * is also the group for its details and exposes them as Liste.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.BI.Interface;
using MyBuilder.RUI.VueModele.Interface;
using GalroVik.FW.Interface;
using GalroVik.RUI;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using System.Collections;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyTranslation.FW;


namespace MyBuilder.RUI.VueModele
{
    public sealed partial class LiaisonVM : SelectedBaseVM<Liaison>, IElementBringIntoView, ILiaisonVM, INom,IMyGroupeVM
    {
        #region Fields

        private readonly ITableLiaisonProvider _au;
        private static readonly string _Nom_PropertyName = ReflexionHelper<LiaisonVM>.GetNomMembreAvecAjout(c => c.Nom);
        private readonly MyObservableLiaisonDetailCollection liaisonDetails;
        /// <summary>
        /// Kept in a field as well as being added to Regles, so other code in the assembly can
        /// reach this rule directly.
        /// </summary>
        internal readonly MyKernel.RUI.VueModele.RegleBase renameRule;
        private bool isInEdition = false;
        private static readonly string _IsInEdition_PropertyName = ReflexionHelper<LiaisonVM>.GetNomMembreAvecAjout(c => c.IsInEdition);

        private string nomEnCoursRenommage;
        private static readonly string _NomEnCoursRenommage_PropertyName = ReflexionHelper<LiaisonVM>.GetNomMembreAvecAjout(c => c.NomEnCoursRenommage);
        private ICommand renommerCommand;

        #endregion Fields

        #region Constructors

        internal LiaisonVM(Liaison liaison, ITableLiaisonProvider au, ISelecteur selecteur) : base(liaison, selecteur)
        {
            _au = au;
            // The collection receives this instance as the details' parent.
            liaisonDetails = new MyObservableLiaisonDetailCollection(liaison.LiaisonDetails, au, this, selecteur);
            renameRule = new LiaisonChampsTypeRule(this);
            Regles.Add(renameRule);
        }

        #endregion Constructors

        #region Properties

        public string Nom
        {
            get => ObjetBinded.Nom;
            set
            {
                // Writes straight to the domain without an undo entry; undoable renames go through
                // RenommerCommand.
                ObjetBinded.Nom = value;
                OnPropertyChanged(_Nom_PropertyName);
            }
        }
        public MyObservableLiaisonDetailCollection LiaisonDetails => liaisonDetails;

        public bool IsInEdition
        {
            get => isInEdition;
            set
            {
                isInEdition = value;
                OnPropertyChanged(_IsInEdition_PropertyName);
            }
        }

        public string NomEnCoursRenommage
        {
            get => nomEnCoursRenommage;
            set
            {
                nomEnCoursRenommage = value;
                OnPropertyChanged(_NomEnCoursRenommage_PropertyName);
            }
        }

        /// <summary>
        /// Created on first read and then cached, so every read returns the same command.
        /// </summary>
        public ICommand RenommerCommand => renommerCommand ?? (renommerCommand = new DelegateCommand(V_RenommerCommand_Execute));
        #endregion Properties

        #region Methods

        private void V_RenommerCommand_Execute()
        {
            // Captures the current name as the old value; undo and redo apply names through the
            // Nom setter, so change notifications are raised each time.
            var undoData = new ChangerPropriete<LiaisonVM, string>(this, (liaisonVMNom, nom) => liaisonVMNom.Nom = nom, Nom, NomEnCoursRenommage, Traduction.rs_RenommerLiaison,true);
            _au.UndoRedoManager.AjouterEtDo(undoData);
            // Cleared only after the change has been recorded and applied.
            NomEnCoursRenommage = string.Empty;
        }

        #endregion Methods

        #region IElementBringIntoView

        IElementBringIntoView IElementBringIntoView.ParentBringIntoView => null;

        /// <summary>
        /// Forwards to IsOuvert, unlike a detail, which ignores the value.
        /// </summary>
        bool IElementBringIntoView.IsExpanded { set => IsOuvert = value; }

        /// <summary>
        /// Null marks a link as top level; its details return it as their parent.
        /// </summary>
        public IMyGroupe Parent => null;

        public IList Liste => LiaisonDetails;

        #endregion IElementBringIntoView
    }
}
