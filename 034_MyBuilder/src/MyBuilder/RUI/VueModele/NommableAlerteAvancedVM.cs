/*
 * Wraps an EnumAlerteAvanced value with an image name, a category name, a translation function and
 * a selector, and hands them all to NommableCategorieEtImageValeurVM.
 */
using System;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.RUI.VueModele
{
    public sealed class NommableAlerteAvancedVM : NommableCategorieEtImageValeurVM<EnumAlerteAvanced>
    {
        #region Constructeur
        internal NommableAlerteAvancedVM(EnumAlerteAvanced enumAlerteAvanced,
            string nomImage, string nomCategory, Func<EnumAlerteAvanced, string> traduire,
            ISelecteur selecteur)
            : base(enumAlerteAvanced, nomImage, nomCategory, traduire, selecteur)
        {
        }

        #endregion
    }
}
