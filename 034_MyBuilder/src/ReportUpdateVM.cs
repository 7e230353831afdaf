/*
 * Drives the window that refreshes a workbook's reports. The constructor stores the workbook,
 * project manager and report context and creates a root Classeur element, named after the
 * workbook, whose Liste receives the update entries. Initialiser runs the general initialisation
 * on a background task, closes the window if cancellation was requested, and otherwise registers
 * SurRessourceRafraichie and fetches the update list from the project manager's report-execution
 * accessor, also on a background task. Errors and warnings from that call go through Prompt, and
 * an empty list closes the window. Bound commands, option flags and progress properties serve the
 * view.
 */
using Microsoft.Win32;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Classe.Service;
using MyBuilder.BI.BI.Primitive;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.MyEnum.ManagerVersion;
using MyBuilder.Engine.Tableur.Classe;
using MyBuilder.RUI.Theme.Helper;
using MyBuilder.RUI.Vue.VueBuilder.Champ;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.BuilderVM.Class;
using MyBuilder.RUI.VueModele.BuilderVM.Class.Excel;
using MyBuilder.RUI.VueModele.DataSource;
using MyBuilder.RUI.VueModele.Filtre.SRT;
using MyBuilder.RUI.VueModele.Filtre.SRT.SRTParametre;
using MyBuilder.RUI.VueModele.FolderManager;
using MyBuilder.RUI.VueModele.MiseAJour;
using MyBuilder.RUI.VueModele.OutilVM;
using MyBuilder.RUI.VueModele.RevitMappingVM;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Helpers;
using MyFile.Data;
using GalroVik.BI.Primitive;
using GalroVik.FW;
using GalroVik.FW.Helper;
using GalroVik.RUI;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Primitive;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.Helper.CentraleLicenceHelper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Classe.Primitive;
using MyKernel.BI.Helper;
using MyKernel.RUI;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Cellule;
using MyKernel.RUI.VueModele.Cellule.SelectionRechercheTri;
using MyOffice.FW.Class;
using MyOffice.FW.Interface;
using MyOffice.FW.Win.Excel;
using MyPersistance.FW;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Enumeration;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.Primitive.Classe;
using MyTableur.FW.FW.Primitive.Enumeration;
using MyTranslation.FW;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using Control = System.Windows.Controls.Control;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Label = System.Windows.Controls.Label;
using System.Runtime.CompilerServices;
using Application = System.Windows.Application;
using ComboBox = System.Windows.Controls.ComboBox;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using TabControl = System.Windows.Controls.TabControl;
using ICommand = System.Windows.Input.ICommand;
using MyBuilder.RUI.VueModele.Cellule;
using MyBuilder.RUI.VueModele.BuilderVM;
using MyKernel.RUI.VueModele.Cellule.Adresse;
using MyBuilder.RUI.Primitive;
using MyKernel.FW;
using MyBuilder.RUI.Vue.VueReport;
using MyBuilder.RUI.VueModele.BuilderVM.Class.ReportExecution;
using GalroVik.FW.Helper.DecorateurReportHelper;
using MyKernel.BI.Helper.DecorateurReportHelper;
using MyKernel.BI.BI.Resultat;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Visibility = System.Windows.Visibility;
using Window = System.Windows.Window;
using MyException.FW.Interface;
using MyBuilder.Engine.Helper.ModeleHelper;
using MyBuilder.Engine.Patch.Service;
using System.ServiceModel.Channels;
using MyBuilder.Engine.Classe.Exception;
using MyException.FW.Enumerations;
using GalroVik.FW.Classe;
using MyPersistance.FW.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyException.FW.Classe.Helper;
using MyKernel.RPC.Client;
using MyBuilder.RPC.Client.Service.Persistance.ProjetBuilderPersistanceHelper;
using MyBuilder.RPC.Client.Service.Persistance.RightPersistance;
using MyKernel.BI.Helper.VueModeleHelper;
using System.ServiceModel;
using GalroVik.RUI.VueModele.Interface;
using MyBuilder.RPC.Client.Service.Persistance.ReportBuilderPersistanceHelper;
using MyBuilder.RUI.VueModele.Filtre.Filtrage;
using MyBuilder.BI.Service;
using MyBuilder.RUI.Vue.VueReport.Controle.Gauge;
using MyKernel.FW.Helper;

internal partial class ReportUpdateVM : VueModeleBaseDC
{
    #region Fields

    private readonly WorkerManager _workerManager = new WorkerManager();
    private readonly bool _isUtiliseDansContexteCli;
    protected readonly ManagerProjetBuilder projectBuilderManager;
    protected readonly ReportContext2 projet;
    /// <summary>
    /// _isSauvegreExecution is derived from the project preferences, while _isSauvegardeExecution
    /// is the caller's constructor argument; the two are independent values.
    /// </summary>
    private readonly bool _isSauvegreExecution;
    private readonly bool _isSauvegardeExecution;

    protected bool isBusy;

