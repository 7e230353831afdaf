/*
 * Base for a sub-filter view model that holds its parent property filter, set once at
 * construction.
 */
namespace MyKernel.RUI.VueModele
{
    public abstract class SousFiltreBaseVM : ProprieteVueModeleIsValideBase
    {
        protected readonly ProprieteFiltreBaseVM _Parent;
        protected SousFiltreBaseVM(ProprieteFiltreBaseVM parent)
        {
            _Parent = parent;
        }
        public ProprieteFiltreBaseVM Parent => _Parent;
    }
}
