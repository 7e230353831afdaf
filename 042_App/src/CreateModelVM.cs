/*
 * View model for creating a model. It fills the list of model types and selects the one that
 * matches the model's current type. It also attaches rules that check the name: the forbidden-name
 * rule gets the names of the other items in the parent folder, or in the project when there is no
 * separate parent folder. Commands are built on first read, and VerifierNom reruns the name rules
 * before the base check.
 */
using MyData.RUI.Service.Classe;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyData.RUI.VueModele.Regle;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MyCore.FW.Helper;

internal sealed partial class CreateModelVM : ItemModeleDataVM, IVueModeleBaseDC
{
    #region Variable
    private readonly NomInterdit _nomInterdit;

    private ObservableCollection<ItemListeVM<EnumTypeModele>> _listeTypeModele;
    private static readonly string ListeTypeModeleName = ReflexionHelper<CreateModelVM>.GetNomMembreAvecAjout(x => x.ListeTypeModele);

    private ItemListeVM<EnumTypeModele> _selectedTypeModele;
    private static readonly string SelectedTypeModeleName = ReflexionHelper<CreateModelVM>.GetNomMembreAvecAjout(x => x.SelectedTypeModele);

    private readonly NomFichierValide _nomFichierValide;

    private ICommand _creerCommand;
    private ICommand _annulerCommand;
    #endregion

    #region Constructor
    public CreateModelVM(Modele modele, ProjetDataDC projetDataDC, UndoRedoManager undoRedoManager, IDossierVM<Dossier> dossierParent, ISelecteur selecteur) : base(modele, projetDataDC, undoRedoManager, dossierParent, selecteur)
    {
        ListeTypeModele = InitialiserListeTypeModele(modele);
        // First throws InvalidOperationException if no item in the list has Item equal to
        // TypeModele, so the list built for the model must include its current type.
        SelectedTypeModele = ListeTypeModele.First(x => x.Item == TypeModele);

        // The name is read through a delegate, so the file-name check always uses the name typed
        // at that moment.
        _nomFichierValide = new NomFichierValide(() => ObjetBinded.Nom, false);

        Regles.Add(GetRegleModeleNonVide());

        // The LINQ query is deferred, so the sibling names are read each time it is enumerated,
        // not here.
        IEnumerable<string> nomInterdit;
        // Siblings come from the parent folder unless it is null or is the project itself, in
        // which case the project's top-level list is used; x != this keeps the model's own name
        // from being forbidden.
        if (dossierParent is not null && dossierParent != projetDataDC)
            nomInterdit = ((IMyGroupe<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>)dossierParent)
                .Liste.Where(x => x != this).Select(x => x.Nom);
        else
            nomInterdit = projetDataDC.Liste.Where(x => x != this).Select(x => x.Nom);

        _nomInterdit = new NomInterdit(() => ObjetBinded.Nom, nomInterdit, true);
        Regles.Add(_nomInterdit);

    }
    #endregion

    #region Public
    public ObservableCollection<ItemListeVM<EnumTypeModele>> ListeTypeModele
    {
        get { return _listeTypeModele; }
        private set
        {
            _listeTypeModele = value;
            OnPropertyChanged(ListeTypeModeleName);
        }
    }

    public ItemListeVM<EnumTypeModele> SelectedTypeModele
    {
        get { return _selectedTypeModele; }
        set
        {
            // A null value is ignored but the change is still announced, so a binding that pushes
            // null reads back the kept selection.
            if (value != null)
                _selectedTypeModele = value;

            OnPropertyChanged(SelectedTypeModeleName);
        }
    }
    #endregion

    #region Command
    public ICommand CreerCommand
    {
        get
        {
            _creerCommand ??= new DelegateCommand(Creer, CanCreer);
            return _creerCommand;
        }
    }

    public ICommand AnnulerCommand
    {
        get
        {
            _annulerCommand ??= new DelegateCommand(Annuler);
            return _annulerCommand;
        }
    }
    #endregion

    #region Method

    #region IMyDisposable
    public void OnFermer()
    {

    }
    #endregion

    protected override void VerifierNom()
    {
        // The model rule and the forbidden-name rule are checked before the base name check runs.
        GetRegleModeleNonVide().Verifier();
        _nomInterdit.Verifier();
        base.VerifierNom();
    }
    #endregion
}
