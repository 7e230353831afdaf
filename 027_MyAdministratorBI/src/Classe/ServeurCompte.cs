/*
 * Describes an account server: the server settings handled by ServeurBase plus a list of account
 * presentations. Loading, saving and copying each call the base class first and then handle the
 * account list. On load and save that list sits under the ComptePresentation.CLE_COMPTE key in the
 * same group as the base fields.
 */
using MyCore.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.MyManager.Dto_s;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;
using MyKernel.BI.BI.InitCopy;
using MyException.FW.Classe;
using MyException.FW.Interface;

namespace MyAdministrator.BI.Classe
{
    [ClasseAutomatizedAttribute(Cle = "ServerAccount")]
    public sealed class ServeurCompte : ServeurBase, IEnregistrable, ICopyable
    {
        /// <summary>
        /// Key of one server entry, also returned by Cle. CLE_SERVEURS_COMPTES names the enclosing
        /// list group that ManagerProjetAdministrator reads and writes.
        /// </summary>
        public const string CLE_SERVEUR_COMPTE = "AccountServer";
        public const string CLE_SERVEURS_COMPTES = "AccountsServers";

        private List<ComptePresentation> _comptePresentation;


		#region constructors

        public ServeurCompte()
		{
		}
        public ServeurCompte(ConfigurationServeur configurationServeur) : base(configurationServeur)
        {
        }

        #endregion constructors

        #region Properties

        /// <summary>
        /// The private setter leaves replacement of the list to this class. The field has no
        /// initialiser, so it holds null until Initialiser assigns an empty list.
        /// </summary>
        [ProprieteAutomatizedAttribute(Cle = "Accounts", TypeDeCopie = EnumCasDeCopie.ListeDObjet, IsInitialiser = true, ValeurParDefaut = "$_ => new ComptePresentation()$")]
        public List<ComptePresentation> ComptePresentation
        {
            get
            {
                return this._comptePresentation;
            }
            private set
            {
                this._comptePresentation = value;
            }
        }

        #endregion Properties

        #region Methods
        public override ICopyable CreerInstance()
        {
            return new ServeurCompte();
        }
        /// <summary>
        /// If the base load fails, its errors are returned at once and the accounts are not read.
        /// Otherwise account entries are removed from the group into the list held by
        /// ComptePresentation, each created as an empty ComptePresentation first. Only their errors
        /// end up in the result.
        /// </summary>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur retour = new RetourAvecListErreur();

            RetourAvecListErreur retourE = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retourE.IsOperationReussie)
                return retourE;

            retour.AddRange(groupe.GetListAndRemove<ComptePresentation>(this.ComptePresentation, isChargerDepuisGray, args
                                                                        , global::MyAdministrator.BI.Classe.ComptePresentation.CLE_COMPTE, null,
                                                                        groupeC => new ComptePresentation()));
            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);

            groupe.AjouterFromList<ComptePresentation>(args, this.ComptePresentation, global::MyAdministrator.BI.Classe.ComptePresentation.CLE_COMPTE);
        }

        /// <summary>
        /// The base copy runs before the type check. A source that is not a ServeurCompte raises
        /// InterneException naming both types. Account entries are copied with the same CopyArgs.
        /// </summary>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            var original = elementACopier as ServeurCompte;

            if (original == null)
                throw new InterneException("Le parametre elementACopier de type " + elementACopier.GetType() + " est incompatible " +
                                         "avec l'element courant de type : " + this.GetType());

            Cloneur.CopyList(this.ComptePresentation, original.ComptePresentation, copyArgs);
        }
        protected override void Initialiser()
        {
            base.Initialiser();
            // Previous accounts are replaced by a new empty list rather than cleared in place.
            this.ComptePresentation = new List<ComptePresentation>();
        }
  
        #endregion Methods

        #region IEnregistrable Membres

        public override string Cle
        {
            get { return ServeurCompte.CLE_SERVEUR_COMPTE; }
        }

        #endregion
    }
}
