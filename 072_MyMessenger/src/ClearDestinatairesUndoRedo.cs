/*
 * Records clearing a broadcast's recipients, keeping the previous list that the caller passes in.
 * Do empties both the view-model collection and the bound model. Undo adds the saved recipients
 * back to both, handing each one's UtilisateurBaseHeritage to the model.
 */
using System.Collections.Generic;
using MyCore.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyMessenger.RUI.VueModele;
using MyMessenger.RUI.VueModele.Interface;

/// <summary>
/// Undo/Redo du vidage des destinataires d'une diffusion.
/// </summary>
internal sealed class ClearDestinatairesUndoRedo : UndoRedoBase
{
    #region Attributs

    private readonly ConstructionDiffusionVM m_ConstructionDiffusionVM;
    /// <summary>
    /// This is held by reference, not copied, so any change the caller makes to this list later
    /// will also change what undo restores.
    /// </summary>
    private readonly List<IDestinataireDiffusion> m_AnciensDestinataires;

    #endregion

    #region Constructeurs

    public ClearDestinatairesUndoRedo(ConstructionDiffusionVM constructionDiffusionVM, List<IDestinataireDiffusion> anciensDestinataires)
    {
        m_ConstructionDiffusionVM = constructionDiffusionVM;
        m_AnciensDestinataires = anciensDestinataires;
    }

    #endregion

    #region Méthodes

    protected override void InternalDo()
    {
        // The view collection and the model are both cleared so that they stay in step.
        m_ConstructionDiffusionVM.Destinataires.Clear();
        m_ConstructionDiffusionVM.ObjetBinded.NettoyerDestinataires();
    }

    protected override void InternalUnDo()
    {
        EnumerableHelper.AddRange(m_ConstructionDiffusionVM.Destinataires, m_AnciensDestinataires);
        foreach (IDestinataireDiffusion destinataire in m_AnciensDestinataires)
        {
            m_ConstructionDiffusionVM.ObjetBinded.AjouterDestinataire(destinataire.UtilisateurBaseHeritage);
        }
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        // This action supplies an empty label.
        return string.Empty;
    }

    #endregion
}
