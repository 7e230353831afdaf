/*
 * Models a named distribution group that holds child DiffusionBase entries and can itself sit
 * under a parent group. Its children live in one list that is exposed through the generic and
 * non-generic group interfaces and through enumeration. Copying follows a two-step pattern:
 * CreerInstance builds an empty group, then Copy fills in the base state and the child list from
 * the source. Its identifier is a slash-separated path built by walking up the chain of parent
 * groups.
 */
using System.Collections.Generic;
using MyCore.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyMessenger.BI.Languages;
using System.Collections;
using System.Diagnostics;

namespace MyMessenger.BI.BI.Classe
{
    [ClasseAutomatizedAttribute(Cle="DistributionGroup")]
    [DebuggerDisplay("Nom : {Nom}")]
    public sealed class DiffusionGroupe : DiffusionBase,IMyGroupe<DiffusionBase, DiffusionGroupe,List<DiffusionBase>>
    {
        // Propriete
        [ProprieteAutomatized(IsPersistant = false, Cle="Diffusions", ValeurParDefaut = "$new List<DiffusionBase>()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet, IsInitialiser = false)]
        public List<DiffusionBase> Liste { get; }
        /// <summary>
        /// The non-generic interface returns the same list instance, so changes made through either
        /// view are shared.
        /// </summary>
        IList IMyGroupe.Liste => Liste;

        //Methode
        public IEnumerable<DiffusionBase> Enumerer()
        {
            return Liste;
        }


        #region Accesseur
        public IEnumerator<DiffusionBase> GetEnumerator()
        {
            // Boxes the list's struct enumerator so it can be returned as the interface type.
            return (IEnumerator<DiffusionBase>)Liste.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count => Liste.Count;

        #endregion

        #region copy
        /// <summary>
        /// Parameterless constructor reached only through CreerInstance, so the copy framework can
        /// create a blank group to fill.
        /// </summary>
        private DiffusionGroupe() : base()
        {
            Liste = new List<DiffusionBase>();
        }

        public DiffusionGroupe(string nom, DiffusionGroupe parent) : base(nom, parent)
        {
            Liste = new List<DiffusionBase>();
        }

        public override ICopyable CreerInstance()
        {
            return new DiffusionGroupe();
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // The base state is copied first, so a non-group source throws only after the
            // inherited fields have already been overwritten.
            base.Copy(elementACopier, copyArgs);
            DiffusionGroupe groupe = elementACopier as DiffusionGroupe;

            if (groupe == null)
            {
                throw new InterneException(GlobalVariableHelperLanguage.Translate("CopyException") + elementACopier.GetType() + GlobalVariableHelperLanguage.Translate("ObjetACopier") + this.GetType());
            }

            //Copie de la liste des diffusions
            Cloneur.CopyList(Liste, groupe.Liste, copyArgs, null);
        }
        #endregion

        // Persistance

        public override string Cle => "DistributionGroup";

        public override string Identifiant
        {
            get
            {
                return ObtenirIdentifiant();
            }
        }

        private string ObtenirIdentifiant()
        {
            if (Parent == null)
            {
                return this.Nom;
            }

            // Recursion ends at a group with no parent; for example, C under B under root A yields
            // "A/B/C".
            return Parent.ObtenirIdentifiant() + "/" + this.Nom;
        }
    }
}
