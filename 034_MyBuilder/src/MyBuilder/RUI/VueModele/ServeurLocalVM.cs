/*
 * Presents a local server and its local sources as one selectable node, sharing a single selector
 * with its sources. The constructor wraps the server's source list in an observable collection,
 * sorts that collection's default view by source name, and starts the node open. Any change to the
 * collection re-raises IsServeurVisible, so the server shows only while it has at least one
 * source.
 */
using System.Linq.Expressions;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyBuilder.RUI.VueModele;

public sealed partial class ServeurLocalVM: SelectedBaseVM<ServeurLocal>, ISelectableProjetSourceVM
{
    private readonly MyObservableSourceLocaleCollection _sources;
    private readonly System.ComponentModel.ICollectionView _sourcesView;
    private readonly ServeurLocal _serveurLocal;

    internal ServeurLocalVM(ServeurLocal serveurLocal, ManagerConfigurationBuilderVM mbvm, SelecteurUnique<ISelectableProjetSourceVM> selecteur)
        : base(serveurLocal, selecteur)
    {
        _serveurLocal = serveurLocal;
        // The sources get the same selector as the server, so only one server or source can be
        // selected at a time.
        _sources = new MyObservableSourceLocaleCollection(serveurLocal.SourceLocales, mbvm, selecteur);
        // Subscribing here keeps IsServeurVisible in step with every add, remove or reset.
        Sources.CollectionChanged += OnSourceCollectionChanged;
        _sourcesView = System.Windows.Data.CollectionViewSource.GetDefaultView(Sources);
        // Sorting the default view sorts what any binding to Sources shows, without reordering the
        // collection itself.
        SourcesView.SortDescriptions.Add(new System.ComponentModel.SortDescription(SourceLocaleVM.NomName, System.ComponentModel.ListSortDirection.Ascending));
        IsOuvert = true;
    }

    public MyObservableSourceLocaleCollection Sources { get { return _sources; } }
    private System.ComponentModel.ICollectionView SourcesView { get { return _sourcesView; } }
    public override ServeurLocal ObjetBinded { get { return _serveurLocal; } }

    public string Nom
    {
        get { return ObjetBinded.Nom; }
    }

    /// <summary>
    /// Returns the same text as Nom.
    /// </summary>
    public string NomDelivery
    {
        get { return Nom; }
    }

    #region IsServeurVisible
 
    /// <summary>
    /// False when the server has no local sources, which hides it.
    /// </summary>
    public bool IsServeurVisible
    {
        get
        {
            return Sources.Count > 0;
        }
    }
    private void OnSourceCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        OnPropertyChanged(IsServeurVisibleName);
    }
 
    private static readonly string IsServeurVisibleName = ReflexionHelper<ServeurLocalVM>.GetNomMembreAvecAjout(vm => vm.IsServeurVisible);
    #endregion
}
