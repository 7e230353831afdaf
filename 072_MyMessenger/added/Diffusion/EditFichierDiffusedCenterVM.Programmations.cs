using MyMessenger.RUI.VueModele;

internal sealed partial class EditFichierDiffusedCenterVM
{
    private sealed partial class ProgrammationPredicateCache
    {
        /// <summary>
        /// The program sends the job.
        /// </summary>
        internal bool IsPlanifiee(ProgrammationDiffusionVM programmation) => programmation.IsActif;
    }
}
