using System.Windows.Input;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.MyEnum;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Persistance.Classe;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using GalroVik.FW.MyEnum;
using MyTranslation.FW;

namespace MyMessenger.RUI.VueModele;

/// <summary>
/// The Messenger's main window view model: the project servers' sources (its configuration
/// manager), the project opened from one of them, the screen shown, the undo/redo history and the
/// running workers.
/// </summary>
public sealed class MessengerDC : VueModeleBase
{
    private ProjetMessengerDC? _selectedProjet;
    private EnumEtatVisualisationGeneral _etatVisualisation;
    private string? _nomUtilisateurLogged;
    private ICommand? _enregistrerProjet;

    public MessengerDC(ManagerProjetClient manager)
    {
        UndoRedoManager = new UndoRedoManager(null);
        ManagerConfigurationVM = new ManagerConfigurationMessengerVM(manager, this, UndoRedoManager);
    }

    public ManagerConfigurationMessengerVM ManagerConfigurationVM { get; }

    public UndoRedoManager UndoRedoManager { get; }

    /// <summary>
    /// The workers that the window waits for on closing.
    /// </summary>
    public WorkerManager RuiConfig { get; } = new WorkerManager();

    public ProjetMessengerDC? SelectedProjet
    {
        get => _selectedProjet;
        set
        {
            _selectedProjet = value;
            OnPropertyChanged(nameof(SelectedProjet));
        }
    }

    public EnumEtatVisualisationGeneral EtatVisualisation
    {
        get => _etatVisualisation;
        set
        {
            _etatVisualisation = value;
            OnPropertyChanged(nameof(EtatVisualisation));
        }
    }

    public string? NomUtilisateurLogged
    {
        get => _nomUtilisateurLogged;
        private set
        {
            _nomUtilisateurLogged = value;
            OnPropertyChanged(nameof(NomUtilisateurLogged));
        }
    }

    /// <summary>
    /// Saves the selected project; allowed while one is open and changed.
    /// </summary>
    public ICommand EnregistrerProjet => _enregistrerProjet ??= new DelegateCommand(() => SelectedProjet!.EnregistrerObjet(), () => SelectedProjet != null);

    /// <summary>
    /// After the connection: the project's Messenger part is read from the server (its diffusions,
    /// FTP servers, Center path, default error e-mail, connection identifiers and schedules) and
    /// the logged user's name is kept for the window and the diffusions' senders.
    /// </summary>
    public IRetourAvecErreur ChargerInfoCenterDCApresConnexion(ServeurProjet serveurLogged, ProjetMessenger projet, PersistanceMySystemClientLectureMessenger persistance, Utilisateur utilisateurLogged)
    {
        IRetourAvecErreur retour = persistance.ChargerProjet(projet, null!);
        if (retour.IsOperationReussie)
        {
            NomUtilisateurLogged = utilisateurLogged.GetNomAffiched();
        }
        return retour;
    }

    /// <summary>
    /// The opened project starts with an empty undo history: no change of the project shown
    /// before can be undone on it.
    /// </summary>
    public void InitialiserMarkerDelaiDiffusion(SourceProjetClient sourceProjet)
    {
        UndoRedoManager.ViderUndoRedo();
    }

    /// <summary>
    /// Whether the window may close: unsaved changes of the selected project are saved, dropped or
    /// the closing is cancelled, as the user answers.
    /// </summary>
    public bool VerifierNonPerteDonnee()
    {
        var diffusionsModifiees = SelectedProjet?.DiffusionsVM().Where(d => d.IsModified).ToList() ?? [];
        if (diffusionsModifiees.Count == 0)
        {
            return true;
        }
        switch (Prompt.ShowMessage(string.Format(Traduction.rs_VoulezVousEnregistrerLesMModificationsApporteesA, diffusionsModifiees.Count == 1 ? diffusionsModifiees[0].Nom : SelectedProjet!.Nom), EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel))
        {
            case EnumDialogResult.Cancel:
                return false;
            case EnumDialogResult.Yes:
                SelectedProjet!.EnregistrerObjet();
                return true;
            default:
                return true;
        }
    }
}
