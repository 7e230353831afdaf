/*
 * Adds a read-only image string to a categorized named value. The protected constructor hands
 * value, category, name function and selector to the base and stores only the image, which never
 * raises a change notification.
 */
using MyKernel.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.Interface;
using System;

namespace MyKernel.RUI.VueModele
{
	public class NommableCategorieEtImageValeurVM<T> : NommableCategorieValeurBaseVM<T>
	{
        private readonly string m_Image;

        protected NommableCategorieEtImageValeurVM(T valeur, string categorie, string image, Func<T, string> getNom,
            ISelecteur selecteur) : base(valeur, categorie, getNom, selecteur)
        {
            m_Image = image;
        }

        public string Image
        {
            get
            {
                return m_Image;
            }
        }
    }
}
