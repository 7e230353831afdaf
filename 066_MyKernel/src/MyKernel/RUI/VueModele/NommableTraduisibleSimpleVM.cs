/*
 * Shows a label produced by a parameterless function, with no wrapped value and a null selector.
 * Each instance is registered with the translation manager as soon as it is built.
 */
using GalroVik.RUI.Traductions;
using GalroVik.RUI.VueModele.Interface;
using System;
using System.Diagnostics;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// ViewModel simple permettant d'afficher un libellé traduit
    /// </summary>
    [DebuggerDisplay("Nom = {Nom}")]
    public sealed class NommableTraduisibleSimpleVM : NommableValeurBaseVM, INommableValeurTraduisible
    {
        private readonly Func<string> m_GetNom;

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="getNom"></param>
        public NommableTraduisibleSimpleVM(Func<string> getNom) : base(null)
        {
            m_GetNom = getNom;
            TraductionManager.Add(this);
        }

        /// <summary>
        /// Nom affichable
        /// </summary>
        public override string Nom
        {
            get
            {
                return m_GetNom();
            }
        }

        /// <summary>
        /// Raises the Nom notification so that bindings call the function again and read the
        /// current label.
        /// </summary>
        public void UpdateLibelle()
        {
            OnPropertyChanged(NomName);
        }
    }
}
