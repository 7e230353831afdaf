/*
 * Backs the properties dialog for one or more ETL models selected in a project. The first selected
 * model serves as the reference, and every other model is compared with it. A setting on which the
 * models disagree becomes null, with a three-state flag for checkboxes, or falls back to a
 * default. Setters raise change notifications and re-run the validation rules that depend on them,
 * and several cascade, so picking a destination, loading mode or insertion mode resets related
 * fields. The constructor has to create each rule before any setter that verifies it runs, which
 * is why some fields are written directly. For REST models it also exposes connection parameters
 * and pagination rules, and can fetch RSD definitions in the background.
 */
using MyCData.Data;
using MyCData.Data.Base;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyData.RUI;
using MyData.RUI.VueModele;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

internal sealed partial class ModeleEtlEditVM : ProprieteVueModeleDCBase, ISelectionAnnulable
{
    /// <summary>
    /// Built once by joining the CSV-file label with the separator character that ChaineVBCR maps
    /// to through GetCaractereSeparateur.
    /// </summary>
    private static readonly string ProprieteBiseautageOptions = MyTranslation.FW.Traduction.rs_FichierCSV + FichierCSVHelper.SeparateurFormatCsv.ChaineVBCR.GetCaractereSeparateur();
    /// <summary>
    /// Project-level data context: it supplies the selection, the persistence, the datawarehouse,
    /// the connection and the admin flag used by IsCanPartage.
    /// </summary>
    private readonly ProjetDataDC m_ObjetBinded;
    /// <summary>
    /// The selected models, taken from the project selection in the constructor and never replaced.
    /// Their count decides between single-model and multi-model behaviour, and element zero is the
    /// reference model throughout.
    /// </summary>
    private readonly List<ItemModeleDataVM> m_ListModele;
    private readonly bool m_IsProjetModele;
    private readonly NomInterdit m_RegleNomNonValide;
    private readonly NomFichierValide m_RegleNomFichierValide;
    /// <summary>
    /// Set only when the reference model is a ModeleRest; VoirRsd calls ExtraireRSD on it.
    /// </summary>
    private readonly Modele m_ModeleBinded;
    private readonly ConfigurationServeur m_ConfigServeur;
    private readonly TimeoutVM m_TimeoutVM;
    /// <summary>
    /// Snapshot of IsRsdModeAuto taken when the dialog opens, so VoirRsd can restore it when the
    /// RSD window is cancelled.
    /// </summary>
    private bool m_IsRsdModeAutoInit;

    /// <summary>
    /// The four pagination rules are created only for REST models, so they stay null for any other
    /// model type.
    /// </summary>
    private readonly RegleBase m_ReglePageoffsetparam;
    private readonly RegleBase m_ReglePagenumberparam;
    private readonly RegleBase m_ReglePagesize;
    private readonly RegleBase m_ReglePageurlpath;

    public RegleBase ReglePageoffsetparam => m_ReglePageoffsetparam;
    public RegleBase ReglePagenumberparam => m_ReglePagenumberparam;
    public RegleBase ReglePagesize => m_ReglePagesize;
    public RegleBase ReglePageurlpath => m_ReglePageurlpath;

