/*
 * View model behind a window that lists the recorded versions of one file, each with its timed
 * executions, and lets the user delete a whole version or a single execution. The history is
 * fetched through the injected function once the window has rendered, then grouped by version into
 * the observable collection the view binds to. Deletions go through the persistence center on a
 * background task, with the loading flag and label raised around each call. Afterwards the local
 * collection is pruned and HasVersions is re-announced.
 */
using MyException.FW.Classe;
using MyException.FW.Enum;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyPersistanceCenter.Interface;
using MyCore.FW.Helper;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MyPersistanceCenter.Interface.Classes.DTO;
using System.Linq;

namespace App.Search;
/// <summary>
/// Logique d'interaction pour VersionsHistoryWindowVM.xaml
/// </summary>
internal sealed partial class VersionsHistoryWindowVM : FormVM
{
    /// <summary>
    /// Deletions use this, while the initial history comes only from the supplied function.
    /// </summary>
    private readonly IPersistanceCenter _persistanceCenter;
    private readonly string _currentFile;
    /// <summary>
    /// Stays false until the first load finishes, so HasVersions ignores the collection before
    /// then.
    /// </summary>
    private bool _hasBeenDisplayed;
    private readonly Func<RetourAvecErreur<List<VersionsHistoryCenterDTO>>> _getHistoryFunc;
    private readonly ObservableCollection<VersionExecutionsVM> _internalVersions;
    /// <summary>
    /// Computed once from the HasVersions expression, because that property has no setter and must
    /// be raised by hand after each change to the collection.
    /// </summary>
    private static readonly string HasVersionsPropertyName = ReflexionHelper<VersionsHistoryWindowVM>.GetNomMembreAvecAjout<bool>(w => w.HasVersions);
    public override string NomUniquePourSizeForm => "VersionWindow";
    public ObservableCollection<VersionExecutionsVM> Versions => _internalVersions;
    /// <summary>
    /// Before loading it is always true. Afterwards it is true only while at least one version
    /// remains.
    /// </summary>
    public bool HasVersions => !_hasBeenDisplayed || _internalVersions.Count != 0;
    private ICommand _fermerCommand;
    /// <summary>
    /// Both commands are created on first access and then reused.
    /// </summary>
    public ICommand FermerCommand => _fermerCommand ?? (_fermerCommand = new DelegateCommand(FermerCommandAction));
    private void FermerCommandAction() => WindowManager.CloseWindow(this, false, true);
    private ICommand _supprimerVersionCommand;
    public ICommand SupprimerVersionCommand => _supprimerVersionCommand ?? (_supprimerVersionCommand = new DelegateCommand<VersionExecutionsVM>(SupprimerVersionCommandAction, SupprimerVersionCommandCanExecute, false));
    private bool SupprimerVersionCommandCanExecute(VersionExecutionsVM versionCourante) => versionCourante != null;
    private async void SupprimerVersionCommandAction(VersionExecutionsVM versionCourante)
    {
        if (Prompt.ShowQuestion(string.Format(Traduction.rs_VoulezVousSupprimerVersion, versionCourante.Version)) == EnumDialogResult.Oui)
        {
            IsChargementEnCours = true;
            LibelleChargementEnCours = Traduction.rs_SuppressionEnCours;
            // The false flag and null identifier target the whole version, in contrast with the
            // execution delete, which passes true and a Guid.
            var retour = await Task.Run(() => _persistanceCenter.SupprimerVersionCenter(_currentFile, false, versionCourante.Version, null));
            IsChargementEnCours = false;
            LibelleChargementEnCours = string.Empty;
            if (!retour.IsOperationReussie) { Prompt.ShowRetourAvecErreur(retour); return; }
            // The item leaves the list only after the store reports success. On failure the error
            // is shown and the list is unchanged.
            _internalVersions.Remove(versionCourante);
            Prompt.ShowInformation(string.Format(Traduction.rs_VersionAEteEffaceAvecSucces, versionCourante.Version));
            OnPropertyChanged(HasVersionsPropertyName);
        }
    }
    private ICommand _supprimerExecutionCommand;
    public ICommand SupprimerExecutionCommand => _supprimerExecutionCommand ?? (_supprimerExecutionCommand = new DelegateCommand<TimedGuidItem>(SupprimerExecutionCommandAction, SupprimerExecutionCommandCanExecute, false));
    private bool SupprimerExecutionCommandCanExecute(TimedGuidItem exec) => exec != null;
    private async void SupprimerExecutionCommandAction(TimedGuidItem execution)
    {
        // The code expects Date to hold at least one space. The parts before and after the first
        // space fill the two placeholders of the question.
        var datesVersionEtExec = execution.Date.Split(' ');
        if (Prompt.ShowQuestion(string.Format(Traduction.rs_VoulezVousSupprimerExecutionDuA, datesVersionEtExec[0], datesVersionEtExec[1])) != EnumDialogResult.Oui) return;
        IsChargementEnCours = true;
        LibelleChargementEnCours = Traduction.rs_SuppressionEnCours;
        // Read before the call because the store needs the owning version number. First throws if
        // no version holds this execution.
        var version = _internalVersions.First(v => v.Executions.Contains(execution)).Version;
        var retour = await Task.Run(() => _persistanceCenter.SupprimerVersionCenter(_currentFile, true, version, execution.Guid));
        IsChargementEnCours = false;
        LibelleChargementEnCours = string.Empty;
        if (!retour.IsOperationReussie) { Prompt.ShowRetourAvecErreur(retour); return; }
        // In every version, removes the first execution whose Date text equals that of the deleted
        // one.
        _internalVersions.ForEach(v => v.Executions.Remove(v.Executions.Where(e => e.Date == execution.Date).FirstOrDefault()));
        // Meant to drop versions left without any execution.
        _internalVersions.Remove(_internalVersions.Where(v => !v.Executions.Any()));
        Prompt.ShowInformation(string.Format(Traduction.rs_VersionAEteEffaceAvecSucces, datesVersionEtExec[0], datesVersionEtExec[1]));
        OnPropertyChanged(HasVersionsPropertyName);
    }

