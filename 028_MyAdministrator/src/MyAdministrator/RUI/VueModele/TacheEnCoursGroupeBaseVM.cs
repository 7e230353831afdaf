/*
 * Group node of the task tree that holds its child rows in an observable list, which the children
 * fill themselves from the base constructor. Expanding or collapsing a group sets each child's
 * visibility. A child that is itself an expanded group passes the value further down, while a
 * collapsed subgroup stops the cascade below itself. Enumerer hands the list to
 * CollectionHelper.Aplatir, and GetEnumerator yields only the direct children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MyAdministrator.BI.Classe;
using GalroVik.FW.Interface;
using MyIdentity.BI;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;

namespace MyAdministrator.RUI.VueModele
{
    #region classe

    public abstract class TacheEnCoursGroupeBaseVM: TacheEnCoursBaseVM,
        // ReSharper disable once RedundantExtendsListEntry
        IMyGroupe<TacheEnCoursBaseVM, TacheEnCoursGroupeBaseVM, System.Collections.ObjectModel.ObservableCollection<TacheEnCoursBaseVM>>
    {
        private readonly System.Collections.ObjectModel.ObservableCollection<TacheEnCoursBaseVM> _Liste;

        #region Constructeur

        protected TacheEnCoursGroupeBaseVM(Jeton jeton, DateTime dateExecution, string nomTache, TacheEnCoursGroupeBaseVM parent, EnumEtatProgression progression, ServiceEcouteurProgrammationClient serviceProgrammation) : base(jeton, dateExecution, nomTache, parent, progression, serviceProgrammation)
        {
            // Runs after the base constructor, so the list is still null while the base
            // constructor sets IsExpanded.
            _Liste = new System.Collections.ObjectModel.ObservableCollection<TacheEnCoursBaseVM>();
        }

        #endregion

        #region Interface

        public System.Collections.ObjectModel.ObservableCollection<TacheEnCoursBaseVM> Liste => _Liste;

        public override bool IsExpanded
        {
            get => base.IsExpanded;
            set {
                base.IsExpanded = value;
            
                // This guard covers the base constructor's IsExpanded = true, which arrives before
                // _Liste exists.
                if (Liste is not null)
                {
                    foreach (var tacheEnCoursBaseVM in Liste)
                    {
                        // For example, collapsing a group with two leaves sets both to not
                        // visible, and expanding it makes them visible again.
                        tacheEnCoursBaseVM.ApplyVisibility(value);
                    }
                }
            }
        }

        public override bool IsGroupe => true;
        #endregion

        internal override void ApplyVisibility(bool newValue)
        {
            base.ApplyVisibility(newValue);
            // A collapsed child group updates its own row but leaves its descendants unchanged.
            // When an ancestor is re-expanded, such a subgroup reappears and its children stay
            // hidden.
            if (Liste != null && IsExpanded)
            {
                foreach (var tacheEnCoursBaseVM in Liste)
                {
                    tacheEnCoursBaseVM.ApplyVisibility(newValue);
                }
            }
        }
        /// <summary>
        /// Counts direct children only, not the descendants of nested groups.
        /// </summary>
        public int Count => Liste.Count;
        IList IMyGroupe.Liste => Liste;
        
        public  IEnumerable<TacheEnCoursBaseVM> Enumerer()
        {
            return CollectionHelper.Aplatir(Liste);
        }

        public IEnumerator<TacheEnCoursBaseVM> GetEnumerator()
        {
            return Liste.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
    #endregion
}
