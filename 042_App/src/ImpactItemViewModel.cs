using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyData.BI.ImpactResume;
using MyData.RUI.Commande;
using MyData.RUI.Helper;
using MyData.RUI.VueModele.Visiteur;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Pool;
using MyKernel.BI.Controle;
using MyKernel.BI.Version10;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTableur.FW.ElementClasseur;
using MyTranslation.FW;


/// <summary>
/// Vue modele d'un resume type d'item dans le controle des impacts et dépendances
/// </summary>
internal sealed partial class ImpactItemViewModel : VueModeleBase
{
    /// <summary>
    /// Nom de la propriete IsChargementItemEnCours.
    /// </summary>
    private static readonly string s_nomIsChargementItemEnCours = ReflexionHelper<ImpactItemViewModel>.GetNomMembreAvecAjout(vm => vm.IsChargementItemEnCours);

    /// <summary>
    /// Nom de la propriete IsDetailPossible.
    /// </summary>
    private static readonly string s_nomIsDetailPossible = ReflexionHelper<ImpactItemViewModel>.GetNomMembreAvecAjout(vm => vm.IsDetailPossible);

    /// <summary>
    /// Nom de la propriete IsVisible.
    /// </summary>
    private static readonly string s_nomIsVisible = ReflexionHelper<ImpactItemViewModel>.GetNomMembreAvecAjout(vm => vm.IsVisible);

    /// <summary>
    /// Nom de la propriete Nombre.
    /// </summary>
    private static readonly string s_nomNombre = ReflexionHelper<ImpactItemViewModel>.GetNomMembreAvecAjout(vm => vm.Nombre);

    /// <summary>
    /// Page concernée
    /// </summary>
    private readonly DiagramViewModel m_pageConcernee;

    /// <summary>
    /// Champ is chargement item en cours.
    /// </summary>
    private bool m_isChargementItemEnCours;

    /// <summary>
    /// Traductions items.
    /// </summary>
    private List<string> m_traductionItems;

    /// <summary>
    /// Items.
    /// </summary>
    private List<string> m_items;

    /// <summary>
    /// Type d'item du resume.
    /// </summary>
    public readonly EnumImpactEtDependanceTypeItemResume ItemType;

    /// <summary>
    /// Initializes a new instance of the <see cref="ImpactItemViewModel" /> class.
    /// </summary>
    /// <param name="page">Page concernée</param>
    /// <param name="typeItem">Type item</param>
    public ImpactItemViewModel(DiagramViewModel page, EnumImpactEtDependanceTypeItemResume typeItem)
    {
        m_pageConcernee = page;
        ItemType = typeItem;
        Nombre = 0;
        m_traductionItems = new List<string>();
        m_items = new List<string>();
        // Starts in the loading state, and the count starts at zero so no detail can be opened
        // yet.
        IsChargementItemEnCours = true;
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is chargement item en cours.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is chargement item en cours; otherwise, <c>false</c>.
    /// </value>
    public bool IsChargementItemEnCours
    {
        get { return m_isChargementItemEnCours; }
        set
        {
            m_isChargementItemEnCours = value;
            OnPropertyChanged(s_nomIsChargementItemEnCours);
        }
    }

    /// <summary>
    /// Gets the type item traduction.
    /// </summary>
    /// <value>
    /// The type item traduction.
    /// </value>
    public string TypeItemTraduction
    {
        get
        {
            string typeTraduction;
            // Only the generated external file type adds the period text and the maximum file size
            // to its label.
            if (ItemType is EnumImpactEtDependanceTypeItemResume.FichierExterneGenere)
            {
                //Taille max
                typeTraduction = ImpactEtDependancesHelper.Traduction(ItemType) + $" {Traduction.rs_Depuis1Mois} {SUtilitaire.STailleMaxFichier}";
            }
            else
            {
                typeTraduction = ImpactEtDependancesHelper.Traduction(ItemType);
            }
            return typeTraduction;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is detail possible.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is detail possible; otherwise, <c>false</c>.
    /// </value>
    public bool IsDetailPossible
    {
        // Detail also needs a positive count, so an item type that supports detail is still closed
        // at zero.
        get { return ItemType.IsDetailPossible() && Nombre > 0; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is visible
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
    /// </value>
    public bool IsVisible
    {
        // Visible when the type is an impact and the page shows impacts, or when it is a
        // dependency and the page shows dependencies. A type that is neither is never visible.
        get { return (ItemType.IsImpact() && m_pageConcernee.IsAfficherImpacts) || (ItemType.IsDependance() && m_pageConcernee.IsAfficherDependances); }
    }

    /// <summary>
    /// Champ nombre.
    /// </summary>
    private int m_nombre;

    /// <summary>
    /// Gets the nombre.
    /// </summary>
    /// <value>
    /// The nombre.
    /// </value>
    public int Nombre
    {
        get { return m_nombre; }
        // Raises a change for IsDetailPossible as well, since that property depends on the count;
        // removing it would leave the detail state stale in the UI.
        private set
        {
            m_nombre = value;
            OnPropertyChanged(s_nomNombre);
            OnPropertyChanged(s_nomIsDetailPossible);
        }
    }

    #region Command
    /// <summary>
    /// The ouvrir detail command
    /// </summary>
    private ICommand? m_ouvrirDetailCommand;

    /// <summary>
    /// Gets the ouvrir detail command
    /// </summary>
    public ICommand OuvrirDetailCommand
    {
        // Created once on first access, so the UI keeps one command instance.
        get { return m_ouvrirDetailCommand ?? (m_ouvrirDetailCommand = new DelegateCommand(OuvrirDetail, CanOuvrirDetail)); }
    }
    #endregion
}
