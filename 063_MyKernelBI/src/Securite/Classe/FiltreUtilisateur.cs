/*
 * FiltreUtilisateur is a filter owned by a Modele, which is identified by a string and resolved
 * through an IFournisseurModele. Loading runs the base load, then reads the owner identifier and
 * resolves the owner when a provider is present, then builds the formula text if none exists.
 * Saving writes the owner's identifier, or the still-pending identifier when no owner was
 * resolved, under the same key that loading reads. ChargerChampsDiffere resolves the owner later
 * for a filter that had an identifier but no resolved owner at load time.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.Generateur;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.Securite.Classe
{
    [ClasseAutomatized(Cle = "FilterUser", HasPreCharger = true, HasPostCharger = true, HasPreEnregistrer = true)]
    public sealed class FiltreUtilisateur : Filtre, ICopyable, IEnregistrable
    {
        private MyKernel.BI.BI.Interface.IFournisseurModele _fournisseurmodele;

        private string _sidOwner;

        public override MyKernel.BI.BI.Interface.ICopyable CreerInstance()
        {
            return new FiltreUtilisateur();
        }

        public override string Cle
        {
            get { return TO.T(2920319211); }
        }

        public override void Copy(MyKernel.BI.BI.Interface.ICopyable elementACopier, MyKernel.BI.BI.Interface.CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            var src = elementACopier as FiltreUtilisateur;
            if (src == null)
            {
                throw new InterneException(TO.T(1157173067) + elementACopier.GetType() + TO.T(3666734097) + this.GetType());
            }

            // The provider and the pending owner identifier are shared with the source, so the
            // copy can resolve the same owner later.
            _fournisseurmodele = src._fournisseurmodele;
            _idOwner = src._idOwner;
        }

        /// <summary>
        /// Used by CreerInstance and gives no provider, an empty identifier and no parent, so this
        /// instance cannot resolve an owner until Copy supplies a provider.
        /// </summary>
        private FiltreUtilisateur()
            : this(null, string.Empty, null)
        {
        }

        public FiltreUtilisateur(MyKernel.BI.BI.Interface.IFournisseurModele fournisseurmodele, string id, FiltreGroupe parent)
            : base(id, parent)
        {
            _fournisseurmodele = fournisseurmodele;
        }

        public override bool IsFiltreUtilisateur
        {
            get
            {
                return true;
            }
        }

        protected override bool IsChargementDiffere
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Backed by _sidOwner and marked non-persistent by its attribute, so _Enregistrer and
        /// _Charger store and read it by hand.
        /// </summary>
        [ProprieteAutomatized(IsInitialiser = false, IsPersistant = false)]
        private string _idOwner
        {
            get
            {
                return _sidOwner;
            }

            set
            {
                _sidOwner = value;
            }
        }

        private RetourAvecErreur _Charger(GroupePersistantDico groupe)
        {

            // The identifier falls back to an empty string when the group does not hold it.
            _idOwner = groupe.GetProprieteAndRemove(TO.T(1550899962), TO.T(1423946430), string.Empty);
            if (_fournisseurmodele != null)
            {
                // If the provider cannot find the identifier, the load fails and Charger returns
                // before the formula text is initialised. Without a provider, Owner is left as it
                // was and the identifier waits for ChargerChampsDiffere.
                Owner = _fournisseurmodele.GetByIdentifiant(_idOwner, (Modele)null);
                if (Owner == null)
                {
                    return new RetourAvecErreur(false);
                }
            }

            return RetourAvecErreur.OperationReussie;
        }

        private void _Enregistrer(GroupePersistantDico groupe)
        {
            if (Owner != null)
            {
                // Owner must be a Modele here, otherwise the cast throws InvalidCastException.
                groupe.AjouterValeur(((MyKernel.BI.BI.Classe.Modele)Owner).Identifiant, TO.T(1550899962));
            }
            else
            {
                groupe.AjouterValeur(_idOwner, TO.T(1550899962));
            }
        }

        private RetourAvecListErreur _Initialiser(GroupePersistantDico groupe)
        {
            RetourAvecListErreur _return = new RetourAvecListErreur();
            // Only an empty original text is filled in. Dynamic filters regenerate it, while
            // others wrap the stored text in the SQLBoolean formula name for the text's language.
            if (string.IsNullOrEmpty(this.TexteFormuleTelbeZa.TexteOrigine))
            {
                if (this.IsTexteDynamique)
                {
                    GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltre(this, false);
                }
                else
                {
                    string texte = groupe.GetProprieteAndRemove(TO.T(1550902963), string.Empty);
                    string nomFormule = MyKernel.BI.Execution.Formule.Helper.FormuleBIHelper.GetNomFormule(MyKernel.BI.BI.MyEnum.EnumFormule.SQLBoolean, this.TexteFormuleTelbeZa.Langue);
                    // Owner is passed as it stands after _Charger, which may still be null when no
                    // provider was available.
                    this.TexteFormuleTelbeZa.SetTexte(nomFormule + TO.T(560663667) + texte + TO.T(1846623787), this.TexteFormuleTelbeZa.Langue, Owner);
                }
            }

            return _return;
        }

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {

            RetourAvecListErreur _return = new RetourAvecListErreur();

            RetourAvecListErreur retourGroupe = base.Charger(groupe, args, isChargerDepuisGray);
            // A failed base load stops here, before the owner identifier is read.
            if (!retourGroupe.IsOperationReussie)
            {
                return retourGroupe;
            }

            RetourAvecErreur result = _Charger(groupe);
            if (!result.IsOperationReussie)
            {
                _return.Add(result);
                return _return;
            }

            RetourAvecListErreur retourInitialiser = _Initialiser(groupe);
            if (!retourInitialiser.IsOperationReussie)
            {
                // Initialisation errors are reported, but the owner already loaded is kept.
                _return.AddRange(retourInitialiser);
            }

            return _return;
        }

        public override void Enregistrer(GroupePersistantDico groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs args)
        {

            base.Enregistrer(groupe, args);

            _Enregistrer(groupe);
        }

        public override RetourAvecListErreur ChargerChampsDiffere()
        {
            // Deferred resolution of the owner. Without a provider, the identifier stays pending.
            if (Owner == null && !string.IsNullOrEmpty(_idOwner) && _fournisseurmodele != null)
            {
                Owner = _fournisseurmodele.GetByIdentifiant(_idOwner, (Modele)null);
            }

            return base.ChargerChampsDiffere();
        }
    }
}
