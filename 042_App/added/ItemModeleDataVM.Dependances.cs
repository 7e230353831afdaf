using MyKernel.BI.BI.Classe;

namespace MyData.RUI.VueModele
{
    public partial class ItemModeleDataVM
    {
        private DependanceChecker _DependanceChecker;

        /// <summary>
        /// Tells the models that read this one of its joins' changes.
        /// </summary>
        internal DependanceChecker DependanceChecker => _DependanceChecker ??= new DependanceChecker(_ProjetDataDC);
    }

    /// <summary>
    /// A join added to a model, or taken from it, changes what the models reading it receive: they check their rules
    /// and their hierarchy again.
    /// </summary>
    internal sealed class DependanceChecker
    {
        private readonly ProjetDataDC _ProjetDataDC;

        internal DependanceChecker(ProjetDataDC projetDataDC) => _ProjetDataDC = projetDataDC;

        internal void SignalerAjoutableDependant(ItemModeleDataVM item, Jointure jointure) => _ProjetDataDC.MettreAJourModelesUtilisant(item);

        internal void SignalerSupprimableDependant(ItemModeleDataVM item, Jointure jointure) => _ProjetDataDC.MettreAJourModelesUtilisant(item);
    }
}
