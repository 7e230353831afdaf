/*
 * Models a dashboard folder, a node holding an ordered list of child dashboards and groups that it
 * also exposes as a read-only collection. Publishing depends on the children, while editing
 * depends only on this group's own rights. Copy extends the base copy with the child list, and the
 * pre-load record wraps name, id and extension data around the base one.
 */
namespace VelmeRex.BI.Classe
{
    using GalroVik.FW.Interface;
    using MyKernel.BI.Attribut;
    using MyKernel.BI.BI.Classe;
    using MyKernel.BI.BI.Helper;
    using MyKernel.BI.BI.Interface;
    using MyKernel.BI.BI.MyEnum;
    using MyKernel.BI.Securite.Classe;
    using MyPersistance.FW.Persistance.Classe;
    using MyPersistance.FW.Persistance.Interface;

    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    [ClasseAutomatizedAttribute(Cle = "DashboardGroup")]
    public sealed class DashboardGroupe : DashboardBase, IMyGroupe<DashboardBase, DashboardGroupe, List<DashboardBase>>, IReadOnlyCollection<DashboardBase>
    {
        /// <summary>Clé de la liste des dossiers dans l'index des tableaux de bord.</summary>
        public const string XmlKey = "Dossiers";
        #region Fields

        /// <summary>
        /// Created in the constructor and never replaced; callers still add and remove children
        /// through Liste.
        /// </summary>
        private readonly List<DashboardBase> _Liste;
        #endregion Fields

        #region Constructeur

        /// <summary>
        /// Gives an unnamed, parentless group with its own fresh id; CreerInstance uses it before
        /// Copy fills it in.
        /// </summary>
        private DashboardGroupe()
            : this(string.Empty, null)
        {
        }

        public DashboardGroupe(string nom, DashboardGroupe parent)
            : base(nom, parent)
        {
            this._Liste = new List<DashboardBase>();
        }
        #endregion Constructeur

        #region Getseturs

        [ProprieteAutomatizedAttribute(IsPersistant = false, Cle = "Dashboards", ValeurParDefaut = "$new List<DashboardBase>()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet, IsInitialiser = false, ConditionCopy = "!copyArgs.IsVide")]
        public List<DashboardBase> Liste
        {
            get
            {
                return this._Liste;
            }
        }

        IList IMyGroupe.Liste
        {
            get
            {
                return this.Liste;
            }
        }
        #endregion

        #region Méthodes

        #region IMyGroupe<DashboardBase> Members

        public IEnumerable<DashboardBase> Enumerer()
        {
            return this.Liste;
        }
        #endregion

        #region IEnumerable<DashboardBase> Members
        /// <summary>
        /// Enumerates the live list, so changing Liste during a loop makes List's enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator<DashboardBase> GetEnumerator()
        {
            return this.Liste.GetEnumerator();
        }
        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
        #region IReadOnlyCollection<DashboardBase> Members

        public int Count
        {
            get
            {
                return this.Liste.Count;
            }
        }
        #endregion

        /// <summary>
        /// True as soon as one child is publishable, checking nested groups recursively; an empty
        /// group is never publishable.
        /// </summary>
        public override bool IsPubliable(GestionUtilisateurs gestion, Utilisateur utilisateurLogged)
        {
            return this.Liste.Any(dashboard => dashboard.IsPubliable(gestion, utilisateurLogged));
        }

        /// <summary>
        /// The children's rights play no part here: the owner gets true at once, and any other
        /// right is judged by IsDroitModification.
        /// </summary>
        public override bool IsModifiable(GestionUtilisateurs gestion, Utilisateur utilisateurLogged)
        {
            EnumDroit droit = this.Droit.GetDroitUtilisateur(gestion, utilisateurLogged);
            if (droit == EnumDroit.Proprietaire)
            {
                return true;
            }
            return droit.IsDroitModification();
        }
        #region IEnregistrable Membres

        /// <summary>
        /// Builds a "Dashboard" group with name, id and extension data, then nests the base result,
        /// an empty group, inside it.
        /// </summary>
        public override GroupePersistantDico EnregistrerPreChargement()
        {
            GroupePersistantDico groupe = new GroupePersistantDico("Dashboard");
            groupe.AjouterValeur(this.Nom, "Name");
            groupe.AjouterValeur(this.Identifiant, "ID");

            #region InfoExtension
            // This method has no args parameter, so extension data is always written with
            // EnumEnregistrerArgs.Copy.
            groupe.AjouterIEnregistrable(EnumEnregistrerArgs.Copy, this.InfoExtension, false, "InfoExtension");
            #endregion InfoExtension

            GroupePersistantDico subGroupe = base.EnregistrerPreChargement();
            groupe.Add(subGroupe);

            return groupe;
        }
        #endregion IEnregistrable Membres

        #region IMyGroupe<DashboardBase> Members
        /// <summary>
        /// Skips an item already present, as List.Contains compares with Equals; the child's Parent
        /// is not set here and is left to the caller.
        /// </summary>
        public void AjouterEnfant(DashboardBase dashboard)
        {
            if (this.Liste.Contains(dashboard))
            {
                return;
            }

            this.Liste.Add(dashboard);
        }
        #endregion
        #region ICopyable Membres
        public override ICopyable CreerInstance()
        {
            return new DashboardGroupe();
        }

        /// <summary>
        /// The base copy runs first and throws for a source that is not a dashboard; a source that
        /// is not a group is rejected only after name, id and rights have been copied. Children are
        /// copied only when copyArgs.IsVide is false.
        /// </summary>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            DashboardGroupe group = elementACopier as DashboardGroupe;
            if (group == null)
            {
                throw new MyCore.FW.Classe.InterneException("Impossible de copier " + elementACopier.GetType() + " depuis " + this.GetType());
            }

            if (!copyArgs.IsVide)
            {
                this.Liste.CopyList(group.Liste, copyArgs);
            }
        }
        #endregion ICopyable Membres
        #endregion

        #region IHeritable Membres

        /// <summary>
        /// Matches the key given in the class's ClasseAutomatized attribute.
        /// </summary>
        public override string Cle
        {
            get
            {
                return "DashboardGroup";
            }
        }
        #endregion
    }
}
