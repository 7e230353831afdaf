/*
 * Builds a checkable tree of ETL programs and broadcasts (Diffusions) for choosing what a schedule
 * runs. The constructor wraps each project ETL in a node, extracts broadcasts from the messenger
 * project, and checks every node whose name matches a program already in the given Programmation.
 * Every ETL node shares the same SelecteurProgramme instance. Setting FiltreRecherche rebuilds the
 * two filtered collections from the full ones. Commands are created on first read and then reused.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using MyAdministrator.RUI.VueModele;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;

#region ProgrammesArbreVM

internal sealed partial class ProgrammesArbreVM : VueModeleBaseDC
{
    #region Constructeur

    internal ProgrammesArbreVM(MyAdministrator.BI.Classe.ProjetAdministrator projetAdministrator, Programmation programmation)
    {
        _selecteurProgramme = new SelecteurMultiple<INommableValeurArbre<IProgrammable>>(string.Empty);
        ETLs = new ObservableCollection<NommableValeurArbreProgrammeVM>();

        foreach (var etl in projetAdministrator.ProgrammesETLs)
        {
            // The lambda gives the node its display name.
            ETLs.Add(new NommableValeurArbreProgrammeVM(etl, iProgrammable => iProgrammable.Nom,
                SelecteurProgramme, false));
        }

        Diffusions = new ObservableCollection<NommableValeurArbreProgrammeVM>();
        ExtraireDiffusions(projetAdministrator.ProjetMessenger.Diffusions, Diffusions);

        // The filtered collections stay empty until FiltreRecherche is first set.
        ETLsFiltred = new ObservableCollection<NommableValeurArbreProgrammeVM>();
        DiffusionsFiltred = new ObservableCollection<NommableValeurArbreProgrammeVM>();

        foreach (var iProgrammable in programmation.Programmes)
        {
            var iProgrammable1 = iProgrammable;
            // Matching is by name alone, so every ETL or broadcast that shares a name with a
            // scheduled program gets checked.
            ETLs.Where(etl => etl.Nom == iProgrammable1.Nom)
                .ForEach(
                    etl => { etl.IsCheked = true; });
            // Broadcasts are matched through the one-argument ExtraireDiffusions overload over
            // Diffusions, not by a scan of the top-level collection.
            ExtraireDiffusions(Diffusions)
                .Where(diffusion => diffusion.Nom == iProgrammable1.Nom)
                .ForEach(
                    diffusion => { diffusion.IsCheked = true; });
        }
    }

    #endregion

    #region Properties

    private readonly SelecteurMultiple<INommableValeurArbre<IProgrammable>> _selecteurProgramme;

    public SelecteurMultiple<INommableValeurArbre<IProgrammable>> SelecteurProgramme
    {
        get { return _selecteurProgramme; }
    }

    private bool _isDemandeLigneCommande;

    public bool IsDemandeLigneCommande
    {
        get { return _isDemandeLigneCommande; }
        // The private setter raises no change notification.
        private set
        {
            _isDemandeLigneCommande = value;
        }
    }

    public ObservableCollection<NommableValeurArbreProgrammeVM> ETLs { get; }

    public ObservableCollection<NommableValeurArbreProgrammeVM> ETLsFiltred { get; }

    public ObservableCollection<NommableValeurArbreProgrammeVM> Diffusions { get; }

    public ObservableCollection<NommableValeurArbreProgrammeVM> DiffusionsFiltred { get; }

    private string _filtreRecherche;

    public string FiltreRecherche
    {
        get { return _filtreRecherche; }
        set
        {
            _filtreRecherche = value;
            OnPropertyChanged(FiltreRechercheMemberName);
            // The collections are cleared and refilled rather than replaced, so the same bound
            // instances are kept.
            ETLsFiltred.Clear();
            ETLsFiltred.AddRange(ETLs.Where(Contains));

            DiffusionsFiltred.Clear();
            // Each top-level broadcast goes through ExtraireDiffusions into DiffusionsFiltred; the
            // ETL list is filtered flat with Contains.
            foreach (var diffusion in Diffusions)
            {
                ExtraireDiffusions(diffusion, DiffusionsFiltred);
            }
        }
    }

    private ICommand _toutSelectionnerCommand;

    public ICommand ToutSelectionnerCommand
    {
        get { return _toutSelectionnerCommand ?? (_toutSelectionnerCommand = new DelegateCommand(ToutSelection)); }
    }

    private ICommand _annulerCommand;

    public ICommand AnnulerCommand
    {
        get { return _annulerCommand ?? (_annulerCommand = new DelegateCommand(Annuler)); }
    }

    private ICommand _ajouterCommand;

    public ICommand AjouterCommand
    {
        // Only this command has a can-execute check, CanAjouter.
        get { return _ajouterCommand ?? (_ajouterCommand = new DelegateCommand(Ajouter, CanAjouter)); }
    }

    private ICommand _ajouterLigneDeCommandeCommand;

    public ICommand AjouterLigneDeCommandeCommand
    {
        get
        {
            return _ajouterLigneDeCommandeCommand ??
                   (_ajouterLigneDeCommandeCommand = new DelegateCommand(AjouterLigneDeCommande));
        }
    }

    /// <summary>
    /// The property name is resolved once from the expression and used for FiltreRecherche's change
    /// notification.
    /// </summary>
    private static readonly string FiltreRechercheMemberName = ReflexionHelper<ProgrammesArbreVM>
        .GetNomMembreAvecAjout(m => m.FiltreRecherche);

    #endregion
}
#endregion
