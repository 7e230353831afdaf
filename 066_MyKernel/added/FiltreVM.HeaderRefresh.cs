namespace MyKernel.RUI.VueModele
{
    public partial class FiltreVM
    {
        /// <summary>
        /// The owner's filter lists changed: the filter shows its header again and checks its rules.
        /// </summary>
        public void UpdateListesFiltres()
        {
            MettreAJoutEntete();
            VerifierReglesEtAvertissements();
        }

        /// <summary>
        /// The formulas were rewritten: the filter's header is read again from the filter it stands for.
        /// </summary>
        public void AnnulerModifFiltreSortie() => MettreAJoutEntete();
    }
}