    /// <summary>
    /// Initialiser reads IsAnnulationDemanded and calls SetFonctionMiseAJour on this without a null
    /// check, so it has to be assigned once InitialisationGenerale has run.
    /// </summary>
    protected ReportExecutionVM _updateExecutionReportVM;
    private readonly TableurBase _tableurGenerer;
    /// <summary>
    /// Raised with a null sender and null arguments once the update list has been added to
    /// Classeur; having no handler is allowed.
    /// </summary>
    private EventHandler _miseAJourListeTerminee;

    #endregion

    #region constructeur

    internal ReportUpdateVM(TableurBase tableurGenerer, ManagerProjetBuilder managerProjetBuilder, bool isUtiliseDansContexteCli, ReportContext2 managerReportVm,
        bool isSauvegardeExecution)
    {
        _tableurGenerer = tableurGenerer;
        projectBuilderManager = managerProjetBuilder;
        _isUtiliseDansContexteCli = isUtiliseDansContexteCli;
        projet = managerReportVm;
        IsMaJEnCours = false;
        this.isBusy = false;

        // Missing preferences count as saving enabled: a null Preference gives true, otherwise the
        // value of ProprieteGenerale.IsSauvegarde.
        this._isSauvegreExecution = (projet.Preference == null || projet.Preference.ProprieteGenerale.IsSauvegarde);
        _isSauvegardeExecution = isSauvegardeExecution;


        var nomClasseur = tableurGenerer.NomClasseur;


        // The title and both progress texts are set before any list exists, so the window first
        // shows the workbook name and the launch message; the backing fields are written directly,
        // with no change notification.
        Titre = string.Format(Traduction.rs_ActualiserReport, nomClasseur);
        _labelEnCours = Traduction.rs_LancementMiseAJour;
        _etatReportEnCours = Traduction.rs_LancementMiseAJour;

        // Its Liste starts empty and is filled only by RetournerListeMiseAJourReportAsync.
        Classeur = new MiseAJourReportElementVM(new ReportExecutionCellule(), null,
            nomClasseur, null, true, null);
    }

    #endregion

    #region binding

    private ICommand _miseAJourCommand;
    /// <summary>
    /// Commands are created on first read with ??= and the same instance is returned afterwards;
    /// MaJCommand runs EnregistrerAsync when CanMiseAJour allows it.
    /// </summary>
    public ICommand MaJCommand => _miseAJourCommand ??= new DelegateCommand(EnregistrerAsync, CanMiseAJour);

    private ICommand _annulerCommand;
    public ICommand AnnulerCommand => _annulerCommand ??= new DelegateCommand(EnregistrerCommandAnnuler);

    private ICommand _toutCocherCommand;
    public ICommand ToutCocherCommand => _toutCocherCommand ??= new DelegateCommand(EnregistrerCommandToutCocher, CanEnregistrerCommandToutCocher);

    private ICommand _toutDecocherCommand;
    public ICommand ToutDecocherCommand => _toutDecocherCommand ??= new DelegateCommand(EnregistrerCommandToutDecocher, CanEnregistrerCommandToutDecocher);

    private bool _isWorking;
    /// <summary>
    /// Like the other bound properties below, this raises PropertyChanged on every set, even when
    /// the value is unchanged.
    /// </summary>
    public bool IsWorking
    {
        get => _isWorking;
        set
        {
            _isWorking = value;
            OnPropertyChanged(nameof(IsWorking));
        }
    }
    public string Titre { get; }


    #region Classeur

    public MiseAJourReportElementVM Classeur { get; }

    #endregion

    #region Optipns

    private bool _isMaJEnCours;
    public bool IsMaJEnCours
    {
        get => _isMaJEnCours;
        private set
        {
            _isMaJEnCours = value;
            OnPropertyChanged(nameof(IsMaJEnCours));
        }
    }

    private bool _isViderReports;
    public bool IsViderReports
    {
        get => _isViderReports;
        set
        {
            _isViderReports = value;
            OnPropertyChanged(nameof(IsViderReports));
        }
    }

    private bool _isSauvegarde;
    public bool IsSauvegarde
    {
        get => _isSauvegarde;
        set
        {
            _isSauvegarde = value;
            OnPropertyChanged(nameof(IsSauvegarde));
        }
    }

    #endregion

    #region Progressbar

    private string _etatReportEnCours;
    public string EtatReportEnCours
    {
        get => _etatReportEnCours;
        private set
        {
            _etatReportEnCours = value;
            OnPropertyChanged(nameof(EtatReportEnCours));
        }
    }

    private int _progressReport;
    public int ProgressReport
    {
        get => _progressReport;
        set
        {
            _progressReport = value;
            OnPropertyChanged(nameof(ProgressReport));
        }
    }

    private string _labelEnCours;
    public string LibelleMajEnCours
    {
        get => _labelEnCours;
        private set
        {
            _labelEnCours = value;
            OnPropertyChanged(nameof(LibelleMajEnCours));
        }
    }

