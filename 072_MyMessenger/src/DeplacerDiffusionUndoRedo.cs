/*
 * Records moving a broadcast, or a folder of broadcasts, from its current parent group to a
 * destination group. Do tells the user that the move needs a save, calls Deplacer with false and
 * refreshes the project's broadcasts. Undo first runs the project's save command and then calls
 * Deplacer with true. The origin group is read when the action is built.
 */
using GalroVik.FW.Classe;
using MyKernel.RUI.UndoRedo;
using MyMessenger.BI.BI.Classe;
using MyMessenger.RUI.VueModele;
using MyMessenger.RUI.VueModele.Interface;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using MyTranslation.FW;

/// <summary>
/// Undo/Redo du déplacement d'une diffusion ou d'un dossier de diffusions.
/// </summary>
internal sealed partial class DeplacerDiffusionUndoRedo : UndoRedoBase
{
    #region Attributs

    private readonly IDiffusionBaseVM<DiffusionBase> m_Diffusion;
    private readonly DiffusionGroupeVM m_GroupeDestination;
    private readonly ProjetMessengerDC m_Projet;
    private readonly DiffusionGroupeVM m_GroupeOrigine;

    #endregion

    #region Constructeurs

    public DeplacerDiffusionUndoRedo(IDiffusionBaseVM<DiffusionBase> diffusion, DiffusionGroupeVM groupeDestination, ProjetMessengerDC projet)
    {
        m_Diffusion = diffusion;
        m_GroupeDestination = groupeDestination;
        m_Projet = projet;
        // The origin comes from Parent at construction time, so the action has to be created
        // before the item is moved.
        m_GroupeOrigine = m_Diffusion.Parent;
    }

    #endregion

    #region Méthodes

    protected override void InternalDo()
    {
        Prompt.ShowInformation(string.Format(Traduction.rs_DeplacementDiffusionXNecessiteSauver, m_Diffusion.Nom));
        Deplacer(false);
        m_Projet.RafraichirDiffusions();
    }

    protected override void InternalUnDo()
    {
        // The save command runs with a null parameter before the item is moved back.
        m_Projet.MessengerDC.EnregistrerProjet.Execute(null);
        Deplacer(true);
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        string libelle;
        // A folder (DiffusionGroupeVM) gets the folder wording, and any other item gets the
        // broadcast wording.
        if (m_Diffusion is DiffusionGroupeVM)
            libelle = string.Format(Traduction.rs_DeplacerLeDossierX, m_Diffusion.Nom);
        else
            libelle = string.Format(Traduction.rs_DeplacerLaDiffusionX, m_Diffusion.Nom);
        return libelle;
    }

    #endregion
}
