/*
 * Applies edits from a configuration view model to a broadcast file as an undoable action built on
 * ModifyFichierDiffusedAction. The edits cover the version number, the number of kept updates, the
 * version description and the attached file name. The constructor sets a flag on the construction
 * view model when any of its schedulings is planned. It also passes the first file of the local
 * broadcast, with its version-number and description properties, to AjouterPropertyChanged. Do
 * writes the four values and then runs the base step. The action counts as useful when the base
 * says so or when any of the four values differs.
 */
using System;
using System.Linq;
using App.Search;
using MyKernel.BI.BI.Classe;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Action de modification d'un fichier diffusé (version, description et nom du fichier).
/// </summary>
internal sealed partial class EditFichierDiffusedCenterVM : ModifyFichierDiffusedAction
{
    #region Attributs

    private readonly DiffusedFileVM m_FichierDiffused;
    private readonly ConfigurationFichierDiffusedCenterBEVM m_Configuration;

    #endregion

    #region Constructeurs

    public EditFichierDiffusedCenterVM(ConfigurationFichierDiffusedCenterBEVM configuration,
        ConfigurationServeur configurationServeur,
        DiffusionReseauLocalVM diffusionLocalVM,
        string identifiant)
        : base(configuration, configurationServeur, diffusionLocalVM, identifiant)
    {
        m_FichierDiffused = configuration.GetConfigurationFichier();
        m_Configuration = configuration;

        // The predicate is taken from the cache instance once and then kept in a static field.
        // This constructor can set the flag to true but never clears it.
        if (diffusionLocalVM.GetConstructionDiffusionVM().Programmations.Any(ProgrammationPredicateCache.cachedPredicate ?? (ProgrammationPredicateCache.cachedPredicate = ProgrammationPredicateCache.Instance.IsPlanifiee)))
            diffusionLocalVM.GetConstructionDiffusionVM().IsPlannifierEnvoiDansProgrammationUndoRedo = true;

        // The cast goes through object. If the first element is not a DiffusedFileVM, it throws
        // InvalidCastException.
        DiffusedFileVM premierFichier = (DiffusedFileVM)(object)diffusionLocalVM.ListeFichierDiffused.FirstOrDefault();
        // When the broadcast has no files, construction stops here and no property is registered.
        if (premierFichier == null)
            return;

        AjouterPropertyChanged(premierFichier, DiffusedFileVM.NumeroVersionProperty);
        AjouterPropertyChanged(premierFichier, DiffusedFileVM.DescriptionVersionProperty);
    }

    #endregion

    #region Méthodes

    protected override void InternalDo()
    {
        m_FichierDiffused.NumeroVersion = m_Configuration.NumeroVersion;
        m_FichierDiffused.ObjetBinded.NombreMisesAJourConserved = m_Configuration.NombreMisesAJourConserved;
        m_FichierDiffused.DescriptionVersion = m_Configuration.DescriptionVersion;
        ((FichierDiffused)m_FichierDiffused.ObjetBinded).NomDuFichier = m_Configuration.ConfigurationFichierOrigine.NomFichierJoint;
        // The base step runs only after all four values have been written.
        base.InternalDo();
    }

    protected override bool InternalIsUtile()
    {
        // The comparison uses the bound model. For example, with an identical version and
        // description but a different attached file name, the action is still useful.
        return base.InternalIsUtile()
            || m_FichierDiffused.ObjetBinded.NumeroVersion != m_Configuration.NumeroVersion
            || m_FichierDiffused.ObjetBinded.NombreMisesAJourConserved != m_Configuration.NombreMisesAJourConserved
            || m_FichierDiffused.ObjetBinded.DescriptionVersion != m_Configuration.DescriptionVersion
            || ((FichierDiffused)m_FichierDiffused.ObjetBinded).NomDuFichier != m_Configuration.ConfigurationFichierOrigine.NomFichierJoint;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_ModifierFichierDiffuser;
    }

    #endregion

    [Serializable]
    private sealed partial class ProgrammationPredicateCache
    {
        /// <summary>
        /// This is null until the first constructor call stores Instance.IsPlanifiee here.
        /// </summary>
        public static Func<ProgrammationDiffusionVM, bool> cachedPredicate;
        public static readonly ProgrammationPredicateCache Instance = new ProgrammationPredicateCache();
    }
}
