using System;
using System.Linq;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyCore.FW.Helper;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW.MyEnum;

internal sealed partial class ChampMaskEditorVM
{
    private readonly ReportVM? m_reportVM;

    /// <summary>
    /// The wizard of a local source of the Builder: a file on this computer, so no server
    /// persistence, configuration or project; the report's worker runs its reads, and the
    /// source's name must stay unique among the other local sources.
    /// </summary>
    internal ChampMaskEditorVM(ReportVM? reportVM, ManagerProjetBuilder manager, SourceLocale source, EnumLangue langue, bool isCreation)
        : base(source.ModeleFichier, null!, langue, null!, null!, isCreation)
    {
        m_reportVM = reportVM;
        m_worker = reportVM?.BuilderDC.GetContexteExecution() ?? new WorkerManager();
        m_managerProjetBuilder = manager;
        m_sourceLocale = source;
        NomUnique = new NomUniqueDansListe(() => ConfigurationVM.Nom, manager.ServeurSourcesLocales.SourceLocales.Where(s => s != source).Select(s => s.Nom));
        Regles.Add(NomUnique);
        m_decimaleMasques = new();
        m_deviseMasques = new();
        UpdateMasqueListes();
        _SelecteurChampsDestination.SelectionChanged += (_, _) =>
        {
            UpdateMasqueListes();
            OnPropertyChanged(NomSelectedChamp);
            OnPropertyChanged(NomIsSelectionNeContientQueChamp);
            OnPropertyChanged(NomQualificationSelected);
            OnPropertyChanged(NomTypeChampSelected);
            OnPropertyChanged(NomCategorieMasque);
            OnPropertyChanged(NomDecimaleMasque);
            OnPropertyChanged(NomDeviseMasque);
            OnPropertyChanged(NomIsMasquePersonnalisedVisible);
            OnPropertyChanged(NomMasquePersonnalised);
        };
    }

    /// <summary>
    /// The decimals and currencies offered follow the category of the selected field's mask.
    /// </summary>
    private void UpdateMasqueListes()
    {
        m_decimaleMasques.Clear();
        m_decimaleMasques.AddRange(MasqueSelectionneCategorie.GetMasqueDecimales().Select(x => new NommableValeurVM<EnumMasqueDecimale>(x, d => d.GetStringValue(valeurParDefaut: d.ToString()))));
        m_deviseMasques.Clear();
        m_deviseMasques.AddRange(MasqueSelectionneCategorie.GetMasqueDevises().Select(x => new NommableValeurVM<EnumMasqueDevise>(x, d => d.GetStringValue(valeurParDefaut: d.ToString()))));
    }

    /// <summary>
    /// A new item goes into the selected group, or after the selected field in its group, or at
    /// the end of the destination fields.
    /// </summary>
    private (ChampGroupeLocalVM? groupe, int index) GetPositionInsertion()
    {
        if (SelectedChamp is ChampGroupeLocalVM groupe)
            return (groupe, groupe.Count);
        if (SelectedChamp is { } champ)
        {
            var liste = champ.Parent?.Liste ?? ConfigurationVM.ChampsDestinations;
            return (champ.Parent, liste.IndexOf(champ) + 1);
        }
        return (null, ConfigurationVM.ChampsDestinations.Count);
    }

    private void MontrerSelection() => ElementIntoView = SelectedChamp;

    private void CreerNouveauChampExecute()
    {
        var (groupe, index) = GetPositionInsertion();
        UndoRedoManager.Do(new ChampCreationUndoRedo(groupe, null, ConfigurationVM, index, null, _ModeleFichier, _SelecteurChampsDestination, null));
        MontrerSelection();
    }

    private void CreerNouveauGroupeExecute()
    {
        var (groupe, _) = GetPositionInsertion();
        UndoRedoManager.Do(new NewFolderUndoRedo(groupe, ConfigurationVM.ChampsDestinations, _ModeleFichier, ConfigurationVM, _ModeleFichier.GetProjet(), _SelecteurChampsDestination));
        MontrerSelection();
    }

    private void SupprimerChampSourceExecute(ChampBaseLocalBaseVM champ)
    {
        UndoRedoManager.Do(new DeleteLocalChampUndo(champ, champ.Parent?.Liste ?? ConfigurationVM.ChampsDestinations, _ModeleFichier, _ModeleFichier));
    }

    private bool SupprimerChampSourceCanExecute(ChampBaseLocalBaseVM champ) => champ != null && !ConfigurationVM.IsVerrouilled;

    /// <summary>
    /// A calculated field is written in the formula editor over the spreadsheet's zones; it joins
    /// the destination fields when the editor is confirmed.
    /// </summary>
    private void AjouterWhereExecute()
    {
        var (groupe, index) = GetPositionInsertion();
        var nom = ChampVMHelper.EnumererArbreChamp<ChampBaseLocalBaseVM>(ConfigurationVM.ChampsDestinations).OfType<ChampLocalVM>().NouveauNom(Champ.NomParDefaut, false);
        var champ = new Champ(null, null, nom, groupe?.ObjetBinded, _ModeleFichier);
        GenerateurIdentifiant.GenererEtModifierId((IGenerateurIdentifiant<IChampBase>)_ModeleFichier, champ, true, nom);
        var champVM = new ChampLocalVM(champ, _ModeleFichier.GetProjet(), ConfigurationVM, _SelecteurChampsDestination, EnumTypeExecution.AvecTableuir, groupe);
        var dataContext = new CalculatedFieldDC(VoirValeursChamp, champVM, _ModeleFichier, m_elementsTableur!, _SelecteurChampsDestination, groupe!, ConfigurationVM, index);
        if (WindowManager.ShowWindow(new FormChampCalculed(dataContext), dataContext))
            MontrerSelection();
    }

    private bool AjouterWhereCanExecute() => m_elementsTableur != null && !ConfigurationVM.IsVerrouilled;

    private void VoirValeursChampExecute() => VoirValeursChamp((Champ)SelectedChamp!.ObjetBinded);

    private bool VoirValeursChampCanExecute() => SelectedChamp is ChampLocalVM;

    /// <summary>
    /// The field's values as read from the source file.
    /// </summary>
    private void VoirValeursChamp(Champ champ)
    {
        var gestionnaire = (ConfigurationVM as ConfigurationFichierLocalBaseVM)?.Gestionnaire;
        var valeurChampVM = new VoirValeurChampVM(null!, _ModeleFichier, null!, champ, m_worker, m_reportVM?.GetPreferenceBuilder()!, gestionnaire!, EnumTypeExecution.Previsualisation);
        WindowManager.ShowWindow(new FormVoirValeurChamp(valeurChampVM), valeurChampVM, true, true);
    }
}
