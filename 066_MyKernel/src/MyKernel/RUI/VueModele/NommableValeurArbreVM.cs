using MyKernel.RUI.VueModele.Interface;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Vue modele d'un item un peu spëcial car il peut s'afficher dans un arbre (via son interface IMyGroupe, IMyComposistet INommableValeur)
    /// </summary>
    public class NommableValeurArbreVM<T> : NommableValeurVM<T>, INommableValeurArbre<T>
    {
        /// <summary>
        /// Child items shown under this node in a tree.
        /// </summary>
        readonly ObservableCollection<NommableValeurArbreVM<T>> m_Liste = new ObservableCollection<NommableValeurArbreVM<T>>();

        public NommableValeurArbreVM(T valeur, Func<T, string> getNom,
            ISelecteur selecteur) : base(valeur, getNom, selecteur)
        { }

        public ObservableCollection<NommableValeurArbreVM<T>> Liste
        {
            get
            {
                return m_Liste;
            }
        }
        /// <summary>
        /// Through the interface, the parent is always null, so every item looks like a root.
        /// </summary>
        IMyGroupe IMyComposite.Parent
        {
            get { return null; }
        }
        /// <summary>
        /// Non-generic view of the same child collection for tree controls.
        /// </summary>
        IList IMyGroupe.Liste
        {
            get
            {
                return this.Liste;
            }
        }
    }
}