    private int _nbReportsAMaj;
    public int NbReportsAMaj
    {
        get => _nbReportsAMaj;
        private set
        {
            _nbReportsAMaj = value;
            OnPropertyChanged(nameof(NbReportsAMaj));
        }
    }

    private int _progressMaJTimer;
    /// <summary>
    /// Backed by _progressMaJTimer despite the differing name.
    /// </summary>
    public int ProgressMajGloable
    {
        get => _progressMaJTimer;
        set
        {
            _progressMaJTimer = value;
            OnPropertyChanged(nameof(ProgressMajGloable));
        }
    }

    #endregion

    #endregion

    #region methode

    #region Construction liste mises à jour

    internal async Task Initialiser(Func<RetourAvecErreur<Tuple<bool, List<IMyRange>>>> retournerResultatVerification)
    {
        WindowHelper.SetCursorWait();
        IsWorking = true;
        // With the default await, the rest of this method resumes on the captured context, where
        // the window and the bound list are then touched.
        await Task.Run(InitialisationGenerale);
        if (_updateExecutionReportVM.IsAnnulationDemanded)
        {
            WindowManager.CloseWindow(this, true, true);
        }
        else
        {
            _updateExecutionReportVM.SetFonctionMiseAJour(SurRessourceRafraichie);
            await this.RetournerListeMiseAJourReportAsync(retournerResultatVerification);
            // Also true after the failure and null-result paths of
            // RetournerListeMiseAJourReportAsync, which return before adding anything: a failed
            // RetournerMiseAJourV2 shows its error, leaves Liste at 0 entries and the window
            // closes here, with the extra information message only when IsRapportAvecZero is true.
            if (this.Classeur.Liste.Count == 0)
            {
                if (this.IsRapportAvecZero())
                {
                    Prompt.ShowInformation(Traduction.rs_AucunReportMettreAJour);
                }
                WindowManager.CloseWindow(this, true, true);
            }
        }
    }

    private async Task RetournerListeMiseAJourReportAsync(Func<RetourAvecErreur<Tuple<bool, List<IMyRange>>>> retournerResultatVerification)
    {
        bool needsRefresh = false;

        // Runs on the thread pool; the accessor receives an object array holding the verification
        // callback first and this view model second.
        var retourAsync = await Task.Run(() => projectBuilderManager.ReportExecutionAccessor.RetournerMiseAJourV2(new object[]{
                retournerResultatVerification,
                this
            }));

        // On failure nothing is added, and IsWorking and the wait cursor keep the values
        // Initialiser set, since they are reset only further down.
        if (!retourAsync.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retourAsync, string.Empty);
            return;
        }

        // Warnings do not stop processing; they are wrapped in a RetourAvecErreur marked
        // unsuccessful for display by Prompt.
        if (retourAsync.Warnings.Any())
        {
            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, retourAsync.MessageWarnings, retourAsync.DetailWarnings, false, null), string.Empty);
        }

        var listeMiseAJourVm = retourAsync.Retour;
        // A successful call may still return no list, which ends the method the same way as an
        // empty result.
        if (listeMiseAJourVm == null)
        {
            return;
        }

        // Entries are appended to Liste rather than replacing it.
        this.Classeur.Liste.AddRange(listeMiseAJourVm);
        this.CheckMiseAJour(needsRefresh);
        _miseAJourListeTerminee?.Invoke(null, null);
        this.IsWorking = false;
        WindowHelper.SetCursorNull();
        // Called after the list and IsWorking are updated, so any can-execute re-evaluation it
        // triggers sees the filled list.
        CommandHelper.MettreAJourCanExecute();

        if (listeMiseAJourVm.Any(x => x.ObjetBinded.IsChecked == true))
        {
            needsRefresh = false;
        }

        if (needsRefresh)
        {
            if (_isUtiliseDansContexteCli)
            {
                // In the command-line context every ticked report in the flattened tree whose
                // report type is the default, Matrice or TableauSurfaceMontee gets the chart flag
                // set before the update starts.
                foreach (var ronfleuse in ReportElementFlattener.Aplatir(this.Classeur.Liste).Select(x => x.ObjetBinded).Where(x => x.IsChecked == true))
                {
                    if (ronfleuse.TypeReport().IsIn(default(EnumTypeReport), EnumTypeReport.Matrice, EnumTypeReport.TableauSurfaceMontee))
                    {
                        ronfleuse.SetIsAvecGraphique(true);
                    }
                }
            }
            this.EnregistrerAsync();
        }
    }

    #endregion

    /// <summary>
    /// Delegates to the project's configuration view model, passing true and the given spreadsheet;
    /// the returned task completes when ChargerSourcesAsync does.
    /// </summary>
    internal async Task ConfigurerTableurAsync(TableurBase tableur)
    {
        await projet.ManagerConfigurationBuilderVM.ChargerSourcesAsync(true, tableur);
    }

    #endregion
}
