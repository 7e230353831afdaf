/*
 * Backs the translation editor: it shows one row set per project language, lets the user switch
 * the selected language and filter by a search text, and runs the import, export and project-scan
 * commands. The constructor gives every language a view model holding the same set of keys. The
 * commands set the busy flag and label, run the heavy work through Task.Run, and then update the
 * view-model collections after the await. The finally blocks reset the busy state whatever the
 * outcome. Saving edits goes through an undo/redo action that captures the current language view
 * models.
 */
using System.Windows.Input;
using App.Views;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Class TraductionsEditorVM.
/// </summary>
internal sealed partial class TraductionsEditorVM : ProprieteVueModeleDCBase, IGenerateurIdentifiant<TraductionLangueVM>
{
    /// <summary>
    /// The database.
    /// </summary>
    private readonly ProjetDataDC data;

    /// <summary>
    /// The is travail en cours.
    /// </summary>
    private bool _isTravailEnCours;

    /// <summary>
    /// Property names are computed once per type from the property expressions and reused by every
    /// setter notification, so renaming a property keeps them in sync.
    /// </summary>
    private static readonly string IsTravailEnCoursNomPropriete = ReflexionHelper<TraductionsEditorVM>.GetNomMembreAvecAjout(vm => vm.IsTravailEnCours);

    private static readonly string LibelleTravailNomPropriete = ReflexionHelper<TraductionsEditorVM>.GetNomMembreAvecAjout(vm => vm.LibelleTravail);

    private static readonly string SelectedTraductionLangueNomPropriete = ReflexionHelper<TraductionsEditorVM>.GetNomMembreAvecAjout(vm => vm.SelectedTraductionLangue);

    private static readonly string TexteRechercheNomPropriete = ReflexionHelper<TraductionsEditorVM>.GetNomMembreAvecAjout(vm => vm.TexteRecherche);

    /// <summary>
    /// Builds the editing state from the project's languages. Every language ends up with the same
    /// keys, so a key missing in one language still shows up there as an empty entry.
    /// </summary>
    internal TraductionsEditorVM(ProjetDataDC data, UndoRedoManager undoRedoManager)
        : base(false, undoRedoManager, true)
    {
        this.data = data;
        TraductionLangues = new MyObservableCollectionSimple<TraductionLangueVM>();

        // Récupération des clés de traductions existantes
        HashSet<string> clesExistante = new(StringComparer.Ordinal);
        // The first pass collects the union of keys across all languages, with ordinal comparison,
        // so "Key" and "key" stay distinct. For example, FR {a, b} and EN {b, c} give {a, b, c}.
        foreach (TraductionLangue traductionLangue in data.ObjetBinded.InternationalisationProjet.GetLangues())
        {
            clesExistante.AddRange(traductionLangue.GetTraductions().Keys);
        }

        foreach (TraductionLangue traductionLangue in data.ObjetBinded.InternationalisationProjet.GetLangues())
        {
            // The second pass gives each language every collected key, and uses an empty string
            // where that language has no value. With the example above, EN gets a = "", b and c
            // with its own values.
            Dictionary<string, string> traductions = clesExistante.ToDictionary(k => k, k => traductionLangue.GetTraductions().GetValueOrDefault(k, string.Empty));
            TraductionLangueVM traductionLangueVM = new(traductionLangue.Identifiant, traductionLangue.Langue, traductions);
            TraductionLangues.Add(traductionLangueVM);
        }

        // Selects the first language, or null when the project has no language. Going through the
        // property setter also applies the current search filter.
        this.SelectedTraductionLangue = this.TraductionLangues.FirstOrDefault();
    }

    /// <summary>
    /// The setter raises the change notification on every assignment, even when the value is the
    /// same.
    /// </summary>
    public bool IsTravailEnCours
    {
        get => this._isTravailEnCours;
        set
        {
            this._isTravailEnCours = value;
            this.OnPropertyChanged(IsTravailEnCoursNomPropriete);
        }
    }

    private string? _libelleTravail;

    public string? LibelleTravail
    {
        get => this._libelleTravail;
        set
        {
            this._libelleTravail = value;
            this.OnPropertyChanged(LibelleTravailNomPropriete);
        }
    }

    public MyObservableCollectionSimple<TraductionLangueVM> TraductionLangues { get; }

    private TraductionLangueVM? _selectedTraductionLangue;

