/*
 * Adds a no-op OnFermer for IVueModeleBaseDC; subclasses override it to react when the Cancel
 * command closes the dialog.
 */
using GalroVik.FW;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
    public abstract class ProprieteVueModeleIsValideBaseDC : ProprieteVueModeleIsValideBase, IVueModeleBaseDC
    {
        protected ProprieteVueModeleIsValideBaseDC()
        {
        }
        #region IVueModeleBaseDC
        public virtual void OnFermer()
        {
        }
        #endregion IVueModeleBaseDC

    }
}
