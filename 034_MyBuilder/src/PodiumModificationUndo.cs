/*
 * Undoable action that applies a new set of podium properties (ProprietePodiumDC) to a report
 * field and can restore the previous ones. The constructor captures the field's podium flag, its
 * indicator, its sort type and its top, other and bottom settings. When the sort is by indicator,
 * it also captures the podium indicator's position and direction in the sort list. Three
 * sub-actions carry the format changes for the top, other and bottom parts. Do copies in the new
 * values and, for a podium, forces an indicator sort with the chosen indicator first. UnDo writes
 * the captured state back, and after either direction the report's rules are verified again.
 */
using System.Linq;
using MyBuilder.Engine.Interface;
using MyBuilder.RUI.VueModele;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class PodiumModificationUndo : UndoRedoBase
{
    #region Fields

    private readonly ProprietePodiumDC m_Nouvelle;
    private readonly ReportVM m_Report;
    private readonly ChampReportVM m_Champ;

    /// <summary>
    /// The fields from here down hold the state before the change. UnDo writes them back, and
    /// InternalIsUtile compares them with the new values.
    /// </summary>
    private readonly bool m_IsPodium;
    private readonly IChampIndicateur m_Indicateur;
    private readonly bool m_IsCroissant;
    /// <summary>
    /// This is the podium indicator's position in the indicator sort list. It is 0 when the
    /// indicator is not found, and also, by default, when the sort is not by indicator or the list
    /// is empty.
    /// </summary>
    private readonly int m_IndexIndicateur;
    private readonly MyKernel.BI.BI.MyEnum.EnumTri m_TypeTri;
    private readonly bool m_IsParLeHaut;
    private readonly MyBuilder.Engine.MyEnum.EnumPodium m_TypePodiumHaut;
    private readonly string m_ValeurHaut;
    private readonly bool m_IsAutre;
    private readonly MyBuilder.Engine.MyEnum.EnumRegroupement m_TypeRegroupementAutre;
    private readonly string m_LibelleAutre;
    private readonly bool m_IsParLeBas;
    private readonly MyBuilder.Engine.MyEnum.EnumPodium m_TypePodiumBas;
    private readonly string m_ValeurBasse;

    #endregion Fields

    #region Constructors

    public PodiumModificationUndo(ProprietePodiumDC nouvelle, ReportVM report)
    {
        this.m_Nouvelle = nouvelle;
        this.m_Report = report;
        this.m_Champ = nouvelle.GetChampReport();

        this.m_IsPodium = this.m_Champ.IsPodium;
        this.m_Indicateur = this.m_Champ.ObjetBinded.Podium.Indicateur;

        if (this.m_Indicateur != null)
        {
            if (this.m_Champ.ObjetBinded.Tri.TypeTri == MyKernel.BI.BI.MyEnum.EnumTri.Indicateur)
            {
                // The cast assumes that a sort type of Indicateur means the bound sort is a
                // TriSurIndicateur.
                TriSurIndicateur tri = this.m_Champ.ObjetBinded.Tri as TriSurIndicateur;
                if (tri.Indicateurs.Any())
                {
                    // Identifiers are matched ignoring case. For example, an indicator stored
                    // third in the list gives m_IndexIndicateur 2, along with its own direction.
                    var item = tri.Indicateurs.FirstOrDefault(x => string.Equals(x.Indicateur.Identifiant, this.m_Indicateur.Identifiant, System.StringComparison.OrdinalIgnoreCase));
                    if (item != null)
                    {
                        this.m_IndexIndicateur = tri.Indicateurs.IndexOf(item);
                        this.m_IsCroissant = item.IsTriCroissant;
                    }
                    else
                    {
                        // When the indicator is missing from a non-empty list, the defaults are
                        // first place and ascending. If the list is empty, neither field is
                        // assigned, so they keep 0 and false.
                        this.m_IndexIndicateur = 0;
                        this.m_IsCroissant = true;
                    }
                }
            }
        }

        // The sort type is captured through the view model, and UnDo compares against and restores
        // the same property.
        this.m_TypeTri = this.m_Champ.TypeTri;
        this.m_IsParLeHaut = this.m_Champ.ObjetBinded.Podium.IsParLeHaut;
        this.m_TypePodiumHaut = this.m_Champ.ObjetBinded.Podium.TypePodiumHaut;
        this.m_ValeurHaut = this.m_Champ.ObjetBinded.Podium.ValeurHaut;

        this.m_IsAutre = this.m_Champ.ObjetBinded.Podium.IsAutre;
        this.m_TypeRegroupementAutre = this.m_Champ.ObjetBinded.Podium.TypeRegroupementAutre;
        this.m_LibelleAutre = this.m_Champ.ObjetBinded.Podium.LibelleAutre;

        this.m_IsParLeBas = this.m_Champ.ObjetBinded.Podium.IsParLeBas;
        this.m_TypePodiumBas = this.m_Champ.ObjetBinded.Podium.TypePodiumBas;
        this.m_ValeurBasse = this.m_Champ.ObjetBinded.Podium.ValeurBasse;

        // pire des cas 4 Undo
        base.AddSousAction(nouvelle.FormatParLeHaut.CreerUndoRedoPourModification());
        // Each format (top, other, bottom) supplies its own modification action, which is added as
        // a sub-action of this one.
        base.AddSousAction(nouvelle.FormatAutre.CreerUndoRedoPourModification());
        base.AddSousAction(nouvelle.FormatParLeBas.CreerUndoRedoPourModification());
    }

    #endregion Constructors

    #region Methods

    protected override void InternalDo()
    {
        // The podium flag is set first, because the sort step at the end tests m_Champ.IsPodium,
        // which by then holds the new value.
        this.m_Champ.IsPodium = this.m_Nouvelle.IsPodium;

        // Turning the podium off clears the indicator. Turning it on copies the chosen indicator's
        // bound object, or null when none is chosen.
        if(this.m_Nouvelle.IsPodium)
            this.m_Champ.ObjetBinded.Podium.Indicateur = this.m_Nouvelle.Indicateur?.ObjetBinded;
        else
            this.m_Champ.ObjetBinded.Podium.Indicateur = null;

        this.m_Champ.ObjetBinded.Podium.IsParLeHaut = this.m_Nouvelle.IsParLeHaut;
        this.m_Champ.ObjetBinded.Podium.TypePodiumHaut = this.m_Nouvelle.TypePodiumHaut.Item;
        this.m_Champ.ObjetBinded.Podium.ValeurHaut = this.m_Nouvelle.ValeurHaut;

        this.m_Champ.ObjetBinded.Podium.IsAutre = this.m_Nouvelle.IsAutre;
        this.m_Champ.ObjetBinded.Podium.TypeRegroupementAutre = this.m_Nouvelle.TypeRegroupementAutre;
        this.m_Champ.ObjetBinded.Podium.LibelleAutre = this.m_Nouvelle.LibelleAutre;

        this.m_Champ.ObjetBinded.Podium.IsParLeBas = this.m_Nouvelle.IsParLeBas;
        this.m_Champ.ObjetBinded.Podium.TypePodiumBas = this.m_Nouvelle.TypePodiumBas.Item;
        this.m_Champ.ObjetBinded.Podium.ValeurBasse = this.m_Nouvelle.ValeurBas;

        if (this.m_Champ.IsPodium)
        {
            // A podium always sorts by indicator, so the sort type is switched when it differs.
            if (this.m_Champ.TypeTri != MyKernel.BI.BI.MyEnum.EnumTri.Indicateur)
                this.m_Champ.TypeTri = MyKernel.BI.BI.MyEnum.EnumTri.Indicateur;

            if (this.m_Champ.ObjetBinded.Podium.Indicateur != null)
            {
                // Here the sort is read through TriVM.TriBase, while the constructor and UnDo read
                // ObjetBinded.Tri.
                TriSurIndicateur tri = this.m_Champ.TriVM.TriBase as TriSurIndicateur;

                // An empty indicator list is first filled with the report fields whose aggregated
                // type is numeric.
                if (!tri.Indicateurs.Any())
                    tri.CreerTriIndicateurs(this.m_Report.GetChampsReport(true, false, true).Select(champ => champ.ObjetBinded).Where(champ => champ.TypeAvecAgregation.IsNumerique()));

                if (tri.Indicateurs.Any())
                {
                    ItemTriIndicateur item = tri.Indicateurs.FirstOrDefault(x => string.Equals(x.Indicateur.Identifiant, this.m_Champ.ObjetBinded.Podium.Indicateur.Identifiant, System.StringComparison.OrdinalIgnoreCase));

                    if (item != null)
                    {
                        // The podium indicator moves to the head of the list and takes the new
                        // direction. For example, [A, B, C] with a podium on C becomes [C, A, B].
                        // If the indicator is absent, the order is left unchanged.
                        tri.Indicateurs.Remove(item);
                        tri.Indicateurs.Insert(0, item);
                        item.IsTriCroissant = this.m_Nouvelle.IsCroissant;
                    }
                }
            }
        }
    }

    protected override void InternalUnDo()
    {
        this.m_Champ.IsPodium = this.m_IsPodium;

        // The podium flag and the sort type are restored before the indicator order is put back.
        if (this.m_Champ.TypeTri != this.m_TypeTri)
            this.m_Champ.TypeTri = this.m_TypeTri;

        this.m_Champ.ObjetBinded.Podium.Indicateur = m_Indicateur;

        if (this.m_IsPodium)
        {
            // The indicator order is restored only if the podium was on.
            if (m_Indicateur != null)
            {
                // This cast is null-checked, unlike the ones in the constructor and in Do.
                TriSurIndicateur tri = this.m_Champ.ObjetBinded.Tri as TriSurIndicateur;

                if (tri != null && tri.Indicateurs.Any())
                {
                    // The saved indicator is skipped if it is no longer in the list. As in do,
                    // this match ignores case.
                    var item = tri.Indicateurs.FirstOrDefault(x => string.Equals(x.Indicateur.Identifiant, m_Indicateur.Identifiant, System.StringComparison.OrdinalIgnoreCase));
                    if (item != null)
                    {
                        tri.Indicateurs.Remove(item);
                        // The item is reinserted at its captured index, so C moved to the front
                        // from index 2 goes back to index 2, giving [A, B, C]. Insert throws if
                        // that index exceeds the list count after removal.
                        tri.Indicateurs.Insert(this.m_IndexIndicateur, item);
                        item.IsTriCroissant = this.m_IsCroissant;
                    }
                }
            }
        }

        // The top, other and bottom settings are restored in every case, whether or not the podium
        // was on.
        this.m_Champ.ObjetBinded.Podium.IsParLeHaut = this.m_IsParLeHaut;
        this.m_Champ.ObjetBinded.Podium.TypePodiumHaut = this.m_TypePodiumHaut;
        this.m_Champ.ObjetBinded.Podium.ValeurHaut = this.m_ValeurHaut;

        this.m_Champ.ObjetBinded.Podium.IsAutre = this.m_IsAutre;
        this.m_Champ.ObjetBinded.Podium.TypeRegroupementAutre = this.m_TypeRegroupementAutre;
        this.m_Champ.ObjetBinded.Podium.LibelleAutre = this.m_LibelleAutre;

        this.m_Champ.ObjetBinded.Podium.IsParLeBas = this.m_IsParLeBas;
        this.m_Champ.ObjetBinded.Podium.TypePodiumBas = this.m_TypePodiumBas;
        this.m_Champ.ObjetBinded.Podium.ValeurBasse = this.m_ValeurBasse;
    }

    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        // The base post step runs first, and then the report's rules are verified against the new
        // state.
        this.m_Report.GetReportKiRules().Verifier();
    }

    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        // Undoing is followed by the same verification, so the rules reflect the restored podium.
        this.m_Report.GetReportKiRules().Verifier();
    }

    protected override bool InternalIsUtile()
    {
        // Each saved value is compared with the new one in turn, and the first difference reports
        // the action as useful.
        if (m_IsPodium != this.m_Nouvelle.IsPodium)
            return true;

        if (this.m_Nouvelle.IsPodium)
        {
            // The indicator counts only when the new state is a podium. The comparison ignores
            // case, and two null identifiers count as equal.
            if (!string.Equals(this.m_Indicateur?.Identifiant, this.m_Nouvelle.Indicateur?.Identifiant, System.StringComparison.OrdinalIgnoreCase))
                return true;
        }

        // The direction is compared even when the constructor did not read it from the sort, in
        // which case m_IsCroissant still holds false.
        if (m_IsCroissant != m_Nouvelle.IsCroissant)
            return true;

        if (this.m_IsParLeHaut != this.m_Nouvelle.IsParLeHaut)
            return true;
        if (this.m_TypePodiumHaut != this.m_Nouvelle.TypePodiumHaut.Item)
            return true;
        // Strings are compared by value with ==.
        if (this.m_ValeurHaut != this.m_Nouvelle.ValeurHaut)
            return true;

        if (this.m_IsAutre != this.m_Nouvelle.IsAutre)
            return true;
        if (this.m_TypeRegroupementAutre != this.m_Nouvelle.TypeRegroupementAutre)
            return true;
        if (this.m_LibelleAutre != this.m_Nouvelle.LibelleAutre)
            return true;
        if (this.m_LibelleAutre != this.m_Nouvelle.LibelleAutre)
            return true;

        if (this.m_IsParLeBas != this.m_Nouvelle.IsParLeBas)
            return true;
        if (this.m_TypePodiumBas != this.m_Nouvelle.TypePodiumBas.Item)
            return true;
        if (this.m_ValeurBasse != this.m_Nouvelle.ValeurBas)
            return true;
        return false;
    }

    public override string GetLibelle()
    {
        // The label names the modified field.
        return string.Format(Traduction.rs_ModificationPodiumChamp0, this.m_Champ.Nom);
    }

    #endregion Methods
}
