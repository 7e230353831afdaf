using MyMessenger.RUI.VueModele;

internal sealed partial class DeplacerDiffusionUndoRedo
{
    /// <summary>
    /// Moves the diffusion from its origin folder to the destination (back when undoing); a null
    /// folder is the project's top level. The lists of the diffusions follow their view models.
    /// </summary>
    private void Deplacer(bool isRetour)
    {
        var depart = isRetour ? m_GroupeDestination : m_GroupeOrigine;
        var arrivee = isRetour ? m_GroupeOrigine : m_GroupeDestination;
        MyObservableDiffusionCollection listeDepart = depart?.Liste ?? m_Projet.Diffusions;
        MyObservableDiffusionCollection listeArrivee = arrivee?.Liste ?? m_Projet.Diffusions;
        listeDepart.Remove(m_Diffusion);
        listeArrivee.Add(m_Diffusion);
        m_Diffusion.SetParent(arrivee!);
        m_Diffusion.ObjetBinded.Parent = arrivee?.ObjetBinded!;
    }
}
