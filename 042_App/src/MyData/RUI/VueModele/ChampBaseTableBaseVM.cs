/*
 * Wraps a ChampBase field of a model table as a selectable tree node view model whose group nodes
 * are ChampGroupeTableVM. Most properties read and write the bound field directly and raise change
 * notifications using member names resolved once into static strings. The constructor registers a
 * validation rule that flags a missing identifier or an identifier shared with another field of
 * any table in the same model. Setting the parent also updates the bound field's own Parent, so
 * the view model tree and the model tree stay aligned.
 */
namespace MyData.RUI.VueModele;

using MyCore.FW.Helper;
using MyData.RUI.VueModele.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using System.Linq;

public abstract class ChampBaseTableBaseVM
    : SelectedBaseVM<ChampBase>,
    IMyCompositeVMAvecSetParent<ChampBaseTableBaseVM, ChampGroupeTableVM, ObservableCollectionAddRange<ChampBaseTableBaseVM>>,
    IChampModeleBaseVM<ChampBase>,
    INomModifiable,
    IChampArbre,
    IElementBringIntoView
{
    protected readonly Modele _Modele;
    private readonly ITableVM? _Table;

    /// <summary>
    /// These names are computed once per type through ReflexionHelper and reused for every
    /// notification.
    /// </summary>
    private static readonly string isOuvertName = ReflexionHelper<ChampBaseTableBaseVM>.GetNomMembreAvecAjout<bool>(x => x.IsOuvert);

    internal static readonly string nomName = ReflexionHelper<ChampBaseTableBaseVM>.GetNomMembreAvecAjout<string>(x => x.Nom!);

    private ChampGroupeTableVM? _Parent;

    private static readonly string parentName = ReflexionHelper<ChampBaseTableBaseVM>.GetNomMembreAvecAjout<ChampGroupeTableVM>(x => x.Parent!);

    private static readonly string isChampVisibleName = ReflexionHelper<ChampBaseTableBaseVM>.GetNomMembreAvecAjout<bool>(x => x.IsChampVisible);

    protected ChampBaseTableBaseVM(
        Modele modele,
        ChampBase objetbinded,
        ITableVM? table,
        ISelecteur? selecteur,
        ChampGroupeTableVM? parent)
        : base(objetbinded, selecteur)
    {
        this._Modele = modele;
        this._Table = table;
        this._Parent = parent;
        // The rule is added at construction, so every instance is validated and a failure is shown
        // with a red warning triangle.
        this.Regles.Add(new RegleLambda(this.ValiderIdentifiant, EnumRegleIcone.WarningTrianglePleinRouge));
    }

    private RetourAvecErreur ValiderIdentifiant()
    {
        // An empty identifier is reported on its own, before any search for duplicates.
        if (string.IsNullOrEmpty(this.ObjetBinded.Identifiant))
        {
            return new RetourAvecErreur(false, string.Format(Traduction.rs_Champ0NaPasIdentifiant, this.Nom!), null, false);
        }

        // Searches the fields of every table in the model, passed through Sauf with the bound
        // field so the field does not match itself. For the message, both owners are cast to Table
        // to build Alias.Name labels.
        ChampBase? found = this._Modele.Tables
            .SelectMany(t => t.Champs)
            .Sauf(this.ObjetBinded)
            .GetByIdentifiant(this.ObjetBinded.Identifiant);
        return found is not null ? new RetourAvecErreur(false, string.Format(Traduction.rs_Champ0AMemeIdentifiantChamp1, ((Table)this.ObjetBinded.Owner!).Alias + "." + this.ObjetBinded.GetNomComplet(), ((Table)found.Owner!).Alias + "." + found.GetNomComplet()), null, false) : RetourAvecErreur.OperationReussie;
    }

    public ITableVM? Table => _Table;

    public string? Identifiant
    {
        get { return this.ObjetBinded.Identifiant; }
    }

    public override

   bool

   IsOuvert
    {
        // Only group fields can be open, so any other field reads false and its setter does
        // nothing.
        get => this.ObjetBinded is ChampGroupe champGroupe && champGroupe.IsOuvert;
        set
        {
            // The notification is raised only on an actual change.
            if (this.ObjetBinded is ChampGroupe champGroupe && champGroupe.IsOuvert != value)
            {
                champGroupe.IsOuvert = value;
                this.OnPropertyChanged(isOuvertName);
            }
        }
    }


    public string? Nom
    {
        get
        {
            return this.ObjetBinded.Nom;
        }

        set
        {
            // Unlike the visibility and open setters, Nom raises a notification even when the
            // value is unchanged.
            this.ObjetBinded.Nom = value;
            this.OnPropertyChanged(nomName);
        }
    }



    public ChampGroupeTableVM? Parent
    {
        get => _Parent;
        private set
        {
            _Parent = value;
            // Mirrors the link onto the bound model objects, and a null parent clears the bound
            // field's parent.
            this.ObjetBinded.Parent = _Parent?.ObjetBinded;
            this.OnPropertyChanged(parentName);

        }
    }

    IMyGroupe? IMyComposite.Parent
    {
        get => this.Parent;
    }

    public void SetParent(ChampGroupeTableVM? parent)
    {
        this.Parent = parent;
    }


    public bool IsChampVisible
    {
        get { return this.ObjetBinded.IsVisible; }
        set
        {
            if (value != this.ObjetBinded.IsVisible)
            {
                this.ObjetBinded.IsVisible = value;
                // Both names are raised because the overridden IsVisible is derived from this
                // value.
                this.OnPropertyChanged(_IsVisibleName);
                this.OnPropertyChanged(isChampVisibleName);
            }
        }
    }

    public override bool IsVisible => this.IsChampVisible;

    public bool IsTableDW => this.Table!.ObjetBinded is TableDW;

    IChampArbre? IChampArbre.Parent => this.Parent;

    ITableMapping? IChampArbre.TableMapping => this.Table as TableVM;

    IElementBringIntoView? IElementBringIntoView.ParentBringIntoView => this.Parent;

    bool IElementBringIntoView.IsExpanded
    {
        // Expanding through bring-into-view opens the group, which has no effect for non-group
        // fields.
        set => this.IsOuvert = value;
    }

    /// <summary>
    /// The lock state is read from the bound field's Heritage.
    /// </summary>
    internal bool IsItemLocked() => this.ObjetBinded.Heritage.IsItemVerrouilled;
}
