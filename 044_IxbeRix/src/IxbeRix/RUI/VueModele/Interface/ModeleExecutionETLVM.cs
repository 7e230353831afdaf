/*
 * Wraps a Modele for selection in ETL runs. It exposes its name, a license extension and whether
 * the model may be checked, with a tooltip giving the reason when it may not. Eligibility depends
 * on license state and on the product edition given at construction. A construction view model is
 * created lazily on request.
 */
using System.Collections.Generic;
using MyData.BI.Persistance.Classe;
using MyData.BI.Persistance.Interface;
using MyData.BI.Persistance.MyRequest;
using IxbeRix.RUI.VueModele;
using IxbeRix.RUI.VueModele.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyCore.FW.Helper;
using MyIdentity.BI.MyEnum;

using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.References;
using MyTranslation.FW;

namespace IxbeRix.RUI.VueModele.Interface
{
    public class ModeleExecutionETLVM : SelectedBaseVM<Modele>, IIdentifiable, IItemExtensionVM
    {
        private readonly PersistanceMySystemClientLecture _PersistanceMySystemClientLecture;
        private readonly EnumEditionProduit _EditionProduit;
        protected ConstructionModeleDataFriendsVM _ConstructionModeleVM;
        private readonly ItemExtensionVM _ItemExtensionVM;



        #region Constructeurs
        public ModeleExecutionETLVM(PersistanceMySystemClientLecture persistanceMySystemClientLecture, Modele modele, ISelecteur selecteur, EnumEditionProduit editionProduit) : base(modele, selecteur)
        {
            _PersistanceMySystemClientLecture = persistanceMySystemClientLecture;
            _EditionProduit = editionProduit;
            // Always an ExtensionLicenceVM, which lets CalculItemProjetSansLicenceHelper cast
            // ItemExtensionVM to that type. Its warnings present at construction are copied into
            // this item's Avertissements.
            _ItemExtensionVM = new ExtensionLicenceVM(ObjetBinded.InfoExtension, this);
            MyCore.FW.Helper.EnumerableHelper.AddRange(Avertissements, ItemExtensionVM.Avertissements);
        }
        #endregion

        #region Membres de IIdentifiable

        public string Identifiant => ObjetBinded.Identifiant;
        #endregion

        #region Propriétés de IItemExtension
        public ItemExtensionVM ItemExtensionVM => _ItemExtensionVM;
        #endregion

        #region Propriétés de Modele

        /// <summary>
        /// Resolves the binding names of the properties used in OnPropertyChanged calls, once per
        /// type.
        /// </summary>
        static ModeleExecutionETLVM() { NomName = ReflexionHelper<ModeleExecutionETLVM>.GetNomMembreAvecAjout(x => x.Nom); NomCompletName = ReflexionHelper<ModeleExecutionETLVM>.GetNomMembreAvecAjout(x => x.NomComplet); IsCheckableForEtlName = ReflexionHelper<ModeleExecutionETLVM>.GetNomMembreAvecAjout(x => x.IsCheckableForEtl); ToolTipUncheckableForEtlName = ReflexionHelper<ModeleExecutionETLVM>.GetNomMembreAvecAjout(x => x.ToolTipUncheckableForEtl); }

        private static readonly string NomName;

        public string Nom
        {
            get { return ObjetBinded.Nom; }
            // NomComplet comes from the bound model, so it is notified together with Nom. The
            // VerifierNom hook runs before either notification.
            set
            {
                ObjetBinded.Nom = value;
                VerifierNom();
                OnPropertyChanged(NomName);
                OnPropertyChanged(NomCompletName);
            }
        }

        public void SetNom(string nom) { Nom = nom; }

        protected virtual void VerifierNom() { }

        public static readonly string NomCompletName;

        public string NomComplet => ObjetBinded.NomComplet;

