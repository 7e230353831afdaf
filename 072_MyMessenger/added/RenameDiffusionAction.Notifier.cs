internal sealed partial class RenameDiffusionAction
{
    /// <summary>
    /// The renamed diffusion is marked modified and the project's list shows the new name.
    /// </summary>
    private void NotifierChangementNom()
    {
        if (m_ObjetVM is MyMessenger.RUI.VueModele.MyDiffusionVM.DiffusionVM diffusion)
        {
            diffusion.IsModified = true;
        }
        m_ProjetMessengerDC.RafraichirDiffusions();
    }
}
