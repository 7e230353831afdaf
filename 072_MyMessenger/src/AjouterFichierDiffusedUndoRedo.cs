/*
 * Records adding a broadcast file to a local-network broadcast so that the addition can be undone
 * and redone. Undo takes the file out of three places: the view-model file list, the bound model's
 * file list, and the rules of the broadcast selected in the construction view model. The post-do
 * step puts it back into the same three places. Both paths then re-verify the construction rules
 * and the broadcast rules, so that no rule keeps a state computed before the change.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using MyCore.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyMessenger.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Undo/Redo de l'ajout d'un fichier diffusé.
/// </summary>
internal sealed partial class AjouterFichierDiffusedUndoRedo : UndoRedoBase
{
    #region Attributs

    private readonly FichierDiffusedVM m_FichierDiffused;
    private readonly ObservableCollection<FichierDiffusedVM> m_ListeFichierDiffused;
    private readonly DiffusionReseauLocalVM m_DiffusionLocalVM;
    private bool m_IsModified;

    #endregion

    #region Constructeurs

    internal AjouterFichierDiffusedUndoRedo(FichierDiffusedVM fichierDiffused, ObservableCollection<FichierDiffusedVM> listeFichierDiffused, DiffusionReseauLocalVM diffusionLocalVM)
    {
        m_FichierDiffused = fichierDiffused;
        m_ListeFichierDiffused = listeFichierDiffused;
        m_DiffusionLocalVM = diffusionLocalVM;
        m_IsModified = diffusionLocalVM.GetDiffusionVM().IsModified;
    }

    #endregion

    #region Méthodes

    protected override void InternalDo()
    {
    }

    protected override void InternalUnDo()
    {
        m_ListeFichierDiffused.Remove(m_FichierDiffused);
        m_DiffusionLocalVM.ObjetBinded.ListeFichierDiffused.Remove(m_FichierDiffused.ObjetBinded);
        // The file's own rules are removed from the selected broadcast's rule list, so they no
        // longer take part in that broadcast's validation.
        ObservableCollectionHelper.Remove(m_DiffusionLocalVM.GetConstructionDiffusionVM().GetDiffusionSelectionnee().Regles, m_FichierDiffused.Regles);
        // Both rule lists are re-verified after the content has changed, the construction rules
        // first and then those of the broadcast.
        RegleHelper.Verifier(m_DiffusionLocalVM.GetConstructionDiffusionVM().Regles);
        RegleHelper.Verifier(m_DiffusionLocalVM.GetConstructionDiffusionVM().DiffusionVM.Regles);
    }

    protected override void InternalPostDo()
    {
        m_ListeFichierDiffused.Add(m_FichierDiffused);
        m_DiffusionLocalVM.ObjetBinded.ListeFichierDiffused.Add(m_FichierDiffused.ObjetBinded);
        EnumerableHelper.AddRange(m_DiffusionLocalVM.GetConstructionDiffusionVM().GetDiffusionSelectionnee().Regles, m_FichierDiffused.Regles);
        RegleHelper.Verifier(m_DiffusionLocalVM.GetConstructionDiffusionVM().Regles);
        RegleHelper.Verifier(m_DiffusionLocalVM.GetConstructionDiffusionVM().DiffusionVM.Regles);

        // The container rule is re-checked on a thread-pool task only when it currently fails, and
        // this method returns without waiting for that check.
        if (!m_FichierDiffused.RegleClasseurContientElementInside.IsRespected)
            Task.Run(() => ReverifierRegleClasseur());
    }

    private void ReverifierRegleClasseur() => m_FichierDiffused.RegleClasseurContientElementInside.Verifier();

    protected override bool InternalIsUtile()
    {
        // The action is reported as useful unconditionally.
        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_AjouterUnFichierDiffuser;
    }

    #endregion
}
