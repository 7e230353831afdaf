/*
 * Backs the dialog for adding or editing a local server project. The user picks a system folder;
 * the view model then decides whether a migration copy is offered, proposes a destination path,
 * and derives the configuration name from that destination. Setting CheminMySystem sets off a
 * chain of setters: it resets IsMigrationDemanded, which rewrites CheminDestinationMigration,
 * which rewrites NomConfiguration, and the setters re-run the matching rules along the way. Three
 * rules are registered in Regles at construction. The OK and test commands check them through
 * IsValide before awaiting the project manager's async validation, and they close the window only
 * when that validation succeeds.
 */
using MyIdentity.Server;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyException.FW.Interface;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyException.FW.Classe;
using EditeurRUI = MyKernel.RUI.Commun.EditeurRUI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele;
using MyIdentity.BI.MyEditeur.MyEnum;
using GalroVik.RUI.Helper;
using MyServer.RUI.VueModele;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using MyTranslation.FW;
using MyKernel.BI.BI.Interface;
using MyFile.Data.Helper;
using System.Windows;
using MyCore.FW.Helper;
using MyException.FW.Interface.Erreur;

internal sealed partial class LocalProjectViewModel : ProprieteVueModeleDCBaseBase
{
    /// <summary>
    /// The rules are created and added before CheminMySystem is assigned because that assignment
    /// runs through setters that call Verifier on all three rules. When no source is passed, the
    /// field gets a fresh provider from ManagerProjetServerVM.CreateProvider. The null checks below
    /// read the parameter, not the field, so a new entry starts with an empty CheminMySystem and no
    /// recorded name.
    /// </summary>
    internal LocalProjectViewModel(ManagerProjetServerVM managerProjetServerVM, NommableValeurVM<SourceProjetServeur> sourceProjetServeurNommableVM, bool ajout, ServerVM serverVM)
    {
        this.managerProjetServerVM = managerProjetServerVM;
        this.sourceProjetServeurNommableVM = sourceProjetServeurNommableVM ?? ManagerProjetServerVM.CreateProvider(new SourceProjetServeur());
        this.serverVM = serverVM;
        // The uniqueness rule reads its inputs lazily through delegates: the current
        // NomConfiguration and the name of every provider held by the manager at check time.
        // Providers added or renamed later are therefore seen without rebuilding the rule.
        this.regleNomUnique = new NomUniqueDansListeVariable(() => this.NomConfiguration, () => this.managerProjetServerVM.Providers.Select(x => x.Valeur.Nom), () => MyTranslation.FW.Traduction.rs_NomMySystemUnique);
        this.Regles.Add(this.RegleNomUnique);
        this.regleMySystemExiste = new RegleLambda(() =>
        {
            return new RetourAvecErreur();
        });
        this.Regles.Add(this.RegleMySystemExiste);
        this.regleCheminDestinationValide = new RegleLambda(() =>
        {
            // Passes when no migration is requested, or when the destination is not blank. Only a
            // requested migration with an empty or whitespace destination fails, and it reports
            // the untranslated-path error built from CheminDestinationNonSpecifier.
            if (this.IsMigrationDemanded == false || string.IsNullOrWhiteSpace(this.CheminDestinationMigration) == false)
            {
                return new RetourAvecErreur();
            }
            else
            {
                return new RetourAvecErreur(new MyException.FW.Interface.Erreur.ErreurGenerique(UnionTraduction(MyEnumTraduction.CheminDestinationNonSpecifier)));
            }
        });
        this.Regles.Add(this.RegleCheminDestinationValide);
        this.ajout = ajout;
        // Only an edit (ajout false) of an existing source keeps the current name in
        // nomConfigUtilise; an added entry leaves it null.
        if (ajout == false && sourceProjetServeurNommableVM != null)
        {
            this.nomConfigUtilise = sourceProjetServeurNommableVM.Valeur.Nom;
        }
        if (sourceProjetServeurNommableVM != null)
        {
            // Copie pour ne pas avoir enregistrer avant valide.
            this.CheminMySystem = sourceProjetServeurNommableVM.Valeur.Configuration.CheminMySystem;
        }
        else
        {
            // An empty string rather than null lets the Trim calls in IsMigrationPossible and
            // IsMigrationDemanded run on the first assignment.
            this.CheminMySystem = string.Empty;
        }
    }
    private readonly MyServer.RUI.VueModele.ManagerProjetServerVM managerProjetServerVM;
    private readonly MyKernel.RUI.VueModele.NommableValeurVM<MyKernel.BI.BI.Classe.SourceProjetServeur> sourceProjetServeurNommableVM;
    private readonly MyServer.RUI.VueModele.ServerVM serverVM;
    private readonly string nomConfigUtilise;
    private readonly bool ajout;
    public MyKernel.RUI.Commun.Regle.NomUniqueDansListeVariable RegleNomUnique => this.regleNomUnique;
    private readonly MyKernel.RUI.Commun.Regle.NomUniqueDansListeVariable regleNomUnique;
    public MyKernel.RUI.VueModele.RegleBase RegleMySystemExiste => this.regleMySystemExiste;
    private readonly MyKernel.RUI.VueModele.RegleBase regleMySystemExiste;
    public MyKernel.RUI.VueModele.RegleBase RegleCheminDestinationValide => this.regleCheminDestinationValide;
    private readonly MyKernel.RUI.VueModele.RegleBase regleCheminDestinationValide;
    /// <summary>
    /// Each property name is resolved once per type from its lambda and then reused as the key
    /// passed to OnPropertyChanged.
    /// </summary>
    private static readonly string TitreFenetreNom = ReflexionHelper<LocalProjectViewModel>.GetNomMembreAvecAjout(x => x.TitreFenetre);
    public string TitreFenetre => MyTranslation.FW.Traduction.rs_ProjetLocal + " - " + this.NomConfiguration;
    private static readonly string NomConfigurationNom = ReflexionHelper<LocalProjectViewModel>.GetNomMembreAvecAjout(x => x.NomConfiguration);
    private string nomConfiguration;
    public string NomConfiguration
    {
        get => this.nomConfiguration;
        // The setter is private because the name is only derived from CheminDestinationMigration.
        // TitreFenetre is computed from this value, so its change is raised as well.
        private set
        {
            this.nomConfiguration = value;
            this.RegleNomUnique.Verifier();
            this.OnPropertyChanged(NomConfigurationNom);
            this.OnPropertyChanged(TitreFenetreNom);
        }
    }
    private static readonly string CheminMySystemNom = ReflexionHelper<LocalProjectViewModel>.GetNomMembreAvecAjout(x => x.CheminMySystem);
    private string cheminMySystem;
    public string CheminMySystem
    {
        get => this.cheminMySystem;
        // Order matters here. IsMigrationPossible is recomputed from the new path before
        // IsMigrationDemanded is reset to it. Choosing a folder therefore re-proposes migration
        // whenever it is possible and turns it off otherwise, discarding any earlier manual
        // choice. For example, a folder holding the essential ini file but neither project file
        // makes IsMigrationDemanded true.
        set
        {
            this.cheminMySystem = value;
            this.OnPropertyChanged(CheminMySystemNom);
            this.RegleMySystemExiste.Verifier();
            this.OnPropertyChanged(IsMigrationPossibleNom);
            this.IsMigrationDemanded = this.IsMigrationPossible;
        }
    }
    private static readonly string CheminDestinationMigrationNom = ReflexionHelper<LocalProjectViewModel>.GetNomMembreAvecAjout(x => x.CheminDestinationMigration);
    private string cheminDestinationMigration;
    public string CheminDestinationMigration
    {
        get => this.cheminDestinationMigration;
        set
        {
            this.cheminDestinationMigration = value;
            this.OnPropertyChanged(CheminDestinationMigrationNom);
            this.RegleCheminDestinationValide.Verifier();
            // The name is derived only when the system-folder rule and the destination rule both
            // hold and the destination is not blank. Otherwise the name is cleared, and the
            // NomConfiguration setter re-checks uniqueness on the empty value. The trimmed path
            // gets a final separator before DirectoryHelper.GetNomDossier takes the name from it.
            if (this.RegleMySystemExiste.IsRespected && this.RegleCheminDestinationValide.IsRespected && string.IsNullOrWhiteSpace(this.cheminDestinationMigration) == false)
            {
                this.NomConfiguration = MyFile.Data.Helper.DirectoryHelper.GetNomDossier(GalroVik.FW.Helper.InsureSeparatorFinalHelper.InsureSeparatorFinal(this.cheminDestinationMigration.Trim()));
            }
            else
            {
                this.NomConfiguration = string.Empty;
            }
        }
    }
    private static readonly string IsMigrationDemandedNom = ReflexionHelper<LocalProjectViewModel>.GetNomMembreAvecAjout(x => x.IsMigrationDemanded);
    private bool isMigrationDemanded;
    public bool IsMigrationDemanded
    {
        get => this.isMigrationDemanded;
        set
        {
            // The field is stored before CheminDestinationMigration is assigned because that
            // setter re-checks the destination rule, which reads IsMigrationDemanded.
            this.isMigrationDemanded = value;
            if (this.IsMigrationDemanded == true)
            {
                // Trailing backslashes and slashes are stripped before the rs_TiretCopie suffix is
                // appended, so "C:\Proj\" and "C:\Proj" yield the same proposed destination. With
                // migration off, the destination is the source path unchanged.
                string pathConfiguration = this.cheminMySystem.Trim().TrimEnd('\\', '/').Trim();
                this.CheminDestinationMigration = pathConfiguration + MyTranslation.FW.Traduction.rs_TiretCopie;
            }
            else
            {
                this.CheminDestinationMigration = this.cheminMySystem;
            }
            // Raised last, after the destination and the name have already been updated.
            this.OnPropertyChanged(IsMigrationDemandedNom);
        }
    }
    private static readonly string IsMigrationPossibleNom = ReflexionHelper<LocalProjectViewModel>.GetNomMembreAvecAjout(x => x.IsMigrationPossible);
    /// <summary>
    /// Migration is offered only when the product is not a Builder-type product, the essential
    /// cyritia ini file exists in the folder, and neither the XML nor the JSON project file exists
    /// there yet.
    /// </summary>
    public bool IsMigrationPossible
    {
        get
        {
            if (MyIdentity.BI.MyEditeur.MyEnum.EnumProduitHelper.GetIsBuilderAndCo(EditeurRUI.Produit))
            {
                // N'accepte pas la migration
                return false;
            }
            string pathConfiguration = this.cheminMySystem.Trim();
            string nomFichierCyritiaIniEssential = MyKernel.BI.BI.Classe.ConfigurationMySystemLocal.NomFichierCyritiaIniEssential();
            if (MyFile.Data.Helper.FileHelper.IsFichierExiste(PathHelper.Combiner(pathConfiguration, nomFichierCyritiaIniEssential)) == false)
            {
                return false;
            }
            // The second check uses the file name NomFichierProject returns for
            // EnumTypeStockageFichier.Binaire. The result is true only when neither that file nor
            // the XML one exists in the trimmed folder.
            return (MyFile.Data.Helper.FileHelper.IsFichierExiste(PathHelper.Combiner(pathConfiguration, ConfigurationMySystemLocal.NomFichierProject(EnumTypeStockageFichier.XML))) == false && MyFile.Data.Helper.FileHelper.IsFichierExiste(PathHelper.Combiner(pathConfiguration, ConfigurationMySystemLocal.NomFichierProject(EnumTypeStockageFichier.Binaire))) == false);
        }
    }
    private ICommand parcourirCommand;
    /// <summary>
    /// Created on first access and cached. The folder dialog starts at the current path, and its
    /// result goes through the CheminMySystem setter, so one pick recomputes migration, destination
    /// and name. The wait cursor is cleared after the dialog returns.
    /// </summary>
    public ICommand ParcourirCommand => this.parcourirCommand ?? (this.parcourirCommand = new DelegateCommand(() =>
    {
        GalroVik.RUI.Helper.WindowHelper.SetCursorWait();
        this.CheminMySystem = ProprieteHelperRUI.Browse(MyTranslation.FW.Traduction.rs_PathMySystem, ProprieteHelperRUI.EnumTypeBrowse.Folder, this.CheminMySystem);
        GalroVik.RUI.Helper.WindowHelper.SetCursorNull();
    }));
    private ICommand parcourirDestinationMigrationCommand;
    /// <summary>
    /// Same pattern for the destination. Assigning it re-checks the destination rule and re-derives
    /// NomConfiguration, but leaves IsMigrationDemanded as it was.
    /// </summary>
    public ICommand ParcourirDestinationMigrationCommand => this.parcourirDestinationMigrationCommand ?? (this.parcourirDestinationMigrationCommand = new GalroVik.RUI.VueModele.DelegateCommand(() =>
    {
        GalroVik.RUI.Helper.WindowHelper.SetCursorWait();
        this.CheminDestinationMigration = ProprieteHelperRUI.Browse(MyTranslation.FW.Traduction.rs_PathMySystem, ProprieteHelperRUI.EnumTypeBrowse.Folder, this.CheminDestinationMigration);
        GalroVik.RUI.Helper.WindowHelper.SetCursorNull();
    }));
    private ICommand testerConnexionCommand;
    public ICommand TesterConnexionCommand => this.testerConnexionCommand ?? (this.testerConnexionCommand = new GalroVik.RUI.VueModele.DelegateCommand(async () =>
    {
        // Validation is done in two stages. The local rules come first, and the manager's
        // local-configuration check is awaited only if every rule passes. A failure at either
        // stage is shown to the user and the window stays open. On success, OnFermer runs before
        // the window closes with a true result.
        RetourAvecErreur infos = this.IsValide();
        if (infos.IsOperationReussie == false)
        {
            GalroVik.FW.Classe.Prompt.ShowInformation(infos.MessageErreur);
            return;
        }
        else
        {
            RetourAvecListErreur retour = await this.ManagerProjetServeurVM_ProjetLocalValiderConfigurationExecuteAsync();
            if (retour.IsOperationReussie == false)
            {
                GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour, string.Empty);
                return;
            }
            else
            {
                // OK
                this.OnFermer();
                GalroVik.RUI.Vue.WindowManager.CloseWindow(this, true);
            }
        }
    }));
    private static readonly string IsValidatingNom = ReflexionHelper<LocalProjectViewModel>.GetNomMembreAvecAjout(x => x.IsValidating);
    private bool isValidating;
    public bool IsValidating
    {
        get => this.isValidating;
        private set
        {
            this.isValidating = value;
            this.OnPropertyChanged(IsValidatingNom);
        }
    }
    private static readonly string LibelleChargementEnCoursNom = ReflexionHelper<LocalProjectViewModel>.GetNomMembreAvecAjout(x => x.LibelleChargementEnCours);
    private string libelleChargementEnCours;
    public string LibelleChargementEnCours
    {
        get => this.libelleChargementEnCours;
        private set
        {
            this.libelleChargementEnCours = value;
            this.OnPropertyChanged(LibelleChargementEnCoursNom);
        }
    }
    /// <summary>
    /// Uses the same two-stage flow as TesterConnexionCommand, but calls the manager's general
    /// validation and passes an extra third true argument to CloseWindow. As an async void
    /// override, it returns to its caller at the first await.
    /// </summary>
    protected override async void OkExecute()
    {
        RetourAvecErreur valide = this.IsValide();
        if (valide.IsOperationReussie == false)
        {
            GalroVik.FW.Classe.Prompt.ShowInformation(valide.MessageErreur);
            return;
        }

        RetourAvecListErreur retour = await this.ManagerProjetServeurVM_ValiderExecuteAsync();
        if (retour.IsOperationReussie == false)
        {
            GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour, string.Empty);
            return;
        }
        this.OnFermer();
        GalroVik.RUI.Vue.WindowManager.CloseWindow(this, true, true);
    }
    protected override void Appliquer()
    {
        return;
    }
}
