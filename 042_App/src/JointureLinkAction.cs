using GalroVik.RUI.FW;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.Vue;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System.Diagnostics.CodeAnalysis;
using MyData.RUI.Commande;
using MyData.RUI.UndoRedo;
using MyData.RUI.UndoRedo.ActionCompose;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.BI.BI.Version;
using MyCore.FW.Helper;

/// <summary>
/// Action pour supprimer une jointure
/// </summary>
internal sealed class JointureLinkAction : UndoRedoBase
{
    #region Champs

    private readonly JointureVM m_data;
    private readonly ConstructionModeleVM m_destination;

    #endregion Champs

    #region Constructeurs

    /// <summary>
    /// Initialise une nouvelle instance de la classe <see cref="JointureLinkAction"/> class.
    /// </summary>
    /// <param name="data">Donnees de l'evenement.</param>
    /// <param name="destination">Destination.</param>
    public JointureLinkAction(JointureVM data, ConstructionModeleVM destination)
    {
        m_data = data;
        m_destination = destination;
    }

    #endregion Constructeurs

    #region Methodes

    /// <summary>
    /// Applique les donnees.
    /// </summary>
    protected override void InternalDo()
    {
        // Virtual links and joins are kept in separate lists on both the view model and the bound
        // model; the same flag picks the list in do and undo.
        if (m_data.IsLienVirtuel)
        {
            // The view-model list and the bound model change together so that they stay in step.
            m_destination.LiensVirtuels.Remove(m_data);
            m_destination.ObjetBinded.RetirerLienVirtuel(m_data.ObjetBinded);
        }
        else
        {
            m_destination.Jointures.Remove(m_data);
            m_destination.ObjetBinded.RetirerJointure(m_data.ObjetBinded);
        }

        // Refreshed after the change in both directions, so operands reflect the current links.
        m_destination.ActualiserJointures();
    }

    /// <summary>
    /// Applique l'ancienne valeur du changement.
    /// </summary>
    protected override void InternalUnDo()
    {
        if (m_data.IsLienVirtuel)
        {
            m_destination.LiensVirtuels.Add(m_data);
            m_destination.ObjetBinded.AjouterLienVirtuel(m_data.ObjetBinded);
        }
        else
        {
            // Undo appends at the end, so the restored join may not return to its former position
            // in the list.
            m_destination.Jointures.Add(m_data);
            m_destination.ObjetBinded.AjouterJointure(m_data.ObjetBinded);
        }

        m_destination.ActualiserJointures();
    }

    /// <summary>
    /// Indicates if the evenement is useful (will modify something).
    /// </summary>
    /// <returns>boolean.</returns>
    protected override bool InternalIsUtile()
    {
        // Always useful: every do removes an item.
        return true;
    }

    /// <summary>
    /// Gets the titre de l'evenement.
    /// </summary>
    /// <returns>titre.</returns>
    public override string GetLibelle()
    {
        return string.Empty;
    }
    #endregion Methodes
}