    private readonly PartageItemDC m_PartageItemDC;
    private bool m_IsPartageItemSelected;
    /// <summary>
    /// The property name passed to OnPropertyChanged is resolved once from the lambda by
    /// ReflexionHelper and cached in a static field. The other ...Property fields below follow the
    /// same pattern.
    /// </summary>
    private static readonly string IsPartageItemSelectedProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsPartageItemSelected);
    private bool m_IsPartageGestionInit;
    public PartageItemDC PartageItemDC => m_PartageItemDC;
    /// <summary>
    /// The first time this becomes true, the user management data of the sharing context is loaded,
    /// and m_IsPartageGestionInit prevents a second load. This property dereferences PartageItemDC,
    /// which the constructor creates only when IsCanPartage holds.
    /// </summary>
    public bool IsPartageItemSelected
    {
        get { return m_IsPartageItemSelected; }
        set
        {
            m_IsPartageItemSelected = value;
            OnPropertyChanged(IsPartageItemSelectedProperty);
            if (m_IsPartageItemSelected && !m_IsPartageGestionInit)
            {
                PartageItemDC.ChargerGestionUtilisateurs();
                m_IsPartageGestionInit = true;
            }
        }
    }
    private bool m_IsModeleRest;


    private static readonly string IsModeleRestProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsModeleRest);


    /// <summary>
    /// Set to true by the constructor when the reference model is a ModeleRest.
    /// </summary>
    public bool IsModeleRest
    {
        get { return m_IsModeleRest; }
        set
        {
            m_IsModeleRest = value;
            OnPropertyChanged(IsModeleRestProperty);
        }
    }

    /// <summary>
    /// La seule classe d'authentification qui ne gère pas les URL
    /// </summary>
    private bool m_IsNotOAuth2;
    private static readonly string IsNotOAuth2Property = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsNotOAuth2);


    /// <summary>
    /// Unlike most setters in this class, this one raises a notification only when the value
    /// actually changes. The constructor sets it from the REST model's parent connection.
    /// </summary>
    public bool IsNotOAuth2
    {
        get { return m_IsNotOAuth2; }
        set
        {
            if (m_IsNotOAuth2 != value)
            {
                m_IsNotOAuth2 = value;
                OnPropertyChanged(IsNotOAuth2Property);
            }
        }
    }


    private string m_ComplementURL = string.Empty;
    private static readonly string ComplementURLProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.ComplementURL);


    /// <summary>
    /// Seeded from the REST model's ComplementURL. The constructor writes the field directly, so no
    /// notification is raised at load.
    /// </summary>
    public string ComplementURL
    {
        get { return m_ComplementURL; }
        set
        {
            m_ComplementURL = value;
            OnPropertyChanged(ComplementURLProperty);
        }
    }

    /// <summary>
    /// Paramètre supplémentaires
    /// </summary>
    private readonly ObservableCollection<ParametreSupplementaireCDataVM> m_ParametreSupplementaire;
    /// <summary>
    /// Paramètre supplémentaires
    /// </summary>
    public ObservableCollection<ParametreSupplementaireCDataVM> ParametreSupplementaire => m_ParametreSupplementaire;

    /// <summary>
    /// Ajouter un paramètre supplémentaire
    /// </summary>
    private ICommand? m_AjouterParametreCommand;
    /// <summary>
    /// Supprimer un paramètre supplémentaire
    /// </summary>
    private ICommand? m_SupprimerParametreCommand;

    /// <summary>
    /// Ajouter un paramètre supplémentaire
    /// </summary>
    public ICommand AjouterParametreCommand => m_AjouterParametreCommand ?? (m_AjouterParametreCommand = new DelegateCommand(AjouterParametreCommandExecute));
    /// <summary>
    /// Supprimer un paramètre supplémentaire
    /// </summary>
    public ICommand SupprimerParametreCommand => m_SupprimerParametreCommand ?? (m_SupprimerParametreCommand = new DelegateCommand<ParametreSupplementaireCDataVM>(SupprimerParametreCommandExecute));


    private bool m_IsRsdModeAuto;
    private static readonly string IsRsdModeAutoProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsRsdModeAuto);

    /// <summary>
    /// The REST model's RSD list, assigned in the constructor and merged with the user's edits by
    /// VoirRsd. It is null for non-REST models.
    /// </summary>
    public readonly List<RsdCDataRest> RsdList;

    /// <summary>
    /// Each assignment re-verifies all four pagination rules before notifying, because their state
    /// can depend on the automatic RSD mode.
    /// </summary>
    public bool IsRsdModeAuto
    {
        get { return m_IsRsdModeAuto; }
        set
        {
            m_IsRsdModeAuto = value;
            ReglePageoffsetparam.Verifier();
            ReglePagenumberparam.Verifier();
            ReglePagesize.Verifier();
            ReglePageurlpath.Verifier();
            OnPropertyChanged(IsRsdModeAutoProperty);
        }
    }

    private ICommand? m_VoirSchemaRsdCommand;
    private ICommand? m_VoirDonneesBrutesCommand;

    /// <summary>
    /// Always true, whatever the model or state.
    /// </summary>
    public bool CanVoirSchemaRsd => true;
    /// <summary>
    /// Commande VoirSchemaRsdCommand
    /// </summary>
    public ICommand VoirSchemaRsdCommand => m_VoirSchemaRsdCommand ?? (m_VoirSchemaRsdCommand = new DelegateCommand(VoirSchemaRsdCommandExecute, VoirSchemaRsdCommandCanExecute));
    /// <summary>
    /// Commande VoirDonneesBrutesCommand
    /// </summary>
    public ICommand VoirDonneesBrutesCommand => m_VoirDonneesBrutesCommand ?? (m_VoirDonneesBrutesCommand = new DelegateCommand(VoirDonneesBrutesCommandExecute, VoirDonneesBrutesCommandCanExecute));

    private EnumFormatDonneeREST m_TypeDonneeREST;
    public ObservableCollection<ItemListeVM<EnumFormatDonneeREST>> TypeDonneeRest { get; }

    private static readonly string SelectedTypeDonneeRestProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.SelectedTypeDonneeRest);
    /// <summary>
    /// Returns the first list entry accepted by IsTypeDonneeRestSelectionne. For a non-REST model
    /// TypeDonneeRest was never created, so the null-conditional returns null. The setter stores
    /// only the enum inside the item.
    /// </summary>
    public ItemListeVM<EnumFormatDonneeREST>? SelectedTypeDonneeRest
    {
        get => TypeDonneeRest?.First(IsTypeDonneeRestSelectionne);
        set
        {
            m_TypeDonneeREST = value.Item;
            OnPropertyChanged(SelectedTypeDonneeRestProperty);
        }
    }

    private static readonly string IsOffsetProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsOffset);
    private static readonly string IsPageProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsPage);
    private static readonly string IsPageOrOffsetProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsPageOrOffset);
    private static readonly string IsURLProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsURL);

    /// <summary>
    /// The four pagination flags below are all false when no pagination item is selected, which
    /// includes non-REST models, whose pagination list is null. IsPageOrOffset is true for either
    /// Offset or Page, and IsURL only for URL.
    /// </summary>
    public bool IsOffset => SelectedTypePaginationCData is not null && SelectedTypePaginationCData.Item.IsIn(EnumPaginationCData.Offset);

    public bool IsPage => SelectedTypePaginationCData is not null && SelectedTypePaginationCData.Item.IsIn(EnumPaginationCData.Page);

    public bool IsPageOrOffset => SelectedTypePaginationCData is not null && SelectedTypePaginationCData.Item.IsIn(EnumPaginationCData.Offset, EnumPaginationCData.Page);

    public bool IsURL => SelectedTypePaginationCData is not null && SelectedTypePaginationCData.Item == EnumPaginationCData.URL;


    private EnumPaginationCData m_TypePaginationCData;
    public ObservableCollection<ItemListeVM<EnumPaginationCData>> TypePaginationsCData { get; }

    private static readonly string SelectedTypePaginationCDataProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.SelectedTypePaginationCData);
    /// <summary>
    /// Stores only the enum, then notifies the selection and the four flags derived from it. It
    /// re-verifies all four pagination rules so their messages follow the new pagination type.
    /// </summary>
    public ItemListeVM<EnumPaginationCData>? SelectedTypePaginationCData
    {
        get => TypePaginationsCData?.First(IsTypePaginationSelectionne);
        set
        {
            m_TypePaginationCData = value.Item;
            OnPropertyChanged(SelectedTypePaginationCDataProperty);
            OnPropertyChanged(IsOffsetProperty);
            OnPropertyChanged(IsPageProperty);
            OnPropertyChanged(IsPageOrOffsetProperty);
            OnPropertyChanged(IsURLProperty);
            ReglePageoffsetparam.Verifier();
            ReglePagenumberparam.Verifier();
            ReglePagesize.Verifier();
            ReglePageurlpath.Verifier();
        }
    }


    private string m_Pageoffsetparam = string.Empty;
    private static readonly string PageoffsetparamProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.Pageoffsetparam);


    /// <summary>
    /// Each change re-verifies the offset-parameter rule before notifying.
    /// </summary>
    public string Pageoffsetparam
    {
        get { return m_Pageoffsetparam; }
        set
        {
            m_Pageoffsetparam = value;
            ReglePageoffsetparam.Verifier();
            OnPropertyChanged(PageoffsetparamProperty);
        }
    }


    private string m_Pagenumberparam = string.Empty;
    private static readonly string PagenumberparamProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.Pagenumberparam);


    /// <summary>
    /// Each change re-verifies the page-number rule.
    /// </summary>
    public string Pagenumberparam
    {
        get { return m_Pagenumberparam; }
        set
        {
            m_Pagenumberparam = value;
            ReglePagenumberparam.Verifier();
            OnPropertyChanged(PagenumberparamProperty);
        }
    }


    private string m_Pagesizeparam = string.Empty;
    private static readonly string PagesizeparamProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.Pagesizeparam);


    /// <summary>
    /// Unlike its neighbours, this setter verifies no rule.
    /// </summary>
    public string Pagesizeparam
    {
        get { return m_Pagesizeparam; }
        set
        {
            m_Pagesizeparam = value;
            OnPropertyChanged(PagesizeparamProperty);
        }
    }


    /// <summary>
    /// Starts at 1 and is replaced by the REST model's Pagesize in the constructor.
    /// </summary>
    private int m_Pagesize = 1;
    private static readonly string PagesizeProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.Pagesize);


    /// <summary>
    /// Each change re-verifies the page-size rule.
    /// </summary>
    public int Pagesize
    {
        get { return m_Pagesize; }
        set
        {
            m_Pagesize = value;
            ReglePagesize.Verifier();
            OnPropertyChanged(PagesizeProperty);
        }
    }

   
    private string m_PageUrlPath = string.Empty;
    private static readonly string PageUrlPathProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.PageUrlPath);


    /// <summary>
    /// Each change re-verifies the URL-path rule.
    /// </summary>
    public string PageUrlPath
    {
        get { return m_PageUrlPath; }
        set
        {
            m_PageUrlPath = value;
            ReglePageurlpath.Verifier();
            OnPropertyChanged(PageUrlPathProperty);
        }
    }



    /// <summary>
    /// Paramètre supplémentaires pour la pagination
    /// </summary>
    private readonly ObservableCollection<ParametreSupplementaireCDataVM> m_ParametrePaginationPersonnalise;
    /// <summary>
    /// Paramètre supplémentaires pour la pagination
    /// </summary>
    public ObservableCollection<ParametreSupplementaireCDataVM> ParametrePaginationPersonnalise => m_ParametrePaginationPersonnalise;


    /// <summary>
    /// Ajouter un paramètre supplémentaire
    /// </summary>
    private ICommand? m_AjouterParametrePaginationCommand;
    /// <summary>
    /// Supprimer un paramètre supplémentaire
    /// </summary>
    private ICommand? m_SupprimerParametrePaginationCommand;

    /// <summary>
    /// Ajouter un paramètre supplémentaire
    /// </summary>
    public ICommand AjouterParametrePaginationCommand => m_AjouterParametrePaginationCommand ?? (m_AjouterParametrePaginationCommand = new DelegateCommand(AjouterParametrePaginationCommandExecute));
    /// <summary>
    /// Supprimer un paramètre supplémentaire
    /// </summary>
    public ICommand SupprimerParametrePaginationCommand => m_SupprimerParametrePaginationCommand ?? (m_SupprimerParametrePaginationCommand = new DelegateCommand<ParametreSupplementaireCDataVM>(SupprimerParametrePaginationCommandExecute));


    /// <summary>
    /// ConnectionString
    /// </summary>
    private string m_ConnectionString = string.Empty;
    /// <summary>
    /// Filled in the constructor from the REST model's ParametresConnexionsString through
    /// ConnectionStringHelper.ToConnexionString.
    /// </summary>
    private static readonly string ConnectionStringProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.ConnectionString);
    /// <summary>
    /// ConnectionString
    /// </summary>
    public string ConnectionString
    {
        get { return m_ConnectionString; }
        set
        {
            m_ConnectionString = value;
            OnPropertyChanged(ConnectionStringProperty);
        }
    }
    /// <summary>
    /// Sharing can be edited only by an administrator and only when exactly one model is selected.
    /// </summary>
    public bool IsCanPartage => m_ObjetBinded.IsAdmin && (!IsPlusieursModelesSelected);

    /// <summary>
    /// True for two or more selected models. Many setters below then skip rule checks or per-model
    /// values.
    /// </summary>
    public bool IsPlusieursModelesSelected => m_ListModele.Count > 1;

    private string? m_Nom;
    private static readonly string NomProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.Nom);
    /// <summary>
    /// Re-verifies both name rules after notifying. The null-conditional calls let this run when
    /// several models are selected, in which case those rules are never created.
    /// </summary>
    public string? Nom
    {
        get => m_Nom;
        set
        {
            m_Nom = value;
            OnPropertyChanged(NomProperty);
            m_RegleNomNonValide?.Verifier();
            m_RegleNomFichierValide?.Verifier();
        }
    }

    private string? m_Description;
    private static readonly string DescriptionProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.Description);
    public string? Description
    {
        get => m_Description;
        set
        {
            m_Description = value;
            OnPropertyChanged(DescriptionProperty);
        }
    }

    private bool? m_IsInclureSourceETL;
    private static readonly string IsInclureSourceETLProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsInclureSourceETL);
    public bool? IsInclureSourceETL
    {
        get => m_IsInclureSourceETL;
        set
        {
            m_IsInclureSourceETL = value;
            OnPropertyChanged(IsInclureSourceETLProperty);
        }
    }

    private NommableValeurTraduisibleVM<EnumChargementETL>? m_NommableChargementETL;
    private static readonly string NommableChargementETLProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.NommableChargementETL);
    /// <summary>
    /// Notifies IsAvecChargement as well, since that property is derived from this one. For a
    /// single model whose destination is the datawarehouse, choosing Complet or Calcul fills
    /// NomTableSQL from GetNomTableSQLPAtern when the stored DW table name is empty. If the
    /// destination cannot be cast to DestinationETLDW, the `as` yields null and the name counts as
    /// empty.
    /// </summary>
    public NommableValeurTraduisibleVM<EnumChargementETL>? NommableChargementETL
    {
        get => m_NommableChargementETL;
        set
        {
            m_NommableChargementETL = value;
            OnPropertyChanged(IsAvecChargementProperty);
            OnPropertyChanged(NommableChargementETLProperty);
            var modele = m_ListModele.First();
            if (IsAvecChargement && !IsPlusieursModelesSelected && modele.ObjetBinded.ConfigurationETL.DestinationETL.DestinationType == EnumDestinationType.DW)
            {
                if (string.IsNullOrEmpty((modele.ObjetBinded.ConfigurationETL.DestinationETL as DestinationETLDW)?.NomTableSQL?.Valeur))
                {
                    NomTableSQL = GetNomTableSQLPAtern(modele.Nom);
                }
            }
        }
    }

    private bool m_IsChargementModifiable;
    private static readonly string IsChargementModifiableProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsChargementModifiable);
    public bool IsChargementModifiable
    {
        get => m_IsChargementModifiable;
        private set
        {
            m_IsChargementModifiable = value;
            OnPropertyChanged(IsChargementModifiableProperty);
        }
    }

    public TimeoutVM TimeoutVM => m_TimeoutVM;

    private string? m_NomTableSQL;
    private static readonly string NomTableSQLProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.NomTableSQL);
    /// <summary>
    /// Passes the new name to NomSQLValide and re-verifies it before notifying. NomSQLValide is
    /// null during most of the constructor and for multi-model selections, so those calls are
    /// skipped there.
    /// </summary>
    public string? NomTableSQL
    {
        get => m_NomTableSQL;
        set
        {
            m_NomTableSQL = value;
            NomSQLValide?.SetNomTableSQL(NomTableSQL);
            NomSQLValide?.Verifier();
            OnPropertyChanged(NomTableSQLProperty);
        }
    }

    private bool m_IsNomTableSQLDynamique;
    private static readonly string IsNomTableSQLDynamiqueProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsNomTableSQLDynamique);
    /// <summary>
    /// Setting true on a single model always regenerates NomTableSQL from GetNomTableSQLPAtern and
    /// the model's name, replacing whatever name was there. Setting false leaves the name
    /// unchanged.
    /// </summary>
    public bool IsNomTableSQLDynamique
    {
        get => m_IsNomTableSQLDynamique;
        set
        {
            m_IsNomTableSQLDynamique = value;
            if (!IsPlusieursModelesSelected && value)
            {
                NomTableSQL = GetNomTableSQLPAtern(m_ListModele.First().Nom);
            }
            OnPropertyChanged(IsNomTableSQLDynamiqueProperty);
        }
    }

    private bool? m_IsFermerConnexion;
    private static readonly string IsFermerConnexionProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsFermerConnexion);
    public bool? IsFermerConnexion
    {
        get => m_IsFermerConnexion;
        set
        {
            m_IsFermerConnexion = value;
            OnPropertyChanged(IsFermerConnexionProperty);
        }
    }

    private bool? m_IsTolererdErreurETL;
    private static readonly string IsTolererdErreurETLProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsTolererdErreurETL);
    public bool? IsTolererdErreurETL
    {
        get => m_IsTolererdErreurETL;
        set
        {
            m_IsTolererdErreurETL = value;
            OnPropertyChanged(IsTolererdErreurETLProperty);
        }
    }

    private NommableValeurTraduisibleVM<EnumDestinationType>? m_NommableDestination;
    private static readonly string NommableDestinationProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.NommableDestination);
    /// <summary>
    /// Picking DW resets the index, the batch size (10000) and the table name. The final true on
    /// IsNomTableSQLDynamique makes NomTableSQL regenerate from the pattern on a single model. Any
    /// other non-null destination resets every CSV field to the defaults and the system regional
    /// options. A null value skips both branches but still re-verifies the path rules, re-applies
    /// the insertion and loading modes, and notifies the derived flags.
    /// </summary>
    public NommableValeurTraduisibleVM<EnumDestinationType>? NommableDestination
    {
        get => m_NommableDestination;
        set
        {
            m_NommableDestination = value;
            if(value is not null)
            {
                //Destination     => DataWarehouse
                if (NommableDestination.Valeur == EnumDestinationType.DW)
                {
                    IsConserverIndex = false;
                    IsNomTableSQLDynamique = false;
                    NombreMultiLigne = 10000;
                    IsNomTableSQLDynamique = true;
                }
                //Destination     => Exporter un fichier CSV 
                else
                {
                    IsOptionSystem = true;
                    DelimiteurTexte = GalroVik.FW.Helper.FichierCSVHelper.SeparateurFormatCsv.Guillemet.GetCaractereSeparateur();
                    DelimiteurCSV = GalroVik.FW.Helper.FichierCSVHelper.SeparateurFormatCsv.PointVirgule.GetCaractereSeparateur();
                    IsInclureLibelleCSV = false;
                    CheminDestinationCSV = string.Empty;
                    SeparateurDecimale = MyTranslation.FW.Traduction.rs_SeparateurDecimal;
                    SeparateurMillier = MyTranslation.FW.Traduction.rs_SeparateurMillier;
                    SeparateurDate = MyTranslation.FW.Traduction.rs_SeparateurDate;
                    FormatDate = MyTranslation.FW.Traduction.rs_FormatDate;
                }
            }

            m_RegleDestinationCSV_ModeleDW.Verifier();
            m_RegleAncienFichier.Verifier();

            //Modifie le filtre vide 
            ModeInsertionChanged(NommableModeInsertion?.Valeur);
            ChargementETLChanged(NommableChargementETL?.Valeur);

            OnPropertyChanged(IsExportCSVProperty);
            OnPropertyChanged(IsExportDWProperty);
            OnPropertyChanged(NommableDestinationProperty);
            OnPropertyChanged(IsAfficherFiltreProperty);
            OnPropertyChanged(LibelleFiltreProperty);
        }
    }


    private string m_CheminDestinationCSV = string.Empty;
    private static readonly string CheminDestinationCSVProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.CheminDestinationCSV);
    /// <summary>
    /// With several models the value is stored, but neither verified nor notified.
    /// </summary>
    public string CheminDestinationCSV
    {
        get => m_CheminDestinationCSV;
        set
        {
            m_CheminDestinationCSV = value;
            if (!IsPlusieursModelesSelected)
            {
                m_RegleDestinationCSV_ModeleDW.Verifier();
                OnPropertyChanged(CheminDestinationCSVProperty);
            }
        }
    }

    private bool? m_IsInclureLibelleCSV;
    private static readonly string IsInclureLibelleCSVProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsInclureLibelleCSV);
    public bool? IsInclureLibelleCSV
    {
        get => m_IsInclureLibelleCSV;
        set
        {
            m_IsInclureLibelleCSV = value;
            OnPropertyChanged(IsInclureLibelleCSVProperty);
        }
    }

    private NommableValeurTraduisibleVM<EnumFichierExistant>? m_NommableGestionFichierExistant;
    private static readonly string NommableGestionFichierExistantProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.NommableGestionFichierExistant);
    /// <summary>
    /// Re-verifies the old-file rule and notifies, including IsDeplacerFichierExistant, only for a
    /// single model.
    /// </summary>
    public NommableValeurTraduisibleVM<EnumFichierExistant>? NommableGestionFichierExistant
    {
        get => m_NommableGestionFichierExistant;
        set
        {
            m_NommableGestionFichierExistant = value;
            if (!IsPlusieursModelesSelected)
            {
                RegleAncienFichier.Verifier();
                OnPropertyChanged(NommableGestionFichierExistantProperty);
                OnPropertyChanged(IsDeplacerFichierExistantProperty);
            }
        }
    }

    private string m_AncienFichier = string.Empty;
    private static readonly string AncienFichierProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.AncienFichier);
    /// <summary>
    /// Same single-model restriction as CheminDestinationCSV.
    /// </summary>
    public string AncienFichier
    {
        get => m_AncienFichier;
        set
        {
            m_AncienFichier = value;
            if (!IsPlusieursModelesSelected)
            {
                RegleAncienFichier.Verifier();
                OnPropertyChanged(AncienFichierProperty);
            }
        }
    }

    private bool? m_IsConserverIndex;
    private static readonly string IsConserverIndexProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsConserverIndex);
    public bool? IsConserverIndex
    {
        get => m_IsConserverIndex;
        set
        {
            m_IsConserverIndex = value;
            OnPropertyChanged(IsConserverIndexProperty);
        }
    }
    private NommableValeurTraduisibleVM<EnumModeInsertion>? m_NommableModeInsertion;
    private static readonly string NommableModeInsertionProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.NommableModeInsertion);
    /// <summary>
    /// Clearing FiltreModeInsertion first means the filter setter re-verifies RegleFiltreNull
    /// against the new mode. For a non-null mode, ReinitialiserETLChanged receives the first
    /// model's IsReinitialiserETL together with the new mode. Every flag that is derived from the
    /// mode is then notified.
    /// </summary>
    public NommableValeurTraduisibleVM<EnumModeInsertion>? NommableModeInsertion
    {
        get => m_NommableModeInsertion;
        set
        {
            m_NommableModeInsertion = value;
            FiltreModeInsertion = null;
            if (IsDeplacerFichierExistant)
            {
                RegleAncienFichier.Verifier();
            }
            if(value is not null)
            {
                var modele = m_ListModele.ToList().Select(o => o.ObjetBinded).First();
                ReinitialiserETLChanged(modele.IsReinitialiserETL, value.Valeur);
            }

            OnPropertyChanged(NommableModeInsertionProperty);

            OnPropertyChanged(IsSupprLigneInsertProperty);
            OnPropertyChanged(IsSupprTableProperty);
            OnPropertyChanged(IsAfficherFiltreProperty);
            OnPropertyChanged(IsCumulProperty);
            OnPropertyChanged(LibelleFiltreProperty);
            OnPropertyChanged(IsReinitialiserETLEnabledProperty);
        }
    }

    private bool m_IsReinitialiserETL;
    private static readonly string IsReinitialiserETLProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsReinitialiserETL);
    public bool IsReinitialiserETL
    {
        get => m_IsReinitialiserETL;
        set
        {
            m_IsReinitialiserETL = value;
            OnPropertyChanged(IsReinitialiserETLProperty);
        }
    }
    private int? m_NombreMultiLigne;
    private static readonly string NombreMultiLigneProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.NombreMultiLigne);
    public int? NombreMultiLigne
    {
        get => m_NombreMultiLigne;
        set
        {
            m_NombreMultiLigne = value;
            OnPropertyChanged(NombreMultiLigneProperty);
        }
    }

    private readonly MyObservableNommableValeurCollection<DayOfWeek> m_ListJourSemaine;
    public MyObservableNommableValeurCollection<DayOfWeek> ListJourSemaine => m_ListJourSemaine;

    private bool? m_IsOptionSystem;
    private static readonly string IsOptionSystemProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsOptionSystem);
    /// <summary>
    /// Null means the selected CSV models disagree. Each change re-verifies the five
    /// regional-format rules, whose conditions depend on this value.
    /// </summary>
    public bool? IsOptionSystem
    {
        get => m_IsOptionSystem;
        set
        {
            m_IsOptionSystem = value;
            OnPropertyChanged(IsOptionSystemProperty);
            OnPropertyChanged(IsOptionsRegionalesEnabledProperty);
            RegleDelimiteurCSV.Verifier();
            RegleDelimiteurDecimales.Verifier();
            RegleDelimiteurMilliers.Verifier();
            RegleDelimiteurDates.Verifier();
            RegleFormatDate.Verifier();
        }
    }
    private string m_DelimiteurCSV = string.Empty;
    private static readonly string DelimiteurCSVProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.DelimiteurCSV);
    public string DelimiteurCSV
    {
        get => m_DelimiteurCSV;
        set
        {
            m_DelimiteurCSV = value;
            OnPropertyChanged(DelimiteurCSVProperty);
            RegleDelimiteurCSV.Verifier();
        }
    }

    private char m_DelimiteurTexte;
    private static readonly string DelimiteurTexteProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.DelimiteurTexte);
    /// <summary>
    /// The getter shows '\0' as an empty string. A value that is not exactly one character,
    /// including null, fails TryParse and leaves Val at '\0', which still passes the second test.
    /// So "ab" clears the field and the getter then returns "".
    /// </summary>
    public string DelimiteurTexte
    {
        get => m_DelimiteurTexte is '\0' ? string.Empty : m_DelimiteurTexte.ToString();
        set
        {
            if (char.TryParse(value, out char Val) || Val is '\0')
            {
                m_DelimiteurTexte = Val;
                OnPropertyChanged(DelimiteurTexteProperty);
            }
        }
    }

    private string m_SeparateurDecimale = string.Empty;
    private static readonly string SeparateurDecimaleProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.SeparateurDecimale);
    public string SeparateurDecimale
    {
        get => m_SeparateurDecimale;
        set
        {
            m_SeparateurDecimale = value;
            OnPropertyChanged(SeparateurDecimaleProperty);
            RegleDelimiteurDecimales.Verifier();
        }
    }

    private string m_SeparateurMillier = string.Empty;
    private static readonly string SeparateurMillierProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.SeparateurMillier);
    public string SeparateurMillier
    {
        get => m_SeparateurMillier;
        set
        {
            m_SeparateurMillier = value;
            OnPropertyChanged(SeparateurMillierProperty);
            RegleDelimiteurMilliers.Verifier();
        }
    }

    private string m_SeparateurDate = string.Empty;
    private static readonly string SeparateurDateProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.SeparateurDate);
    public string SeparateurDate
    {
        get => m_SeparateurDate;
        set
        {
            m_SeparateurDate = value;
            OnPropertyChanged(SeparateurDateProperty);
            RegleDelimiteurDates.Verifier();
        }
    }

    private string m_FormatDate = string.Empty;
    private static readonly string FormatDateProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.FormatDate);
    public string FormatDate
    {
        get => m_FormatDate;
        set
        {
            m_FormatDate = value;
            OnPropertyChanged(FormatDateProperty);
            RegleFormatDate.Verifier();
        }
    }

    private string? m_DateDernierETL;
    private static readonly string DateDernierETLProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.DateDernierETL);
    public string? DateDernierETL
    {
        get => m_DateDernierETL;
        private set
        {
            m_DateDernierETL = value;
            OnPropertyChanged(DateDernierETLProperty);
        }
    }

    private string? m_DateETLOk;
    private static readonly string DateETLOkProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.DateETLOk);
    public string? DateETLOk
    {
        get => m_DateETLOk;
        private set
        {
            m_DateETLOk = value;
            OnPropertyChanged(DateETLOkProperty);
        }
    }
    private readonly string m_Titre;

    public string Titre => m_Titre;

    private bool m_IsThreeStateInclureSourceETL;
    private static readonly string IsThreeStateInclureSourceETLProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsThreeStateInclureSourceETL);
    public bool IsThreeStateInclureSourceETL
    {
        get => m_IsThreeStateInclureSourceETL;
        private set
        {
            m_IsThreeStateInclureSourceETL = value;
            OnPropertyChanged(IsThreeStateInclureSourceETLProperty);
        }
    }
    private bool m_IsThreeStateInclureLibelleCSV;
    private static readonly string IsThreeStateInclureLibelleCSVProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsThreeStateInclureLibelleCSV);
    public bool IsThreeStateInclureLibelleCSV
    {
        get => m_IsThreeStateInclureLibelleCSV;
        private set
        {
            m_IsThreeStateInclureLibelleCSV = value;
            OnPropertyChanged(IsThreeStateInclureLibelleCSVProperty);
        }
    }

    private bool m_IsThreeStateConserverIndex;
    private static readonly string IsThreeStateConserverIndexProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsThreeStateConserverIndex);
    public bool IsThreeStateConserverIndex
    {
        get => m_IsThreeStateConserverIndex;
        private set
        {
            m_IsThreeStateConserverIndex = value;
            OnPropertyChanged(IsThreeStateConserverIndexProperty);
        }
    }

    private bool m_IsThreeStateFermerConnexion;
    private static readonly string IsThreeStateFermerConnexionProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsThreeStateFermerConnexion);
    public bool IsThreeStateFermerConnexion
    {
        get => m_IsThreeStateFermerConnexion;
        private set
        {
            m_IsThreeStateFermerConnexion = value;
            OnPropertyChanged(IsThreeStateFermerConnexionProperty);
        }
    }

    private bool m_IsThreeStateTolererErreurETL;
    private static readonly string IsThreeStateTolererErreurETLProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsThreeStateTolererErreurETL);
    public bool IsThreeStateTolererErreurETL
    {
        get => m_IsThreeStateTolererErreurETL;
        private set
        {
            m_IsThreeStateTolererErreurETL = value;
            OnPropertyChanged(IsThreeStateTolererErreurETLProperty);
        }
    }

    private bool m_IsThreeStateOptionsRegionales;
    private static readonly string IsThreeStateOptionsRegionalesProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsThreeStateOptionsRegionales);
    public bool IsThreeStateOptionsRegionales
    {
        get => m_IsThreeStateOptionsRegionales;
        private set
        {
            m_IsThreeStateOptionsRegionales = value;
            OnPropertyChanged(IsThreeStateOptionsRegionalesProperty);
        }
    }

    private static readonly string IsAvecChargementProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsAvecChargement);
    /// <summary>
    /// True only for the Complet and Calcul loading modes; a null selection gives false.
    /// </summary>
    public bool IsAvecChargement => NommableChargementETL is not null && NommableChargementETL.Valeur.IsIn(EnumChargementETL.Complet, EnumChargementETL.Calcul);

    private bool m_IsModeleDatawarehouse;
    private static readonly string IsModeleDatawarehouseProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsModeleDatawarehouse);
    public bool IsModeleDatawarehouse
    {
        get => m_IsModeleDatawarehouse;
        set
        {
            m_IsModeleDatawarehouse = value;
            OnPropertyChanged(IsModeleDatawarehouseProperty);
        }
    }

    private bool? m_IsDestinationEnabled;
    private static readonly string IsDestinationEnabledProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsDestinationEnabled);
    public bool? IsDestinationEnabled
    {
        get => m_IsDestinationEnabled;
        set
        {
            m_IsDestinationEnabled = value;
            OnPropertyChanged(IsDestinationEnabledProperty);
        }
    }

    private static readonly string IsExportCSVProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsExportCSV);
    /// <summary>
    /// These two properties are false while the destination is null, which is the case for a mixed
    /// selection.
    /// </summary>
    public bool IsExportCSV => NommableDestination is not null && NommableDestination.Valeur == EnumDestinationType.CSV;

    private static readonly string IsExportDWProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsExportDW);
    public bool IsExportDW => NommableDestination is not null && NommableDestination.Valeur == EnumDestinationType.DW;

    private bool m_IsReinitialiserETLEnabled = true;
    private static readonly string IsReinitialiserETLEnabledProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsReinitialiserETLEnabled);
    public bool IsReinitialiserETLEnabled
    {
        get => m_IsReinitialiserETLEnabled;
        private set
        {
            m_IsReinitialiserETLEnabled = value;
            OnPropertyChanged(IsReinitialiserETLEnabledProperty);
        }
    }

    private static readonly string IsAfficherFiltreProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsAfficherFiltre);
    /// <summary>
    /// Shown for the Selection and MAJ insertion modes, or whenever the destination is the
    /// datawarehouse. For example, InsertionTotale with a CSV destination gives false, and
    /// InsertionTotale with DW gives true.
    /// </summary>
    public bool IsAfficherFiltre => ((NommableModeInsertion is not null && NommableModeInsertion.Valeur.IsIn(EnumModeInsertion.Selection, EnumModeInsertion.MAJ))
        || IsExportDW);

    private static readonly string LibelleFiltreProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.LibelleFiltre);
    /// <summary>
    /// A null insertion mode, or any mode other than the three listed, falls to the discard case
    /// and gives an empty string.
    /// </summary>
    public string? LibelleFiltre => NommableModeInsertion?.Valeur switch
    {
        (EnumModeInsertion.Suppression) => MyTranslation.FW.Traduction.rs_CritereSuppression,
        (EnumModeInsertion.Selection) => MyTranslation.FW.Traduction.rs_CritereSelection,
        (EnumModeInsertion.MAJ) => MyTranslation.FW.Traduction.rs_CritereMiseAJour,
        _ => string.Empty,
    };

    private static readonly string IsSupprLigneInsertProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsSupprLigneInsert);
    private static readonly string IsSupprTableProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsSupprTable);
    private static readonly string IsCumulProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsCumul);
    private static readonly string IsBaseMultiLigneProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsBaseMultiLigne);
    private static readonly string IsOptionsRegionalesEnabledProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsOptionsRegionalesEnabled);
    /// <summary>
    /// Each insertion-mode flag maps to exactly one mode value, and each is false when no mode is
    /// chosen.
    /// </summary>
    public bool IsSupprLigneInsert => NommableModeInsertion is not null && NommableModeInsertion.Valeur == EnumModeInsertion.Selection;
    public bool IsSupprTable => NommableModeInsertion is not null && NommableModeInsertion.Valeur == EnumModeInsertion.InsertionTotale;
    public bool IsCumul => NommableModeInsertion is not null && NommableModeInsertion.Valeur == EnumModeInsertion.Suppression;
    /// <summary>
    /// Read live from the project datawarehouse on each access. The constructor raises its
    /// notification once.
    /// </summary>
    public bool IsBaseMultiLigne => m_ObjetBinded.ObjetBinded.GetDatawarehouse().IsConnexionMultiLigne;
    /// <summary>
    /// A mixed null value counts as disabled.
    /// </summary>
    public bool IsOptionsRegionalesEnabled => IsOptionSystem.HasValue && IsOptionSystem.Value;

    private Filtre? m_FiltreModeInsertion = null;
    private static readonly string FiltreModeInsertionProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.FiltreModeInsertion);
    /// <summary>
    /// Private setter. Assigning it re-runs ReinitialiserETLChanged on the first model and
    /// re-verifies the rule that requires a filter.
    /// </summary>
    public Filtre? FiltreModeInsertion
    {
        get => m_FiltreModeInsertion;
        private set
        {
            m_FiltreModeInsertion = value;
            OnPropertyChanged(FiltreModeInsertionProperty);
            //Il faut qu'un sera présent pour le cas "Plusieurs Modele"
            var modele = m_ListModele.Select(o => o.ObjetBinded).ToList().First();
            ReinitialiserETLChanged(modele);
            RegleFiltreNull.Verifier();
        }
    }


    private string? m_TexteFormule;
    private static readonly string TexteFormuleProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.TexteFormule);
    public string? TexteFormule
    {
        get => m_TexteFormule;
        private set
        {
            m_TexteFormule = value;
            OnPropertyChanged(TexteFormuleProperty);
        }
    }

    private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumModeInsertion>> m_ListeModeInsertion;
    public ObservableCollection<NommableValeurTraduisibleVM<EnumModeInsertion>> ListeModeInsertion => m_ListeModeInsertion;

    private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumChargementETL>> m_ListChargements;
    public ObservableCollection<NommableValeurTraduisibleVM<EnumChargementETL>> ListChargements => m_ListChargements;

    private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumDestinationType>> m_ListDestinationType;
    public ObservableCollection<NommableValeurTraduisibleVM<EnumDestinationType>> ListDestinationType => m_ListDestinationType;

    private bool m_IsVerrouilled;
    private static readonly string IsVerrouilledProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsVerrouilled);
    public bool IsVerrouilled
    {
        get => m_IsVerrouilled;
        set
        {
            m_IsVerrouilled = value;
            OnPropertyChanged(IsVerrouilledProperty);
        }
    }

    private bool m_IsVoirGestionFichierExistant;
    private static readonly string IsVoirGestionFichierExistantProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsVoirGestionFichierExistant);
    public bool IsVoirGestionFichierExistant
    {
        get => m_IsVoirGestionFichierExistant;
        set
        {
            m_IsVoirGestionFichierExistant = value;
            OnPropertyChanged(IsVoirGestionFichierExistantProperty);
        }
    }

    private readonly ObservableCollection<NommableValeurTraduisibleVM<EnumFichierExistant>> m_ListeGestionFichier;
    public ObservableCollection<NommableValeurTraduisibleVM<EnumFichierExistant>> ListeGestionFichier => m_ListeGestionFichier;

    private static readonly string IsDeplacerFichierExistantProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.IsDeplacerFichierExistant);
    /// <summary>
    /// True only when the existing-file handling is Deplacer; null gives false.
    /// </summary>
    public bool IsDeplacerFichierExistant => NommableGestionFichierExistant is not null && NommableGestionFichierExistant.Valeur == EnumFichierExistant.Deplacer;

    private readonly bool m_IsSupporteRenommageTable;
    public bool IsSupporteRenommageTable => m_IsSupporteRenommageTable;

    private EtlTableNameRule? m_NomSQLValide;
    private static readonly string NomSQLValideProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.NomSQLValide);
    /// <summary>
    /// Exists only for a single model and is rebuilt by the constructor. NomTableSQL pushes each
    /// new name into it.
    /// </summary>
    public EtlTableNameRule? NomSQLValide
    {
        get => m_NomSQLValide;
        private set
        {
            m_NomSQLValide = value;
            OnPropertyChanged(NomSQLValideProperty);
        }
    }

    private readonly InsertionModeFormulaRule m_RegleFiltreNull;
    public InsertionModeFormulaRule RegleFiltreNull => m_RegleFiltreNull;

    private readonly ReglePathValide m_RegleDestinationCSV_ModeleDW;
    /// <summary>
    /// Exposed as RegleDestinationCSV. It is created late in the constructor, after the destination
    /// fields are loaded.
    /// </summary>
    public ReglePathValide RegleDestinationCSV => m_RegleDestinationCSV_ModeleDW;
    private RegleStringVide m_RegleDelimiteurCSV;
    private static readonly string RegleDelimiteurCSVProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.RegleDelimiteurCSV);
    /// <summary>
    /// The five regional-format rules have public setters, but only the constructor assigns them,
    /// before any setter that verifies them runs.
    /// </summary>
    public RegleStringVide RegleDelimiteurCSV
    {
        get => m_RegleDelimiteurCSV;
        set
        {
            m_RegleDelimiteurCSV = value;
            OnPropertyChanged(RegleDelimiteurCSVProperty);
        }
    }
    private RegleStringVide m_RegleDelimiteurDecimales;
    private static readonly string RegleDelimiteurDecimalesProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.RegleDelimiteurDecimales);
    public RegleStringVide RegleDelimiteurDecimales
    {
        get => m_RegleDelimiteurDecimales;
        set
        {
            m_RegleDelimiteurDecimales = value;
            OnPropertyChanged(RegleDelimiteurDecimalesProperty);
        }
    }

    private RegleStringVide m_RegleDelimiteurMilliers;
    private static readonly string RegleDelimiteurMilliersProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.RegleDelimiteurMilliers);
    public RegleStringVide RegleDelimiteurMilliers
    {
        get => m_RegleDelimiteurMilliers;
        set
        {
            m_RegleDelimiteurMilliers = value;
            OnPropertyChanged(RegleDelimiteurMilliersProperty);
        }
    }

    private RegleStringVide m_RegleDelimiteurDates;
    private static readonly string RegleDelimiteurDatesProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.RegleDelimiteurDates);
    public RegleStringVide RegleDelimiteurDates
    {
        get => m_RegleDelimiteurDates;
        set
        {
            m_RegleDelimiteurDates = value;
            OnPropertyChanged(RegleDelimiteurDatesProperty);
        }
    }

    private RegleStringVide m_RegleFormatDate;
    private static readonly string RegleFormatDateProperty = MyCore.FW.Helper.ReflexionHelper<ModeleEtlEditVM>.GetNomMembreAvecAjout(o => o.RegleFormatDate);
    public RegleStringVide RegleFormatDate
    {
        get => m_RegleFormatDate;
        set
        {
            m_RegleFormatDate = value;
            OnPropertyChanged(RegleFormatDateProperty);
        }
    }

    private readonly ReglePathValide m_RegleAncienFichier;
    /// <summary>
    /// Created before the destination fields are loaded, because the AncienFichier and
    /// NommableGestionFichierExistant setters used there verify it.
    /// </summary>
    public ReglePathValide RegleAncienFichier => m_RegleAncienFichier;

    private readonly RegleInformation m_InformationChangerDestinationModeleDW;
    public RegleInformation InformationChangerDestinationModeleDW => m_InformationChangerDestinationModeleDW;
    private readonly RegleInformation m_InformationFormatDate;
    public RegleInformation InformationFormatDate => m_InformationFormatDate;

    private ICommand? m_CopierNomCompletCommand;
    private ICommand? m_ChercherCheminCommand;
    private ICommand? m_ChercherCheminExistantCommand;
    private ICommand? m_FiltreModeInsertionCommand;
    private ICommand? m_IsReinitialiserETLCommand;
    private ICommand? m_SupprimerFiltreCommand;
    private ICommand? m_NaviquerVersAideCData;

    public ICommand CopierNomCompletCommand => m_CopierNomCompletCommand ?? (m_CopierNomCompletCommand = new DelegateCommand(CopierNomCompletCommandExecute, CopierNomCompletCommandCanExecute));
    public ICommand ChercherCheminCommand => m_ChercherCheminCommand ?? (m_ChercherCheminCommand = new DelegateCommand(ChercherCheminCommandExecute));
    public ICommand ChercherCheminExistantCommand => m_ChercherCheminExistantCommand ?? (m_ChercherCheminExistantCommand = new DelegateCommand(ChercherCheminExistantCommandExecute));
    public ICommand FiltreModeInsertionCommand => m_FiltreModeInsertionCommand ?? (m_FiltreModeInsertionCommand = new DelegateCommand(FiltreModeInsertionCommandExecute));
    public ICommand IsReinitialiserETLCommand => m_IsReinitialiserETLCommand ?? (m_IsReinitialiserETLCommand = new DelegateCommand(IsReinitialiserETLCommandExecute));
    public ICommand SupprimerFiltreCommand => m_SupprimerFiltreCommand ?? (m_SupprimerFiltreCommand = new DelegateCommand(SupprimerFiltreCommandExecute));
    public ICommand NaviquerVersAideCData => m_NaviquerVersAideCData ?? (m_NaviquerVersAideCData = new DelegateCommand(NaviquerVersAideCDataExecute));

    /// <summary>
    /// Loads every field from the selected models, comparing each against the first one. The order
    /// of steps matters: a rule must exist before any property setter that verifies it runs. This
    /// is why several values are written to their backing fields rather than through their
    /// properties.
    /// </summary>
    internal ModeleEtlEditVM(ProjetDataDC pObjetBinded, UndoRedoManager pUndoRedoManager, ConfigurationServeur pConfigurationServeur) : base(false, pUndoRedoManager, true)
    {
        m_ObjetBinded = pObjetBinded;
        m_ConfigServeur = pConfigurationServeur;

        // Only ItemModeleDataVM entries of the project selection are kept; other selected items
        // are ignored.
        m_ListModele = m_ObjetBinded.GetSelectedItemsProjet().OfType<ItemModeleDataVM>().ToList();
        //Traite la liste des modèles avec le service du undoredoManager
        foreach (var itemModele in m_ListModele)
        {
            m_ObjetBinded.AddModeleInListe(itemModele);
        }
        //Initialise les chargements ETL
        m_ListChargements = new ObservableCollection<NommableValeurTraduisibleVM<EnumChargementETL>>();
        //Mode d'insertion
        m_ListeModeInsertion = new ObservableCollection<NommableValeurTraduisibleVM<EnumModeInsertion>>();

        //Liste des jours dans la semaine
        m_ListJourSemaine = new MyObservableNommableValeurCollection<DayOfWeek>(JourSemaineHelper.GetJours().ToList(), o => JourSemaineHelper.GetInitiale(o));

        //Initialise la liste des types de destinations possibles
        m_ListDestinationType = new ObservableCollection<NommableValeurTraduisibleVM<EnumDestinationType>>();
        // One entry for each destination enum value, labelled by
        // DestinationTypeHelper.GetLibelleComplet.
        foreach (var destinationType in EnumHelper.GetValeurs<EnumDestinationType>())
        {
            m_ListDestinationType.Add(new NommableValeurTraduisibleVM<EnumDestinationType>(destinationType, o => DestinationTypeHelper.GetLibelleComplet(o)));
        }

        #region INIT CSV
        // The five regional rules share one condition, CSV export with system options switched
        // off. They must exist before the destination section below assigns DelimiteurCSV, the
        // separators, FormatDate and IsOptionSystem.
        RegleDelimiteurCSV = new RegleStringVide(() => DelimiteurCSV, () => IsExportCSV is true && IsOptionSystem is false, MyTranslation.FW.Traduction.rs_VousDevezRenseignerDelimiteurCSV);
        RegleDelimiteurDecimales = new RegleStringVide(() => SeparateurDecimale, () => IsExportCSV is true && IsOptionSystem is false, MyTranslation.FW.Traduction.rs_VousDevezRenseignerDelimiteurDesDecimales);
        RegleDelimiteurMilliers = new RegleStringVide(() => SeparateurMillier, () => IsExportCSV is true && IsOptionSystem is false, MyTranslation.FW.Traduction.rs_VousDevezRenseignereDelimiteurMilliers);
        RegleDelimiteurDates = new RegleStringVide(() => SeparateurDate, () => IsExportCSV is true && IsOptionSystem is false, MyTranslation.FW.Traduction.rs_VousDevezRenseignerDelimiteurDates);
        RegleFormatDate = new RegleStringVide(() => FormatDate, () => IsExportCSV is true && IsOptionSystem is false, MyTranslation.FW.Traduction.rs_VousDevezRenseignerLeFormatDates);

        m_ListeGestionFichier = new ObservableCollection<NommableValeurTraduisibleVM<EnumFichierExistant>>();
        // One entry for each EnumFichierExistant value; the destination section later picks from
        // this list with First.
        foreach (var value in EnumHelper.GetValeurs<EnumFichierExistant>())
        {
            m_ListeGestionFichier.Add(new NommableValeurTraduisibleVM<EnumFichierExistant>(value, o => o.GetLibelle()));
        }

        // Its condition requires a non-CSV export together with the Deplacer handling, and it
        // reads AncienFichier lazily.
        m_RegleAncienFichier = new ReglePathValide(m_ObjetBinded.Object.GetPersistance(),
            m_ObjetBinded.ObjetBinded.IdentifiantConnexion, () => AncienFichier, () => IsExportCSV is false && IsDeplacerFichierExistant, () => true, MyTranslation.FW.Traduction.rs_LeCheminAncienFichierDoitPasEtreVide);
        Regles.Add(m_RegleAncienFichier);
        #endregion

        if (!IsPlusieursModelesSelected)
        {
            // The forbidden-name list holds the names of the model's siblings, excluding the model
            // itself by reference, so its current name does not count as a clash. The list is
            // replaced again further down.
            m_RegleNomNonValide = new NomInterdit(() => Nom, m_ListModele.First().Parent.Liste.Where(item => !ReferenceEquals(item, m_ListModele.First())).Select(item => item.Nom).ToList(), true);
            Regles.Add(m_RegleNomNonValide);
            m_RegleNomFichierValide = new NomFichierValide(() => Nom, false);
            Regles.Add(m_RegleNomFichierValide);
            // Verified at once, so a stored name that is not a valid file name is flagged as soon
            // as the dialog opens.
            m_RegleNomFichierValide.Verifier();
        }

        //Prend le premier modele
        var modeles = m_ListModele.Select(o => o.ObjetBinded).ToList();
        // The reference model: every "mixed" check below compares each selected model with this
        // one.
        var modele = modeles.First();
            // For a single model the title gets " - '" followed by its full name; for several
            // models it is the bare label.
            m_Titre = IsPlusieursModelesSelected ? MyTranslation.FW.Traduction.rs_ProprietesduModele : MyTranslation.FW.Traduction.rs_ProprietesduModele + " - '" + modele.NomComplet;
            Nom = IsPlusieursModelesSelected ? null : modele.Nom;
            Description = IsPlusieursModelesSelected ? null : modele.Description;

            // The timeout editor is built from the reference model only, even when several models
            // are selected.
            m_TimeoutVM = new TimeoutVM(modele) { };
            //Si les modeles initiaux n'ont pas tous la même option "inclure les données de la source"
            if (modeles.Any(o => o.IsInclureSourceETL != modele.IsInclureSourceETL))
            {
                // Mixed values give null, and the three-state flag records that null means
                // "differs".
                IsInclureSourceETL = null;
                IsThreeStateInclureSourceETL = true;
            }
            else
            {
                IsInclureSourceETL = modele.IsInclureSourceETL;
            }

            ReinitialiserETLChanged(modele.IsReinitialiserETL, modele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion);

            IsReinitialiserETL = modele.IsReinitialiserETL;

            // Last-run dates are shown only for a single model; several models give empty strings.
            DateETLOk = $"{(!IsPlusieursModelesSelected ? modele.DetailsDernierETL.DateDernierETLOk : string.Empty)}";
            DateDernierETL = $"{(!IsPlusieursModelesSelected ? modele.DetailsDernierETL.DateDernierETL : string.Empty)}";
            //Destination
            var isDestinationDifferente = modeles.Any(o => o.ConfigurationETL.DestinationETL.DestinationType != modele.ConfigurationETL.DestinationETL.DestinationType);
            if (isDestinationDifferente)
            {
                m_NommableDestination = null;
            }
            else
            {
                m_NommableDestination = m_ListDestinationType.FirstOrDefault(o => o.Valeur == modele.ConfigurationETL.DestinationETL.DestinationType);
            }

            if (modeles.Any(o => o.ConfigurationETL.IsFermerConnexion.Valeur != modele.ConfigurationETL.IsFermerConnexion.Valeur))
            {
                IsFermerConnexion = null;
                IsThreeStateFermerConnexion = true;
            }
            else
            {
                // When several models agree, this still yields false, because the first operand is
                // false; the shared value is used only for a single model.
                IsFermerConnexion = !IsPlusieursModelesSelected && modele.ConfigurationETL.IsFermerConnexion.Valeur;
            }

            if (modeles.Any(o => o.ConfigurationETL.IsTolererdErreurETL.Valeur != modele.ConfigurationETL.IsTolererdErreurETL.Valeur))
            {
                IsTolererdErreurETL = null;
                IsThreeStateTolererErreurETL = true;
            }
            else
            {
                IsTolererdErreurETL = !IsPlusieursModelesSelected && modele.ConfigurationETL.IsTolererdErreurETL.Valeur;
            }

            // With mixed destinations, both the DW and the CSV fields get their defaults.
            // m_CheminDestinationCSV is written directly, because its setter would verify the CSV
            // path rule that does not exist yet.
            if (isDestinationDifferente)
            {
                IsNomTableSQLDynamique = false;
                NomTableSQL = null;
                IsConserverIndex = false;
                NombreMultiLigne = 10000;

                #region FichierCSV
                m_CheminDestinationCSV = string.Empty;
                IsInclureLibelleCSV = false;
                DelimiteurTexte = FichierCSVHelper.SeparateurFormatCsv.Guillemet.GetCaractereSeparateur();
                DelimiteurCSV = FichierCSVHelper.SeparateurFormatCsv.PointVirgule.GetCaractereSeparateur();
                SeparateurDecimale = MyTranslation.FW.Traduction.rs_SeparateurDecimal;
                SeparateurMillier = MyTranslation.FW.Traduction.rs_SeparateurMillier;
                SeparateurDate = MyTranslation.FW.Traduction.rs_SeparateurDate;
                FormatDate = MyTranslation.FW.Traduction.rs_FormatDate;
                IsOptionSystem = true;
                #endregion
            }
            else if (modele.IsDestinationDW)
            {
                var destinationDW = (DestinationETLDW)modele.ConfigurationETL.DestinationETL;

                //Nom de la table 
                if (modeles.Any(o => ((DestinationETLDW)o.ConfigurationETL.DestinationETL).IsNomTableSQLDynamique.Valeur != destinationDW.IsNomTableSQLDynamique.Valeur))
                {
                    IsNomTableSQLDynamique = false;
                }
                else
                {
                    // Setting true regenerates NomTableSQL from the pattern, but the next
                    // statement then overwrites it with the stored name for a single model, or
                    // with "" for several.
                    IsNomTableSQLDynamique = destinationDW.IsNomTableSQLDynamique.Valeur;
                }
                NomTableSQL = IsPlusieursModelesSelected ? string.Empty : modele.ConfigurationETL.GetNomTableSQL();

                //Gestion Conserver les index
                if (modeles.Any(o => ((DestinationETLDW)o.ConfigurationETL.DestinationETL).IsConserverIndex.Valeur != destinationDW.IsConserverIndex.Valeur))
                {
                    IsConserverIndex = null;
                    IsThreeStateConserverIndex = true;
                }
                else
                {
                    IsConserverIndex = destinationDW.IsConserverIndex.Valeur;
                }

                //Nombre de multiLigne
                if (modeles.Any(o => ((DestinationETLDW)o.ConfigurationETL.DestinationETL).NombreMultiLigne != destinationDW.NombreMultiLigne))
                {
                    // Null marks differing batch sizes, and no three-state flag exists for this
                    // field.
                    NombreMultiLigne = null;
                }
                else
                {
                    NombreMultiLigne = destinationDW.NombreMultiLigne;
                }
                m_CheminDestinationCSV = string.Empty;
                IsInclureLibelleCSV = false;
                DelimiteurTexte = FichierCSVHelper.SeparateurFormatCsv.Guillemet.GetCaractereSeparateur();
                DelimiteurCSV = FichierCSVHelper.SeparateurFormatCsv.PointVirgule.GetCaractereSeparateur();
                SeparateurDecimale = MyTranslation.FW.Traduction.rs_SeparateurDecimal;
                SeparateurMillier = MyTranslation.FW.Traduction.rs_SeparateurMillier;
                SeparateurDate = MyTranslation.FW.Traduction.rs_SeparateurDate;
                FormatDate = MyTranslation.FW.Traduction.rs_FormatDate;
                // The CSV fields are still reset on a DW destination, so switching to CSV later
                // starts from the defaults.
                IsOptionSystem = true;

                // A DW destination starts existing-file handling at Ecraser with an empty old-file
                // path; both setters verify RegleAncienFichier, which already exists.
                NommableGestionFichierExistant = m_ListeGestionFichier.First(o => o.Valeur == EnumFichierExistant.Ecraser);
                AncienFichier = string.Empty;
            }
            else
            {
                // Remaining case: every model shares a non-DW destination, which is read as
                // DestinationETLCSV.
                var destinationCSV = (DestinationETLCSV)modele.ConfigurationETL.DestinationETL;

                IsNomTableSQLDynamique = false;
                NomTableSQL = null;
                IsConserverIndex = false;
                NombreMultiLigne = 10000;

                //Chemin CSV destination
                m_CheminDestinationCSV = IsExportCSV && !IsPlusieursModelesSelected ? destinationCSV.CheminDestinationCSV : string.Empty;

                //Gestion Incure le libeller
                if (modeles.Any(o => ((DestinationETLCSV)o.ConfigurationETL.DestinationETL).IsInclureLibelleCSV != destinationCSV.IsInclureLibelleCSV))
                {
                    IsInclureLibelleCSV = null;
                    IsThreeStateInclureLibelleCSV = true;
                }
                else
                {
                    IsInclureLibelleCSV = destinationCSV.IsInclureLibelleCSV;
                }

                //Délimiteur des texte
                if (modeles.Any(o => ((DestinationETLCSV)o.ConfigurationETL.DestinationETL).DelimiteurTexte != destinationCSV.DelimiteurTexte))
                {
                    // A null DelimiteurTexte fails char.TryParse, so the delimiter field becomes
                    // '\0' and shows as empty.
                    DelimiteurTexte = null;
                }
                else
                {
                    DelimiteurTexte = destinationCSV.DelimiteurTexte;
                }

                //Délimiteur CSV
                if (modeles.Any(o => ((DestinationETLCSV)o.ConfigurationETL.DestinationETL).DelimiteurCSV != destinationCSV.DelimiteurCSV))
                {
                    DelimiteurCSV = null;
                }
                else
                {
                    DelimiteurCSV = destinationCSV.DelimiteurCSV;
                }

                //Séparateur décimale
                if (modeles.Any(o => ((DestinationETLCSV)o.ConfigurationETL.DestinationETL).OptionRegionale.SeparateurDecimale != destinationCSV.OptionRegionale.SeparateurDecimale))
                {
                    SeparateurDecimale = null;
                }
                else
                {
                    SeparateurDecimale = destinationCSV.OptionRegionale.SeparateurDecimale;
                }

                //Séparateur milier
                if (modeles.Any(o => ((DestinationETLCSV)o.ConfigurationETL.DestinationETL).OptionRegionale.SeparateurMillier != destinationCSV.OptionRegionale.SeparateurMillier))
                {
                    SeparateurMillier = null;
                }
                else
                {
                    SeparateurMillier = destinationCSV.OptionRegionale.SeparateurMillier;
                }

                //Séparateur date
                if (modeles.Any(o => ((DestinationETLCSV)o.ConfigurationETL.DestinationETL).OptionRegionale.SeparateurDate != destinationCSV.OptionRegionale.SeparateurDate))
                {
                    SeparateurDate = null;
                }
                else
                {
                    SeparateurDate = destinationCSV.OptionRegionale.SeparateurDate;
                }

                //Séparateur format date
                if (modeles.Any(o => ((DestinationETLCSV)o.ConfigurationETL.DestinationETL).OptionRegionale.FormatDate != destinationCSV.OptionRegionale.FormatDate))
                {
                    FormatDate = null;
                }
                else
                {
                    FormatDate = destinationCSV.OptionRegionale.FormatDate;
                }

                //Options régionales du busines
                if (modeles.Any(o => ((DestinationETLCSV)o.ConfigurationETL.DestinationETL).OptionRegionale.IsOptionSystem != destinationCSV.OptionRegionale.IsOptionSystem))
                {
                    // Mixed regional options give null together with the three-state flag.
                    // IsOptionsRegionalesEnabled then reads false, and the five regional rules are
                    // verified again.
                    IsOptionSystem = null;
                    IsThreeStateOptionsRegionales = true;
                }
                else
                {
                    IsOptionSystem = destinationCSV.OptionRegionale.IsOptionSystem;
                }
                if (modeles.Any(o => ((DestinationETLCSV)o.ConfigurationETL.DestinationETL).GestionFichierExistant != destinationCSV.GestionFichierExistant))
                {
                    // Null means the models handle existing files differently. The setter still
                    // verifies the old-file rule.
                    NommableGestionFichierExistant = null;
                }
                else
                {
                    NommableGestionFichierExistant = m_ListeGestionFichier.First(o => o.Valeur == destinationCSV.GestionFichierExistant);
                }
                if (modeles.Any(o => ((DestinationETLCSV)o.ConfigurationETL.DestinationETL).PathAncienFichier != destinationCSV.PathAncienFichier))
                {
                    AncienFichier = null;
                }
                else
                {
                    AncienFichier = destinationCSV.PathAncienFichier;
                }
            }
            // Created only after the destination fields are loaded. Its condition treats a null
            // destination, which means mixed, the same as CSV.
            m_RegleDestinationCSV_ModeleDW = new ReglePathValide(m_ObjetBinded.Object.GetPersistance(),
                m_ObjetBinded.ObjetBinded.IdentifiantConnexion, () => CheminDestinationCSV, () => NommableDestination == null || NommableDestination.Valeur == EnumDestinationType.CSV,
                () => true, MyTranslation.FW.Traduction.rs_LeCheminDestinationPasValide);
            Regles.Add(m_RegleDestinationCSV_ModeleDW);

        var datawarehouse = m_ObjetBinded.ObjetBinded.GetDatawarehouse();
        // All models under the project datawarehouse tree, used to tell whether a selected model
        // belongs to it.
        var listModeleDataWarehouse = datawarehouse.EnumererArbreModele().ToList();




        // True only when every selected model is a datawarehouse model.
        IsModeleDatawarehouse = m_ListModele.All(o => o.IsModeleDatawarehouse);
        m_IsProjetModele = false;
        //Seulement si aucun modele n'est selectionnés
        if (!IsPlusieursModelesSelected)
        {
            // For a single model, the destination can be changed only if that model is not in the
            // datawarehouse tree.
            IsDestinationEnabled = !m_ListModele.Any(o => listModeleDataWarehouse.Contains(o.ObjetBinded));

            Regles.Remove(NomSQLValide);
            // The table-name rule needs the model, the datawarehouse and the project object, and
            // reads NomTableSQL lazily. It is verified at once against the name loaded above.
            NomSQLValide = new EtlTableNameRule(modele, datawarehouse, m_ObjetBinded.ObjetBinded, () => NomTableSQL);
            NomSQLValide.Verifier();
            m_IsProjetModele = modele is ModeleFichier;
            // The sibling name list is rebuilt from the model's parent, keeping only Modele items
            // whose name differs from the current Nom.
            m_RegleNomNonValide.Liste = m_ListModele.First().ObjetBinded.Parent.Liste.OfType<Modele>().Select(o => o.Nom).Where(o => o != Nom).ToList();
        }
        else
        {
            // For several models, the destination stays editable only if all of them are
            // datawarehouse models, and no table-name rule is kept.
            IsDestinationEnabled = m_ListModele.All(o => o.IsModeleDatawarehouse);
            Regles.Remove(NomSQLValide);
            NomSQLValide = null;
        }
        OnPropertyChanged(IsBaseMultiLigneProperty);

        // Must exist before FiltreModeInsertion is assigned below, because that setter verifies
        // it.
        m_RegleFiltreNull = new InsertionModeFormulaRule(() => FiltreModeInsertion, () => NommableModeInsertion?.Valeur, MyTranslation.FW.Traduction.rs_UnFiltreEstObligatoire);
        Regles.Add(RegleFiltreNull);

        //Chargement ETL 
        if (modeles.Any(o => o.ChargementETL != modele.ChargementETL))
        {
            // Null is passed when the loading modes differ, so nothing is pre-selected.
            ChargementETLChanged(null);
        }
        else
        {
            ChargementETLChanged(modele.ChargementETL);
        }

        //Mode insertion
        if (modeles.Any(o => o.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion != modele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion))
        {
            ModeInsertionChanged(null);
        }
        else
        {
            ModeInsertionChanged(modele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion);
        }

        // The filter always comes from the reference model, even when the insertion modes differ.
        // InsertionTotale gives no filter, and the others get the result of Cloner, or null when
        // no filter is stored.
        var cs = modele.ConfigurationETL.ModeInsertion.Valeur;
        //Si le filtre du ModeInsertion n'est pas nul
        if (cs.ModeInsertion != EnumModeInsertion.InsertionTotale)
        {
            FiltreModeInsertion = (cs.FiltreETL != null ? cs.FiltreETL.Cloner() : null);
        }
        else
        {
            FiltreModeInsertion = null;
        }
        // Only the Selection mode carries the reload-day flag; when it is set, Sunday is marked in
        // the weekday list.
        if (modele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion == EnumModeInsertion.Selection)
        {
            //Day du rechargement
            var modeInsertion = (ModeInsertionSupprLigneInsert)modele.ConfigurationETL.ModeInsertion.Valeur;
            if (modeInsertion.IsJourReinitETL)
            {
                ListJourSemaine.First(o => o.Valeur == DayOfWeek.Sunday).IsSelected = true;
            }
        }

        if (IsCanPartage)
        {
            // Created only when IsCanPartage holds, so PartageItemDC stays null otherwise, and
            // code that uses it must check for that.
            m_PartageItemDC = new PartageItemDC(pObjetBinded.ObjetBinded, m_ListModele.First(), pObjetBinded.Object, _UndoRedoManager);
        }
        m_InformationChangerDestinationModeleDW = new RegleInformation(() => MyTranslation.FW.Traduction.rs_ImpossibleChangerDestinationModeleDW);
        m_InformationFormatDate = new RegleInformation(() => MyTranslation.FW.Traduction.rs_AideFormatDate);

        if (m_ObjetBinded.GetConnexion().ObjetBinded.IsConnexionDatabase)
        {
            // Table renaming support comes from the connection type, and only for database
            // connections; otherwise it stays false.
            m_IsSupporteRenommageTable = ((ConnexionBaseDeDonnee)m_ObjetBinded.GetConnexion().ObjetBinded).ConnexionType.IsSupporteRenommage();
        }

        // The dialog is locked when the reference model is locked, or when its inherited item is.
        if (modele.IsVerrouilled || modele.InfoExtension.Heritage.IsItemVerrouilled)
        {
            IsVerrouilled = true;
        }
        //Si c'est un modele Rest
        if (modele is ModeleRest OModeleRest)
        {
            m_ModeleBinded = OModeleRest;
            IsModeleRest = true;
            // True as soon as one database under the parent connection is not an OAuth2
            // BaseDeDonneeCDataBase. For example, one OAuth2 database and one other database give
            // true, and an empty list gives false.
            IsNotOAuth2 = OModeleRest.GetConnexionBaseDeDonneeParent().BaseDeDonnees.Any(o => o is not BaseDeDonneeCDataBase { IsOAuth2: true });
            m_ComplementURL = OModeleRest.ComplementURL;
            m_ConnectionString = ConnectionStringHelper.ToConnexionString(OModeleRest.ParametresConnexionsString);
            m_ParametreSupplementaire = new ObservableCollection<ParametreSupplementaireCDataVM>(OModeleRest.ParametreSupplementaireConnecString.Select(o => new ParametreSupplementaireCDataVM(o)));

            RsdList = OModeleRest.ListRsd;

            // The REST settings go straight to the fields, because the IsRsdModeAuto and
            // pagination setters verify rules that are only created a few statements later.
            m_IsRsdModeAuto = OModeleRest.IsRsdModeAuto;
            m_IsRsdModeAutoInit = m_IsRsdModeAuto;
            m_TypeDonneeREST = OModeleRest.Format;
            m_TypePaginationCData = OModeleRest.TypePagination;
            m_Pageoffsetparam = OModeleRest.Pageoffsetparam;
            m_Pagenumberparam = OModeleRest.Pagenumberparam;
            m_Pagesizeparam = OModeleRest.Pagesizeparam;
            m_Pagesize = OModeleRest.Pagesize;
            m_PageUrlPath = OModeleRest.Pageurlpath;

            this.TypeDonneeRest = new ObservableCollection<ItemListeVM<EnumFormatDonneeREST>>(EnumFormatDonneeRESTHelper.GetTypePaginations().Select(o => new ItemListeVM<EnumFormatDonneeREST>(o, () => o.GetLibelle())));
            this.TypePaginationsCData = new ObservableCollection<ItemListeVM<EnumPaginationCData>>(EnumTypePaginationCDataHelper.GetTypePaginations().Select(o => new ItemListeVM<EnumPaginationCData>(o, () => o.GetLibelle())));

            // Each pagination rule wraps a checking method. It is verified once before being
            // registered, so its initial state matches the loaded values.
            m_ReglePageoffsetparam = new RegleLambda(VerifierPageoffsetparam);
            m_ReglePagenumberparam = new RegleLambda(VerifierPagenumberparam);
            m_ReglePagesize = new RegleLambda(VerifierPagesize);
            m_ReglePageurlpath = new RegleLambda(VerifierPageurlpath);

            ReglePageoffsetparam.Verifier();
            Regles.Add(ReglePageoffsetparam);
            ReglePagenumberparam.Verifier();
            Regles.Add(ReglePagenumberparam);
            ReglePagesize.Verifier();
            Regles.Add(ReglePagesize);
            ReglePageurlpath.Verifier();
            Regles.Add(ReglePageurlpath);
        }
    }

    /// <summary>
    /// Returns true to veto a change of insertion mode. Only a single newly chosen mode item that
    /// differs from the current one is checked. For Selection or MAJ, every selected model must
    /// have at least one primary-key field among its destination fields; otherwise a message is
    /// shown and the selection is cancelled.
    /// </summary>
    public bool IsAnnulerSelection(System.Collections.IList pSelectedItems)
    {
        if (pSelectedItems.Count != 1)
        {
            return false;
        }

        if (!(pSelectedItems[0] is NommableValeurTraduisibleVM<EnumModeInsertion> OValue) ||
            OValue == NommableModeInsertion)
        {
            return false;
        }
        var eValue = OValue.Valeur;
        var list = m_ListModele.Select(o => o.ObjetBinded).ToList();
        if (eValue.IsIn(EnumModeInsertion.Selection, EnumModeInsertion.MAJ))
        {
            //Si l'un des modele n'a pas d'option
            if (!list.All(o => o.ChampsDestinations().OfType<Champ>().Any(c => c.IsClePrimaire)))
            {
                GalroVik.FW.Classe.Prompt.ShowInformation(MyTranslation.FW.Traduction.rs_AucuneClPrimairePresenteDansChampsDestinations);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Enabled only when the base allows it, every selected model reports IsRegleValide, and
    /// IsValide succeeds.
    /// </summary>
    protected override bool OkCanExecute()
    {
        if (base.OkCanExecute())
        {
            //Vérifies si tous les modeles ont des regle valides !!!
            if (!m_ListModele.Any(o => !o.IsRegleValide))
            {
                return IsValide().IsOperationReussie;
            }
        }
        return false;
    }

    /// <summary>
    /// Validation runs again because the command state may be stale. Errors are shown and the
    /// dialog stays open; otherwise Appliquer runs before the window closes with a true result.
    /// </summary>
    protected override void OkExecute()
    {
        var OResult = IsValide();
        if (!OResult.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(OResult);
            return;
        }
        Appliquer();

        WindowManager.CloseWindow(this, true);
    }

    protected override void AnnulerExecute()
    {
        // An ItemModeleDataAction for the selected models goes to the undo manager before the base
        // cancellation runs.
        UndoRedoManager.Do(new ItemModeleDataAction(m_ListModele));
        base.AnnulerExecute();
    }

    public override UndoRedoBase CreerUndoRedoPourCreation()
    {
        // Creation is not supported by this view model, so requesting a creation undo always
        // throws.
        throw new InterneException(MyTranslation.FW.Traduction.rs_FonctionNonSupporte);
    }

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        // The modification undo covers the project and all selected models. When sharing is
        // editable, the sharing context's own undo is added as a sub-action, and the whole is
        // wrapped in a ModifiableUndoGroup with the models.
        ModelesEditUndoRedo OUndoRedo = new ModelesEditUndoRedo(this, m_ObjetBinded, m_ListModele);
        //Ajoute le service de la gestion des partages pour l'undo/redo
        if (IsCanPartage)
        {
            OUndoRedo.AddSousAction(PartageItemDC.CreerUndoRedoPourModification());
        }

        return new ModifiableUndoGroup(OUndoRedo, true, m_ListModele.ToArray());
    }

    #region COMMAND

    /// <summary>
    /// Fetches RSD definitions off the UI thread through Task.Run, flagging loading on the sharing
    /// context when there is one. With pIsSansAffichage true, ExtraireRSD gets
    /// IsLectureJetonSeulement set, and the result window's edits are not applied.
    /// </summary>
    private async void VoirRsd(bool pIsSansAffichage)
    {
        if (PartageItemDC is not null)
        {
            PartageItemDC.IsChargementEnCours = true;
            PartageItemDC.LibelleChargementEnCours = MyTranslation.FW.Traduction.rs_RecuperationEnCours;
        }
        RetourAvecErreur<List<VoirRequeteVM>> OResult = await Task.Run(() => { return m_ModeleBinded.ExtraireRSD(m_ConfigServeur, IsLectureJetonSeulement: pIsSansAffichage); });
        if (PartageItemDC is not null)
        {
            PartageItemDC.IsChargementEnCours = false;
        }

        // A failed extraction, or one with no list, shows the translated errors and stops before
        // any window opens.
        if (!OResult.IsOperationReussie || !OResult.TryGetRetour(out List<VoirRequeteVM> AListVoirRequete))
        {
            Prompt.ShowRetourAvecErreur(ConnexionHelper.TraduireLesErreurs(OResult));
            return;
        }

        FormVoirRsdEtDonneBrute OFormVoirRsdEtDonneBrute = new FormVoirRsdEtDonneBrute(AListVoirRequete, IsRsdModeAuto, pIsSansAffichage);

        // Edits are applied only when the window returns true and it was not opened in silent
        // mode.
        if (WindowManager.ShowWindow(OFormVoirRsdEtDonneBrute, OFormVoirRsdEtDonneBrute, true, true) && !pIsSansAffichage)
        {
            IsRsdModeAuto = OFormVoirRsdEtDonneBrute.IsRsdModeAuto;
            // In automatic mode the manual RSD list is left untouched.
            if (IsRsdModeAuto)
            {
                return;
            }
            // Merge by title: an entry with a matching Titre gets the new Rsd text, and an unknown
            // title is appended. For example, edited titles A and B against an existing list
            // holding A update A and add B.
            foreach (VoirRequeteVM OVoirRequete in OFormVoirRsdEtDonneBrute.Requetes)
            {
                RsdCDataRest Req = RsdList.Find(o => o.Titre == OVoirRequete.Titre);

                if (Req is not null)
                {
                    Req.Rsd = OVoirRequete.Requete;
                }
                else
                {
                    RsdList.Add(new RsdCDataRest(OVoirRequete.Titre, OVoirRequete.Requete));
                }
            }
            return;
        }

        // Reached when the window is cancelled or in silent mode, so the automatic mode goes back
        // to its value at dialog opening.
        IsRsdModeAuto = m_IsRsdModeAutoInit;
    }
    #endregion

}