        /// <summary>
        /// False when the model has no parent database connection.
        /// </summary>
        public bool IsModeleDatawarehouse
        {
            get
            {
                ConnexionBaseDeDonnee connexionBaseDeDonnee = ObjetBinded.GetConnexionBaseDeDonneeParent();
                return (connexionBaseDeDonnee != null && connexionBaseDeDonnee.IsDatawarehouse);
            }
        }

        /// <summary>
        /// Plain storage with no change notification; bindings will not see updates.
        /// </summary>
        private EnumErreurLicenceLocatives etatLicence; public EnumErreurLicenceLocatives EtatLicence
        {
            get
            {
                return etatLicence;
            }
            set
            {
                etatLicence = value;
            }
        }

        private string erreurLicence; public string ErreurLicence
        {
            get
            {
                return erreurLicence;
            }
            set
            {
                erreurLicence = value;
            }
        }
        /// <summary>
        /// Checks run in order: invalid commercial license, then non-commercial models in editions
        /// that forbid unserialised models, then WebService or Rest models in editions that forbid
        /// web services. Any of these makes the model uncheckable.
        /// </summary>
        public bool IsCheckableForEtl
        {
            get
            {
                if (ItemExtensionVM.IsLicenceCommercialeInvalide) return false;

                if (!EnumEditionProduitHelper.IsAutoriseModelesNonSerialised(this._EditionProduit) && !ItemExtensionVM.IsLicenceCommerciale) return false;

                if (!EnumEditionProduitHelper.IsAutoriseModelesWebService(this._EditionProduit) && this.ObjetBinded.GetTypeModele().IsIn(EnumTypeModele.WebService, EnumTypeModele.Rest)) return false;

                return true;

            }
        }


        /// <summary>
        /// Mirrors the order of IsCheckableForEtl and returns the message for the first failing
        /// rule, or null when the model is checkable.
        /// </summary>
        public string ToolTipUncheckableForEtl
        {
            get
            {
                if (ItemExtensionVM.IsLicenceCommercialeInvalide) return ItemExtensionVM.MessageLicenceCommercialeInvalideReduit;
                if (!EnumEditionProduitHelper.IsAutoriseModelesNonSerialised(this._EditionProduit) && !ObjetBinded.InfoExtension.IsLicenceCommerciale)
                    return Traduction.rs_ModelesNonSerializedNonUtilisablesEditionStarter;

                if (!EnumEditionProduitHelper.IsAutoriseModelesWebService(this._EditionProduit) && this.ObjetBinded.GetTypeModele().IsIn(EnumTypeModele.WebService, EnumTypeModele.Rest))
                    return Traduction.rs_ModelesWebServiceNonUtilisablesEditionStarter;

                return null;
            }
        }

        private static readonly string IsCheckableForEtlName; private static readonly string ToolTipUncheckableForEtlName;

        /// <summary>
        /// Both properties are computed and have no setters, so callers use this to make bindings
        /// re-read them.
        /// </summary>
        internal void Actualiser() { OnPropertyChanged(IsCheckableForEtlName); OnPropertyChanged(ToolTipUncheckableForEtlName); }

        #endregion

        #region Constructeur du modèle

        /// <summary>
        /// Created on first call, or again when forcer is true. Each creation appends its rules to
        /// Regles without removing earlier ones, so forcing twice adds two sets.
        /// </summary>
        public virtual void CreerConstructionModele(bool forcer = false)
        {
            if (forcer || _ConstructionModeleVM == null)
            {
                _ConstructionModeleVM = new ConstructionModeleDataFriendsVM(_PersistanceMySystemClientLecture, ObjetBinded, this, null);
                MyCore.FW.Helper.EnumerableHelper.AddRange(Regles, _ConstructionModeleVM.Regles);
            }
        }
        #endregion

        /// <summary>
        /// Only raises the Nom notification, making any binding on Nom re-evaluate.
        /// </summary>
        public virtual void MettreAJourIconeModele()
        {
            OnPropertyChanged(NomName);
        }
    }
}