    public TraductionLangueVM? SelectedTraductionLangue
    {
        get => this._selectedTraductionLangue;
        set
        {
            // Captures the key of the row selected in the old language before switching, so that
            // the same key can be selected again in the new language.
            var selectedCle = this._selectedTraductionLangue?.SelectedTraduction?.Cle;

            this._selectedTraductionLangue = value;
            this.OnPropertyChanged(SelectedTraductionLangueNomPropriete);
            if (this.SelectedTraductionLangue is not null)
            {
                // Reapplies the current search text to the newly selected language, so the filter
                // carries over when the user changes language.
                this.SelectedTraductionLangue.ApplyFilter(this._texteRecherche);
            }
            else
            {
                // With no language selected, the search text is cleared through its property,
                // which also raises its notification.
                this.TexteRecherche = null;
            }

            // Restores the previous key in the new language. For example, if row "a" was selected
            // in FR and the user switches to EN, EN's row found for "a" becomes selected. This is
            // skipped when no row was selected before.
            if (this._selectedTraductionLangue is not null && !string.IsNullOrEmpty(selectedCle))
            {
                this._selectedTraductionLangue.SelectedTraduction = this._selectedTraductionLangue.Traductions.GetByNomOrDefault(selectedCle, t => t.Cle);
            }
        }
    }

    private string? _texteRecherche;

    public string? TexteRecherche
    {
        get => this._texteRecherche;
        set
        {
            // Only the selected language is filtered here; another language receives the filter
            // when it becomes selected.
            this._texteRecherche = value;
            this.OnPropertyChanged(TexteRechercheNomPropriete);
            this.SelectedTraductionLangue?.ApplyFilter(value);
        }
    }


    /// <summary>
    /// The importer command.
    /// </summary>
    private ICommand? _importerCommand;

    /// <summary>
    /// Gets the importer command.
    /// </summary>
    /// <value>The importer command.</value>
    public ICommand ImporterCommand => this._importerCommand ??= new DelegateCommand(this.ImporterExecute, this.CanImporterExecute);

    /// <summary>
    /// The exporter command.
    /// </summary>
    private ICommand? _exporterCommand;

    /// <summary>
    /// Gets the exporter command.
    /// </summary>
    /// <value>The exporter command.</value>
    public ICommand ExporterCommand => this._exporterCommand ??= new DelegateCommand(this.ExporterExecute, this.CanExporterExecute);

    /// <summary>
    /// The scanner projet command.
    /// </summary>
    private ICommand? _scannerProjetCommand;

    /// <summary>
    /// Gets the scanner projet command.
    /// </summary>
    /// <value>The scanner projet command.</value>
    public ICommand ScannerProjetCommand => this._scannerProjetCommand ??= new DelegateCommand(this.ScannerProjetExecute, this.CanScannerProjetExecute);

    /// <summary>
    /// The gerer langues command.
    /// </summary>
    private ICommand? _gererLanguesCommand;

    /// <summary>
    /// Gets the gerer langues command.
    /// </summary>
    /// <value>The gerer langues command.</value>
    public ICommand GererLanguesCommand => this._gererLanguesCommand ??= new DelegateCommand(this.GererLanguesExecute, this.CanGererLanguesExecute);

