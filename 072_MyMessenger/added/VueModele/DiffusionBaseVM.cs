using System.Diagnostics;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Persistance.Interface;
using MyMessenger.RUI.VueModele.Interface;

namespace MyMessenger.RUI.VueModele.MyDiffusionVM;

/// <summary>
/// An element of the project's diffusion tree: a diffusion or a group of diffusions.
/// </summary>
public abstract class DiffusionBaseVM<T> : SelectedBaseVM<T>, IDiffusionBaseVM<T> where T : DiffusionBase
{
    protected readonly ProjetMessengerDC _projet;
    private bool _isModified;
    private bool _isInEdition;
    private string? _nomEnCoursRenommage;

    protected DiffusionBaseVM(T objetBinded, DiffusionGroupeVM? parent, ProjetMessengerDC projet, ISelecteur selecteur) : base(objetBinded, selecteur)
    {
        Parent = parent;
        _projet = projet;
        ItemExtensionVM = new ItemExtensionVM(ObjetBinded.InfoExtension, () => Nom);
        Collaboratif = new ConteneurCollaboratifClientMessengerVM(this, objetBinded);
    }

    public ItemExtensionVM ItemExtensionVM { get; }

    public ConteneurCollaboratifClientMessengerVM Collaboratif { get; }

    public DiffusionGroupeVM? Parent { get; private set; }

    IMyGroupe? IMyComposite.Parent => Parent;

    public void SetParent(DiffusionGroupeVM parent) => Parent = parent;

    public string Identifiant => ObjetBinded.Identifiant;

    public string Nom
    {
        get => ObjetBinded.Nom;
        set
        {
            if (value == ObjetBinded.Nom)
                return;
            ObjetBinded.Nom = value;
            OnPropertyChanged(nameof(Nom));
        }
    }

    public string NomEnCoursRenommage
    {
        get => string.IsNullOrWhiteSpace(_nomEnCoursRenommage) ? _nomEnCoursRenommage = Nom : _nomEnCoursRenommage;
        set
        {
            _nomEnCoursRenommage = value;
            OnPropertyChanged(nameof(NomEnCoursRenommage));
        }
    }

    public bool IsInEdition
    {
        get => _isInEdition;
        set
        {
            _isInEdition = value;
            OnPropertyChanged(nameof(IsInEdition));
        }
    }

    /// <summary>
    /// Marking a diffusion modified locks it for the other users.
    /// </summary>
    public bool IsModified
    {
        get => _isModified;
        set
        {
            if (value)
                VerrouillerDiffusion();
            _isModified = value;
            OnPropertyChanged(nameof(IsModified));
        }
    }

    public override bool IsSelected
    {
        get => base.IsSelected;
        set
        {
            if (value)
                _projet.SelectedDiffusion = this;
            base.IsSelected = value;
        }
    }

    public bool IsVerrouilleForOthers { get; private set; }

    public bool IsHerited => ItemExtensionVM.IsExtension;

    public bool IsVerrouilled => Collaboratif.IsUtilised || IsHerited;

    public void MettreAJourVerrouillage() => OnPropertyChanged(nameof(IsVerrouilled));

    public void VerrouillerDiffusion()
    {
        _projet.GetPersistance().VerrouillerDiffusion(Identifiant);
        Collaboratif.SetModificateur(_projet.GetJetonPersistance());
        IsVerrouilleForOthers = true;
    }

    public void DeverrouillerDiffusion()
    {
        if (!IsVerrouilleForOthers || Collaboratif.IsUtilised)
            return;
        _projet.GetPersistance().DeverrouillerDiffusion(Identifiant);
        IsVerrouilleForOthers = false;
    }

    public abstract void GererDroit();

    public virtual bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false) =>
        Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase);
}

/// <summary>
/// One diffusion of the project: its files, recipients and channel.
/// </summary>
[DebuggerDisplay("Nom : {Nom}")]
public sealed partial class DiffusionVM : DiffusionBaseVM<DiffusionLocal>, IMyFeuille<IDiffusionBaseVM, DiffusionGroupeVM, MyObservableDiffusionCollection>
{
    internal DiffusionVM(DiffusionLocal diffusion, DiffusionGroupeVM? parent, ProjetMessengerDC projet, ISelecteur selecteur) : base(diffusion, parent, projet, selecteur)
    {
    }

    /// <summary>
    /// A diffusion holds no rights of its own: it stays visible.
    /// </summary>
    public override void GererDroit() => IsVisible = true;
}

/// <summary>
/// A group of diffusions; it is visible when one of its children is.
/// </summary>
[DebuggerDisplay("Nom : {Nom}")]
public sealed class DiffusionGroupeVM : DiffusionBaseVM<DiffusionGroupe>, IMyGroupe<IDiffusionBaseVM, DiffusionGroupeVM, MyObservableDiffusionCollection>
{
    internal DiffusionGroupeVM(DiffusionGroupe groupe, DiffusionGroupeVM? parent, ProjetMessengerDC projet, ISelecteur selecteur) : base(groupe, parent, projet, selecteur)
    {
        Liste = new MyObservableDiffusionCollection(groupe.Liste, projet, selecteur);
        foreach (IMyCompositeAvecSetParent<IDiffusionBaseVM, DiffusionGroupeVM, MyObservableDiffusionCollection> item in Liste)
            item.SetParent(this);
    }

    public MyObservableDiffusionCollection Liste { get; }

    System.Collections.IList IMyGroupe.Liste => Liste;

    public int Count => Liste.Count;

    public IEnumerator<IDiffusionBaseVM> GetEnumerator() => Liste.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// The diffusions of the group and of its sub-groups, depth first.
    /// </summary>
    public IEnumerable<IDiffusionBaseVM> Enumerer()
    {
        foreach (IDiffusionBaseVM item in Liste)
        {
            if (item is DiffusionGroupeVM groupe)
                foreach (IDiffusionBaseVM enfant in groupe.Enumerer())
                    yield return enfant;
            else
                yield return item;
        }
    }

    public override void GererDroit()
    {
        foreach (IDiffusionBaseVM item in Liste)
            item.GererDroit();
        IsVisible = Liste.Any(e => e.IsVisible);
    }
}
