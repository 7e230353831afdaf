/*
 * Wraps a bound item of type T with two observable lists of rule objects, one for rules and one
 * for warnings, and turns each list's state into a RetourAvecErreur. IsValide and IsAvertissement
 * succeed when every rule in their list is respected. Otherwise they return a failure whose
 * message joins the descriptions of the unrespected rules.
 */
namespace MyKernel.RUI.VueModele
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    using MyKernel.RUI.VueModele.Interface;

    using MyException.FW.Classe;

    using GalroVik.RUI.Resource;

    public abstract class VueModeleBase<T> : GalroVik.RUI.VueModele.VueModeleBase, IVueModeleBase<T>, INotifyPropertyChanged
    {
        private readonly T item;
        /// <summary>
        /// Created once in the constructor and readonly, so Regles always returns this same
        /// instance.
        /// </summary>
        private readonly ObservableCollection<RegleBase> lregles;
        private readonly ObservableCollection<RegleBase> lAvertissements;

        protected VueModeleBase(T item)
        {
            lregles = new  ObservableCollection<RegleBase>();
            lAvertissements = new ObservableCollection<RegleBase>();
            this.item = item;
        }

        public virtual T ObjetBinded
        {
            get
            {
                return item;
            }
        }

        public ObservableCollection<RegleBase> Regles
        {
            get
            {
                return lregles;
            }
        }

        public ObservableCollection<RegleBase> Avertissements
        {
            get
            {
                return lAvertissements;
            }
        }

        /// <summary>
        /// Méthode indiquant si les règles sont valides ou non
        /// </summary>
        public virtual RetourAvecErreur IsValide()
        {
            // All returns true on an empty list, so a view model with no rules counts as valid.
            if (Regles.All(e => e.IsRespected))
                return RetourAvecErreur.OperationReussie;

            // Example: failing rules described as A and B give the message A, then
            // General.RetourLigne, then B. Respected rules are left out.
            return new RetourAvecErreur(false, string.Join(General.RetourLigne, Regles.Where(e => !e.IsRespected).Select(e => e.Description)), null, false, null);
        }
       
        /// <summary>
        /// Méthode indiquant si les avertissements sont valides ou non
        /// </summary>
        public virtual RetourAvecErreur IsAvertissement()
        {
            // Uses the same logic as IsValide, applied to the warning list, and an empty list also
            // succeeds.
            if (Avertissements.All(e => e.IsRespected))
                return RetourAvecErreur.OperationReussie;

            return new RetourAvecErreur(false, string.Join(General.RetourLigne, Avertissements.Where(e => !e.IsRespected).Select(e => e.Description)), null, false, null);
        }
    }
}
