/*
 * Undoable action that clears the line reference (ReferenceLigne) of chosen sub-total calculations
 * on a report field: cumulative, difference, percentage and rank. The constructor captures all
 * four current references, whatever the flags say. Each flag then decides whether Do sets that
 * reference to null and UnDo puts the captured one back. Both directions end with NotifierCalcul
 * so the field recalculates.
 */
using MyBuilder.Engine.Interface;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class ChampSousTotalResetUndo : UndoRedoBase
{
    #region Fields

    private readonly ChampReportVM m_Champ;
    private readonly IChampSousTotal m_ReferenceCumul;
    private readonly bool m_ModifReferenceCumul;
    private readonly IChampSousTotal m_ReferenceDifference;
    private readonly bool m_ModifReferenceDifference;
    private readonly IChampSousTotal m_ReferenceEvolutionPourcentuelle;
    private readonly bool m_ModifReferenceEvolutionPourcentuelle;
    private readonly IChampSousTotal m_ReferenceRang;
    private readonly bool m_ModifReferenceRang;

    #endregion Fields

    #region Constructors

    public ChampSousTotalResetUndo(ChampReportVM champ, bool modifReferenceCumul, bool modifReferenceEvo, bool modifReferenceDifference, bool modifReferenceRang)
    {
        // The references are read at construction, so the action must be built before the field
        // changes. UnDo restores these captured values, not whatever the field holds later.
        m_ReferenceCumul = champ.ObjetBinded.Cumul.ReferenceLigne;
        m_ReferenceDifference = champ.ObjetBinded.VariationDifference.ReferenceLigne;
        m_ReferenceEvolutionPourcentuelle = champ.ObjetBinded.Pourcentage.ReferenceLigne;
        m_ReferenceRang = champ.ObjetBinded.Rang.ReferenceLigne;
        this.m_Champ = champ;
        this.m_ModifReferenceCumul = modifReferenceCumul;
        this.m_ModifReferenceDifference = modifReferenceEvo;
        this.m_ModifReferenceEvolutionPourcentuelle = modifReferenceDifference;
        this.m_ModifReferenceRang = modifReferenceRang;
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Exécute la modification, roule le curseur sur l'action.
    /// </summary>
    protected override void InternalDo()
    {
        if (m_ModifReferenceCumul)
            m_Champ.ObjetBinded.Cumul.ReferenceLigne = null;

        if (m_ModifReferenceDifference)
            m_Champ.ObjetBinded.VariationDifference.ReferenceLigne = null;

        if (m_ModifReferenceEvolutionPourcentuelle)
            m_Champ.ObjetBinded.Pourcentage.ReferenceLigne = null;

        if (m_ModifReferenceRang)
            m_Champ.ObjetBinded.Rang.ReferenceLigne = null;

        // This runs even when no flag is set, so the field is always asked to recalculate after
        // Do.
        m_Champ.NotifierCalcul();
    }

    /// <summary>
    /// Annule la modification, roule le curseur en arrière de l'action.
    /// </summary>
    protected override void InternalUnDo()
    {
        if (m_ModifReferenceCumul)
            m_Champ.ObjetBinded.Cumul.ReferenceLigne = m_ReferenceCumul;

        if (m_ModifReferenceDifference)
            m_Champ.ObjetBinded.VariationDifference.ReferenceLigne = m_ReferenceDifference;

        if (m_ModifReferenceEvolutionPourcentuelle)
            m_Champ.ObjetBinded.Pourcentage.ReferenceLigne = m_ReferenceEvolutionPourcentuelle;

        if (m_ModifReferenceRang)
            m_Champ.ObjetBinded.Rang.ReferenceLigne = m_ReferenceRang;

        // The same notification follows UnDo, so values computed from the restored references are
        // refreshed.
        m_Champ.NotifierCalcul();
    }

    protected override bool InternalIsUtile()
    {
        // Returns true whatever the flags are, including when all four are false and Do changes
        // nothing.
        return true;
    }

    public override string GetLibelle()
    {
        // When several flags are set, each later check overwrites libelle, so rank wins over
        // percentage, then difference, then cumulative. For example, with the cumulative and rank
        // flags both set, the label uses rs_DuRang. With no flag set, an empty string is formatted
        // in.
        string libelle = string.Empty;
        if (m_ModifReferenceCumul)
            libelle = MyTranslation.FW.Traduction.rs_DuCumul;

        if (m_ModifReferenceDifference)
            libelle = m_Champ.ObjetBinded.IsDifference ? MyTranslation.FW.Traduction.rs_DeLaDifference : MyTranslation.FW.Traduction.rs_DeLaVariation;

        if (m_ModifReferenceEvolutionPourcentuelle)
            libelle = MyTranslation.FW.Traduction.rs_DuPourcentage;

        if (m_ModifReferenceRang)
            libelle = MyTranslation.FW.Traduction.rs_DuRang;

        return string.Format(Traduction.rs_ModificationReferencePourCalculDuChamp, libelle, m_Champ.Nom);
    }

    #endregion Methods
}
