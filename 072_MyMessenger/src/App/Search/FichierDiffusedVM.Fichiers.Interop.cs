/*
 * Wraps a FichierDiffusedCenterBE business object in a view model derived from FichierDiffusedVM
 * and exposes its version number and version description as bindable properties. Reads go straight
 * to the wrapped object. Writes store the value on that object and then raise a change
 * notification under a property name computed once from a lambda.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele.Interface;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Service;
using MyMessenger.RUI.VueModele;
using MyMessenger.RUI.VueModele.MyDiffusionVM;
using System.Linq.Expressions;

namespace App.Search
{
    internal sealed class DiffusedFileVM : FichierDiffusedVM
    {
        /// <summary>
        /// Kept here as well as being handed to the base constructor, so this class reaches the
        /// object through its own typed reference.
        /// </summary>
        private readonly FichierDiffusedCenterBE _objetBinded;
        internal DiffusedFileVM(DiffusionVM parent, FichierDiffusedCenterBE objetBinded, PersistanceProjetClient persistance, ServiceExpeditionClient expedition) : base(parent, objetBinded, persistance, expedition)
        {
            _objetBinded = objetBinded;
        }

        /// <summary>
        /// Name passed to OnPropertyChanged by the NumeroVersion setter; it is computed once from
        /// the member expression rather than written as a literal.
        /// </summary>
        public static readonly string NumeroVersionProperty = MyCore.FW.Helper.ReflexionHelper<DiffusedFileVM>.GetNomMembreAvecAjout(p => p.NumeroVersion);
        public static readonly string DescriptionVersionProperty = MyCore.FW.Helper.ReflexionHelper<DiffusedFileVM>.GetNomMembreAvecAjout(p => p.DescriptionVersion);

        public FichierDiffusedCenterBE ObjetBinded => _objetBinded;

        public string NumeroVersion
        {
            get => ObjetBinded.NumeroVersion;
            set
            {
                // There is no equality check, so assigning the current value again still raises
                // the notification.
                ObjetBinded.NumeroVersion = value;
                OnPropertyChanged(NumeroVersionProperty);
            }
        }

        public string DescriptionVersion
        {
            get => ObjetBinded.DescriptionVersion;
            set
            {
                ObjetBinded.DescriptionVersion = value;
                OnPropertyChanged(DescriptionVersionProperty);
            }
        }

    }
}
