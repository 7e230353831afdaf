/*
 * Undoable removal of one indicator from a field's indicator sort. When the list holds a single
 * item, Do replaces the whole sort with an ascending alphanumeric sort and turns the podium off,
 * keeping the old sort object. Otherwise only the item leaves the list, and UnDo reinserts it at
 * its old index. UnDo also restores the podium flag captured at construction.
 */
using System.Collections.Generic;
using MyBuilder.RUI.VueModele;
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class RemoveTriIndicateurUndo : UndoRedoBase
{
    #region Fields

    private readonly ItemTriIndicateur m_ItemIndicateur;
    private readonly List<ItemTriIndicateur> m_Indicateurs;
    private readonly ChampReportVM m_Champ;
    /// <summary>
    /// This is set only by a Do that replaced the whole sort, and cleared by the matching UnDo.
    /// UnDo uses it to choose which change to reverse.
    /// </summary>
    private TriSurIndicateur m_TriIndicateur;
    private readonly int m_IndexOld;
    private readonly bool m_IsPodiumOld;

    #endregion Fields

    #region Constructors

    public RemoveTriIndicateurUndo(ChampReportVM champ, ItemTriIndicateur itemIndicateur, List<ItemTriIndicateur> indicateurs)
    {
        this.m_ItemIndicateur = itemIndicateur;
        this.m_Indicateurs = indicateurs;
        // The index is captured before any removal. IndexOf gives -1 if the item is not in the
        // list.
        this.m_IndexOld = indicateurs.IndexOf(itemIndicateur);

        this.m_Champ = champ;
        this.m_TriIndicateur = null;
        this.m_IsPodiumOld = champ.IsPodium;
    }

    #endregion Constructors

    #region Methods

    protected override void InternalDo()
    {
        // With one item left, the list itself is not emptied. The bound sort object is swapped out
        // instead.
        if (this.m_Indicateurs.Count == 1)
        {
            this.m_TriIndicateur = this.m_Champ.ObjetBinded.Tri as TriSurIndicateur;

            this.m_Champ.ObjetBinded.Tri = new MyKernel.BI.BI.Classe.TriAlphaNumerique(MyKernel.BI.BI.MyEnum.EnumTri.Croissant);
            // The sort view model is rebuilt after each change of the bound sort object, in both
            // Do and UnDo.
            this.m_Champ.InitialiserTriVM();
            this.m_Champ.IsPodium = false;
        }
        else
            this.m_Indicateurs.Remove(this.m_ItemIndicateur);
    }

    protected override void InternalUnDo()
    {
        if (this.m_TriIndicateur != null)
        {
            this.m_Champ.ObjetBinded.Tri = m_TriIndicateur;
            this.m_Champ.InitialiserTriVM();
            this.m_TriIndicateur = null;
        }
        else
            this.m_Indicateurs.Insert(this.m_IndexOld, this.m_ItemIndicateur);

        // The podium flag is restored in both branches, although only the single-item branch of Do
        // turned it off.
        this.m_Champ.IsPodium = this.m_IsPodiumOld;
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Format(Traduction.rs_SupprimerTriIndicateur, this.m_ItemIndicateur.Indicateur.Nom);
    }

    #endregion Methods
}