    public VersionsHistoryWindowVM(IPersistanceCenter persistanceCenter, string currentFile, Func<RetourAvecErreur<List<VersionsHistoryCenterDTO>>> getHistoryFunc)
    {
        _persistanceCenter = persistanceCenter;
        _currentFile = currentFile;
        _getHistoryFunc = getHistoryFunc;
        _internalVersions = new MyObservableCollectionSimple<VersionExecutionsVM>();
        _hasBeenDisplayed = false;
        InitializeComponent();
    }

    /// <summary>
    /// Loading starts after the first render, so the loading indicator is visible while the history
    /// function runs off the UI thread.
    /// </summary>
    protected override async void OnContentRendered(EventArgs e)
    {
        base.OnContentRendered(e);
        IsChargementEnCours = true;
        LibelleChargementEnCours = Traduction.rs_ChargementHistoriqueEnCours;
        var retour = await Task.Run(() => _getHistoryFunc());
        IsChargementEnCours = false;
        LibelleChargementEnCours = string.Empty;
        // A failed or empty return is reported as having no versions yet, and the window closes.
        if (!retour.TryGetRetour(out var result))
        {
            Prompt.ShowWarning(Traduction.rs_AucuneVersionPourLeMomentEnregistrePourCetteDiffusion);
            WindowManager.CloseWindow(this, true, true);
            return;
        }
        // Reverse works in place on the returned lists, for the outer list here and for each
        // execution list below. For example, [v1, v2, v1b] becomes [v1b, v2, v1].
        result.Reverse();
        foreach (var versionAEnregistrer in result)
        {
            versionAEnregistrer.Executions.Reverse();
            // DTOs sharing a Version are merged into one entry. Its description comes from
            // whichever of them comes first after reversal.
            if (_internalVersions.All(v => v.Version != versionAEnregistrer.Version))
            {
                _internalVersions.Add(new VersionExecutionsVM(versionAEnregistrer.Version, versionAEnregistrer.Description));
            }
            var currentVersionToUpdate = _internalVersions.First(v => v.Version == versionAEnregistrer.Version);
            var allExec = versionAEnregistrer.Executions;
            // A null Date becomes the default DateTime.
            currentVersionToUpdate.Executions.AddRange(allExec.Select(e => new TimedGuidItem(e.Guid, e.Date.GetValueOrDefault())));
        }
        // Set before the notification so HasVersions now reflects the real count.
        _hasBeenDisplayed = true;
        OnPropertyChanged(HasVersionsPropertyName);
    }
}
