/*
 * Wraps a text value whose name is fixed at construction and exposed read-only through the Nom
 * override.
 */
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
    public class ValeurTexteVM : NommableValeurBaseVM
    {
        #region Constructeurs

        public ValeurTexteVM(string nom, ISelecteur selecteur) : base(selecteur)
        {
            _Nom = nom;
        }

        #endregion


        #region Proprietes

        /// <summary>
        /// Protected so the editable subclass can overwrite it.
        /// </summary>
        protected string _Nom;
        public override string Nom => _Nom;

        #endregion
    }
}
