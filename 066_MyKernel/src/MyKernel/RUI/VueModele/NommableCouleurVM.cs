/*
 * Wraps a Color as a categorized named item. The internal constructor limits creation to this
 * assembly.
 */
using GalroVik.RUI.VueModele.Interface;
using System;
using System.Windows.Media;

namespace MyKernel.RUI.VueModele
{
	public sealed class NommableCouleurVM : NommableCategorieValeurBaseVM<Color>
    {
        internal NommableCouleurVM(Color valeur, string categorie, Func<Color, string> getNom,
            ISelecteur selecteur) : base(valeur, categorie, getNom, selecteur)
        { }
    }
}
