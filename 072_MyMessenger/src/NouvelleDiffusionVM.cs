/*
 * Holds the state of a dialog for creating a new broadcast. That state is a single-choice list of
 * broadcast types, a name and a description. The name is checked to be a valid file name and to be
 * unique among the sibling names. The constructor fills the type list from TypeDiffusionHelper,
 * selects the first type, builds both name rules and then proposes a new name. Setting the name
 * re-runs both rules before raising the change notification. CreerCommand is built on first read
 * from its execute and can-execute handlers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using App.Search;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.Commun.Regle;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele.Interface;
using MyTranslation.FW;

/// <summary>
/// Vue modèle permettant de créer une nouvelle diffusion.
/// </summary>
internal sealed partial class NouvelleDiffusionVM : VueModeleBaseDC
{
    #region Attributs
    private readonly SelecteurUnique<DiffusionTypeValueVM> m_SelecteurType;
    private readonly NomFichierValide m_NomFichierValide;
    private readonly NomUniqueDansListe m_NomUnique;

    private ObservableCollection<DiffusionTypeValueVM> m_ListeTypeDiffusions;

    #endregion

    #region Constructeurs

    /// <summary>
    /// Constructeur de NouvelleDiffusionVM
    /// </summary>
    internal NouvelleDiffusionVM(IEnumerable<IDiffusionBaseVM<DiffusionBase>> diffusionsEnfants)
    {
        m_SelecteurType = new SelecteurUnique<DiffusionTypeValueVM>(string.Empty);
        m_SelecteurType.SelectionChanged += m_SelecteurType_SelectionChanged;

        m_ListeTypeDiffusions= new ObservableCollection<DiffusionTypeValueVM>();

        foreach (EnumTypeDiffusion type in TypeDiffusionHelper.GetTypeDiffusions())
        {
            // Every entry is given the same selector and a label function based on
            // TypeDiffusionHelper.GetLibelle.
            m_ListeTypeDiffusions.Add(new DiffusionTypeValueVM(type, t =>TypeDiffusionHelper.GetLibelle(t), m_SelecteurType));
        }

        // An empty type list makes this index throw ArgumentOutOfRangeException.
        m_ListeTypeDiffusions[0].IsSelected = true;
        // The sibling names are copied once, so later changes to the siblings do not show up in
        // this list.
        var nomRestreint = diffusionsEnfants.Select(c => c.Nom).ToList();
        // Both rules read the name through a lambda, so each Verifier call checks the value
        // current at that moment.
        m_NomUnique = new NomUniqueDansListe(()=> NomDiffusion, nomRestreint);
        m_NomFichierValide = new NomFichierValide(()=> NomDiffusion, false);

        // This has to come after both rules exist, because the setter calls Verifier on them.
        NomDiffusion = NomHelper.NouveauNom(nomRestreint, Traduction.rs_Diffusion, false);

    }

    #endregion

    #region Propriétés

    public NomFichierValide NomFichierValide { get { return m_NomFichierValide; } }
    public NomUniqueDansListe NomUnique { get { return m_NomUnique; } }

    /// <summary>
    /// Obtient ou définit la liste des types de diffusion sélectionnables.
    /// </summary>
    public ObservableCollection<DiffusionTypeValueVM> ListeTypeDiffusions
    {
        get { return m_ListeTypeDiffusions; }
        set
        {
            m_ListeTypeDiffusions = value;
            OnPropertyChanged(_CstProprieteListeTypeDiffusions);
        }
    }

    /// <summary>
    /// Indique si le type de diffusion sélectionné est MyPuttySela.
    /// </summary>
    public bool IsDiffusionCenterBESelected
    {
        // This is false when nothing is selected and true only for CenterBE.
        get { return m_SelecteurType.SelectedItem != null && m_SelecteurType.SelectedItem.Valeur == EnumTypeDiffusion.CenterBE; }
    }


    /// <summary>
    /// The property name is resolved once from the expression and reused for every notification.
    /// </summary>
    private static readonly string _CstProprieteListeTypeDiffusions = ReflexionHelper<NouvelleDiffusionVM>.GetNomMembreAvecAjout(d => d.ListeTypeDiffusions);


    private static readonly string _CstProprieteIsDiffusionCenterBESelected = ReflexionHelper<NouvelleDiffusionVM>.GetNomMembreAvecAjout(d => d.IsDiffusionCenterBESelected);

    private string m_nomDiffusion;

    /// <summary>
    /// Obtient ou définit le nom de la diffusion.
    /// </summary>
    public string NomDiffusion
    {
        get { return m_nomDiffusion; }
        set
        {
            m_nomDiffusion = value;

            // The rules are verified before the notification, so bound views read rule states that
            // are already up to date.
            m_NomFichierValide.Verifier();
            m_NomUnique.Verifier();

            OnPropertyChanged(_CstProprieteNomDiffusion);
        }
    }
    private static readonly string _CstProprieteNomDiffusion = ReflexionHelper<NouvelleDiffusionVM>.GetNomMembreAvecAjout(d => d.NomDiffusion);

    private string m_description;

    /// <summary>
    /// Obtient ou définit la valeur de Description.
    /// </summary>
    public string Description
    {
        get { return m_description; }
        set
        {
            m_description = value;
            OnPropertyChanged(_CstProprieteDescription);
        }
    }

    private static readonly string _CstProprieteDescription = ReflexionHelper<NouvelleDiffusionVM>.GetNomMembreAvecAjout(d => d.Description);

    #region Commands
    private ICommand m_creerCommand;
    /// <summary>
    /// Crée la nouvelle diffusion
    /// </summary>
    public ICommand CreerCommand
    {
        get
        {
            // The command is created on first access and reused after that.
            if (m_creerCommand == null)
                m_creerCommand = new DelegateCommand(CreerCommandExecute, CreerCommandCanExecute);
            return m_creerCommand;
        }
    }
    #endregion

    #endregion
}
