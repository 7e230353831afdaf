using GalroVik.FW.Classe;
using MyBuilder.BI.BI.Classe;

internal sealed partial class ComplementUndoRedo
{
    /// <summary>
    /// The complement, changed or restored, is saved with its source's configuration.
    /// </summary>
    private void EnvoyerConfiguration()
    {
        var retour = m_ManagerProjetBuilderBase.EnregistrerComplementModele(m_SourceBase, m_ComplementModele.ObjetBinded, m_SourceBase is SourceLocale sourceLocale && sourceLocale.IsInstanceEnCours());
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour, string.Empty);
        }
    }
}