    /// <summary>
    /// Créer l'UndoRedo de création.
    /// </summary>
    /// <returns>UndoRedoCreation.</returns>
    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        // Creation undo is not available for this editor; calling it throws.
        throw new InterneException(nameof(this.CreerUndoRedoPourCreation));
    }

    /// <summary>
    /// Créer l'UndoRedo de modification.
    /// </summary>
    /// <returns>UndoRedoBase.</returns>
    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        // The modification action receives the data and a new list of the current language view
        // models. ToList copies the list, not the view models themselves.
        return new InternationalisationChangeAction(this.data, this.TraductionLangues.ToList());
    }

    protected override void AnnulerExecute()
    {
        // Cancelling asks for confirmation, because unsaved translation edits are lost. Anything
        // other than Yes keeps the edits.
        if (Prompt.ShowMessage(Traduction.rs_PerteModificationVVContinuer, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.YesNo) == EnumDialogResult.Yes)
        {
            base.AnnulerExecute();
        }
    }

    /// <summary>
    /// Importer.
    /// </summary>
    private async void ImporterExecute()
    {
        try
        {
            // The busy state is set before the file dialog opens. The finally block clears it
            // again even when the dialog is cancelled or the import throws.
            this.IsTravailEnCours = true;
            this.LibelleTravail = Traduction.rs_ImportEnCours;

            var resultDeDialogue = Prompt.ShowOpenFileDialog(Traduction.rs_Importer, Traduction.rs_Traduction, FichierExcelHelper.FiltreExcel, true, out var chemin);
            if (resultDeDialogue == EnumDialogResult.OK)
            {
                // The import runs only when the dialog returns OK.
                var retour = await this.ImporterAsync(chemin);
                if (!retour.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retour);
                }
                else
                {
                    Prompt.ShowInformation(Traduction.rs_ImportTermined);
                }
            }
        }
        finally
        {
            this.IsTravailEnCours = false;
            this.LibelleTravail = null;
        }
    }

    /// <summary>
    /// Exporter les traductions du projet.
    /// </summary>
    private async void ExporterExecute()
    {
        try
        {
            // Export runs in three steps: reload the keys, scan the project, then write the file.
            // Each failure shows its error and returns early, and the finally block still resets
            // the busy state.
            this.IsTravailEnCours = true;

            // The default file name joins the translation label, the underscore constant and the
            // project name.
            var resultDeDialogue = Prompt.ShowSaveFileDialog(Traduction.rs_Export, Traduction.rs_Traduction + MyKernel.BI.BI.Constante.UNDERSCORE + this.data.ObjetBinded.Nom, FichierExcelHelper.EXTENSION_XLSX, FichierExcelHelper.FiltreExcelSansXls, false, out var chemin);
            if (resultDeDialogue == EnumDialogResult.OK)
            {
                this.LibelleTravail = Traduction.rs_ChargementEnCours;
                // Rebuilds every language's rows from the project's current keys before scanning
                // and exporting.
                var retourChargement = await this.chargerTraductionLanguesAsync();
                if (!retourChargement.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourChargement);
                    return;
                }

                this.LibelleTravail = Traduction.rs_ScanDuProjetEnCours;
                var retour = await this.ScannerProjetAsync();
                if (!retour.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retour);
                    return;
                }

                this.LibelleTravail = Traduction.rs_ExportEnCours;
                var retour2 = await this.ExporterAsync(chemin);
                if (!retour2.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retour2);
                }
                else
                {
                    Prompt.ShowInformation(Traduction.rs_ExportTermined);
                }
            }
        }
        finally
        {
            this.IsTravailEnCours = false;
            this.LibelleTravail = null;
        }
    }

    /// <summary>
    /// Exporter les traductions du projet.
    /// </summary>
    /// <param name="chemin">Le chemin du fichier.</param>
    /// <returns>Task&lt;RetourAvecErreur&gt;.</returns>
    private async Task<RetourAvecErreur> ExporterAsync(string chemin)
    {
        // Writes the file on a thread-pool thread, so the UI stays free while it runs.
        return await Task.Run(() => this.Exporter(chemin));
    }

    private async void ScannerProjetExecute()
    {
        try
        {
            // Same load-then-scan sequence as export, without a file step. LibelleTravail is never
            // set here but is still cleared in the finally block.
            this.IsTravailEnCours = true;
            var retourTraduction = await this.chargerTraductionLanguesAsync();
            if (!retourTraduction.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourTraduction);
                return;
            }


            var retourScan = await this.ScannerProjetAsync();
            if (!retourScan.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourScan);
            }
        }
        finally
        {
            this.IsTravailEnCours = false;
            this.LibelleTravail = null;
        }
    }

    /// <summary>
    /// Exports the translations for a single model. Unlike the project path, the scan and the
    /// export here run synchronously on the calling thread, and the busy flag is not set.
    /// </summary>
    public async void ScannerModele(ItemModeleDataVM modele)
    {
        var resultDeDialogue = Prompt.ShowSaveFileDialog(Traduction.rs_Export, Traduction.rs_Traduction + MyKernel.BI.BI.Constante.UNDERSCORE + StringHelper.ToNomBonPourFichier(modele.NomComplet), FichierExcelHelper.EXTENSION_XLSX, FichierExcelHelper.FiltreExcelSansXls, false, out var chemin);
        if (resultDeDialogue == EnumDialogResult.OK)
        {
            // Sauvegarde de modele pour prise en compte des MAJ des traductions
            var retourSaveModele = await this.data.SaveAsync(modele);
            if (!retourSaveModele.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourSaveModele);
                return;
            }

            // Scans the bound model object, and only after the save above has succeeded.
            var retourScan = this.ScannerModele(modele.ObjetBinded);
            if (!retourScan.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourScan);
                return;
            }

            var retourExport = this.Exporter(chemin);
            if (!retourExport.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourExport);
            }
            else
            {
                Prompt.ShowInformation(Traduction.rs_ExportTermined);
            }
        }
    }

    /// <summary>
    /// Scanner le projet.
    /// </summary>
    /// <returns>Task&lt;RetourAvecErreur&gt;.</returns>
    private async Task<IRetourAvecErreur> ScannerProjetAsync()
    {
        // The scan runs on a thread-pool thread. After the await, every model's icon and every
        // connection's state are refreshed, even when the scan failed.
        var retour = await Task.Run(() => this.ScannerProjet());

        foreach (ItemModeleDataVM modele in ItemProjetHelper2.GetTousLesItems(this.data.Liste).OfType<ItemModeleDataVM>())
        {
            modele.MettreAJourIconeModele();
        }

        foreach (ConnexionItemVM connexion in ItemProjetHelper2.GetTousLesItems(this.data.Liste).OfType<ConnexionItemVM>())
        {
            connexion.RefreshState();
        }

        return retour;
    }

    /// <summary>
    /// Importer les traductions du projet.
    /// </summary>
    /// <param name="chemin">Le chemin du fichier.</param>
    /// <returns>Task&lt;RetourAvecErreur&gt;.</returns>
    private async Task<IRetourAvecErreur> ImporterAsync(string chemin)
    {
        // The file is read on a thread-pool thread. On failure the error is returned before any
        // view model is touched.
        var retour = await Task.Run(() => this.importer(chemin));
        if (!retour.IsOperationReussie)
        {
            return retour;
        }

        foreach (TraductionLangue traductionLangue in retour.Retour)
        {
            // Matches an imported language to an existing one by its name, or creates a new
            // language view model when none matches.
            var traductionLangueVm = this.TraductionLangues.GetByNomOrDefault(traductionLangue.Langue, t => t.NomLangue) ??
                                     this.CreerTraductionLangue(traductionLangue.Langue);

            foreach (var keyValuePair in traductionLangue.GetTraductions())
            {
                // Each imported key is set on the matching language. Keys absent from the file
                // keep their current values.
                traductionLangueVm.SetTranslation(keyValuePair.Key, keyValuePair.Value);
            }
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Replaces each language's rows with the keys currently found in the project. Keys no longer
    /// in the project are dropped, and new keys get whatever Translate returns for them.
    /// </summary>
    private async Task<IRetourAvecErreur> chargerTraductionLanguesAsync()
    {
        var retour = await Task.Run(() => this.GetTraductionsProjet());
        if (!retour.IsOperationReussie)
        {
            return retour;
        }

        foreach (var traductionLangueVm in this.TraductionLangues)
        {
            Dictionary<string, string> traductionsParCle = new();
            foreach (var cle in retour.Retour)
            {
                var traduction = traductionLangueVm.Translate(cle);
                // Dictionary.Add throws on a repeated key, so the project keys must be distinct.
                traductionsParCle.Add(cle, traduction);
            }

            // Clear followed by AddRange replaces the rows entirely. OrderBy on strings uses the
            // default culture-aware comparer, so a key list {b, A, a} comes out as a, A, b.
            traductionLangueVm.Traductions.Clear();
            traductionLangueVm.Traductions.AddRange(traductionsParCle
                                                    .OrderBy(t => t.Key)
                                                    .Select(keyValuePair => new TraductionItemVM(keyValuePair.Key, keyValuePair.Value)));
        }

        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Get by identifiant.
    /// </summary>
    /// <param name="identifiant">The identifiant.</param>
    /// <param name="modele">The modele.</param>
    /// <returns>Identifiable.</returns>
    public TraductionLangueVM? GetByIdentifiant(string identifiant, TraductionLangueVM modele)
    {
        // Searches only TraductionLangues by identifier; the modele argument is not used.
        return IdentifiableHelper.GetByIdentifiant(this.TraductionLangues, identifiant);
    }

    /// <summary>
    /// Get the prefixe de l'identifiant.
    /// </summary>
    /// <param name="identifiant">The identifiant.</param>
    /// <returns>Prefixe de l'identifiant.</returns>
    public string GetPrefixeIdentifiant(TraductionLangueVM identifiant)
    {
        // Returns the same prefix whatever language is passed.
        return InternationalisationProjet.PREFIXE_IDENTIFIANT;
    }
}
