using GalroVik.RUI.Traductions;
using GalroVik.RUI.VueModele.Interface;
using System;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// ViewModel générique dont on fournit la clé et une méthode GetName permettant de convertir une clé en nom affichable et un gestionner de la traduction
    /// </summary>   
    public class NommableValeurTraduisibleVM<T> : NommableValeurVM<T>, INommableValeurTraduisible<T>
    {
        /// <summary>
        /// Registration lets the translation manager refresh the name through UpdateLibelle when
        /// the language changes.
        /// </summary>
        public NommableValeurTraduisibleVM(T valeur, Func<T, string> getNom,
            ISelecteur selecteur = null) : base(valeur, getNom, selecteur)
        {
            TraductionManager.Add(this);
        }

        /// <summary>
        /// A value shown under its own text (its ToString, in the current language).
        /// </summary>
        public NommableValeurTraduisibleVM(T valeur) : this(valeur, v => v?.ToString())
        {
        }
    }
}
