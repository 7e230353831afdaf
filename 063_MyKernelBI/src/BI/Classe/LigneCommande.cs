/*
 * Holds one command-line program entry (its command, arguments, description and identifier) and
 * moves it through the project's save, load and copy contracts. A new instance gets a prefixed
 * GUID identifier. Charger first resets every field and then takes each value out of the
 * persistence group, while Enregistrer writes the same four keys back. Copy takes all four values,
 * identifier included, from another LigneCommande.
 */
using System;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Persistance;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Classe
{
    [ClasseAutomatized(Cle = "CommandLine")]
    public sealed class LigneCommande : IProgrammable
    {
        #region Attributs privées

        /// <summary>
        /// Nom du fichier.
        /// </summary>
        private string _Commande;

        private string _Arguments;

        private string _Description;

        /// <summary>
        /// Left empty by Initialiser; only the constructor, Charger and Copy give it another value,
        /// since the setter is private.
        /// </summary>
        private string _Identifiant;
        #endregion

        #region Constructeur
        public LigneCommande()
        {
            // Initialiser sets the identifier to empty, so it must run before the GUID assignment
            // below or the new identifier would be wiped.
            Initialiser();
            // The GUID makes each new instance's identifier differ from every other one, behind a
            // fixed prefix.
            Identifiant = Constante.IdentifiantLigneCommande + Guid.NewGuid().ToString();
        }
        #endregion

        #region Getters/Setters
        /// <summary>
        /// The same value for every instance; it is what tells this entry apart from other program
        /// types.
        /// </summary>
        public EnumTypeProgramme TypeProgramme => EnumTypeProgramme.LigneCommande;

        /// <summary>
        /// Emplacement du fichier.
        /// </summary>
        [ProprieteAutomatized(Cle = "Command", ValeurParDefaut = null)]
        public string Commande
        {
            get => _Commande;
            set => _Commande = value;
        }


        /// <summary>
        /// Permet de rentrer les paramètres pour l'execution d'une ligne de commande.
        /// </summary>
        [ProprieteAutomatized(Cle = "Arguments", ValeurParDefaut = null)]
        public string Arguments
        {
            get => _Arguments;
            set => _Arguments = value;
        }

        /// <summary>
        /// Permet d'avoir un commentaire lorsque l'on utilise, par exemple, une ligne de commande pour appeler un programme tierce.
        /// </summary>
        [ProprieteAutomatized(Cle = "Description", IsAvecRetourChariot = true, ValeurParDefaut = null)]
        public string Description
        {
            get => _Description;
            set => _Description = value;
        }

        /// <summary>
        /// Permet de récuérer le nom d'un élément.
        /// </summary>
        public string Nom => Commande;

        /// <summary>
        /// Identifiant à travers les Versions du produit.
        /// Garantie d'identifier une instance d'un élement de manière unique.
        /// </summary>
        [ProprieteAutomatized(Cle = "ID", ValeurParDefaut = "")]
        public string Identifiant
        {
            get => _Identifiant;
            private set => _Identifiant = value;
        }

        #endregion

        /// <summary>
        /// The returned instance already has its own fresh GUID identifier; if Copy is called on it
        /// next, that identifier is replaced by the source's.
        /// </summary>
        public ICopyable CreerInstance()
        {
            return new LigneCommande();
        }

        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Resetting first means no value from before the load survives; a key missing from the
            // group leaves its field at the default passed below.
            Initialiser();
            RetourAvecListErreur retourAvecList = new RetourAvecListErreur();
            Commande = groupe.GetProprieteAndRemove(Propriete.commande, null, (string)null);
            Arguments = groupe.GetProprieteAndRemove(Propriete.arguments, null, (string)null);
            // Enregistrer writes the description through AjouterDiese and this line reads it back
            // through OterDiese, so the two calls are paired across a save and a reload.
            Description = groupe.GetProprieteAndRemove(Propriete.Description, null, (string)null).OterDiese();
            // An entry saved without an ID key loads with an empty identifier, not the GUID the
            // constructor created, because Initialiser already cleared it.
            Identifiant = groupe.GetProprieteAndRemove(Propriete.id, null, string.Empty);

            return retourAvecList;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // The defaults here (null for the three texts, empty for the ID) match the defaults
            // Charger reads with.
            groupe.AjouterValeur(Commande, Propriete.commande, (string)null);
            groupe.AjouterValeur(Arguments, Propriete.arguments, (string)null);
            groupe.AjouterValeur(Description.AjouterDiese(), Propriete.Description, (string)null);
            groupe.AjouterValeur(Identifiant, Propriete.id, string.Empty);
        }

        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            // Any other ICopyable type is rejected with an InterneException that names both the
            // source and target types.
            if (!(elementACopier is LigneCommande essenceEntree))
            {
                throw new InterneException(string.Format(Traduction.ms_ErreurCopieProjetDifferent, elementACopier.GetType(), GetType()));
            }
            Commande = essenceEntree.Commande;
            Arguments = essenceEntree.Arguments;
            Description = essenceEntree.Description;
            // The identifier is copied as well, so the copy and its source carry the same value.
            Identifiant = essenceEntree.Identifiant;
        }

        private void Initialiser()
        {
            Commande = null;
            Arguments = null;
            Description = null;
            Identifiant = string.Empty;
        }

        /// <summary>
        /// Persistence key this type reports through the IEnregistrable contract.
        /// </summary>
        public string Cle => Propriete.boutonProgramme;

    }
}
