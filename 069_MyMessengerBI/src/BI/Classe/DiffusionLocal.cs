/*
 * Models a local-network message distribution: its diffused files, email settings, send
 * conditions, public flag, language, and the creator, sender and recipients it targets. Recipients
 * are kept twice: as resolved user or group objects in Destinataires, and as persistable ids in
 * IdDestinatairesUtilisateurs and IdDestinatairesGroupes. The add, insert, remove and clean
 * methods update both sides together. Charger and Enregistrer read and write the values under
 * fixed keys of a GroupePersistantDico, storing people only as ids. OwnerChargementFini later
 * resolves those ids against the project's users and groups, the licence server or the identity
 * provider, rebuilding Destinataires, Createur and Expediteur. Assigning a non-null user to
 * Createur or Expediteur also recomputes the matching id.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Interface;
using MyIdentityProvider.Abstraction;
using MyIdentityProvider.Abstraction.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using MyTranslation.FW.Classe;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using MyIdentityProvider.Abstraction.MyEnum;
using MyPersistance.FW.Launcher.BI;
namespace MyMessenger.BI.BI.Classe
{
    /// <summary>
    ///     Diffusion contenant les informations sur ce qu'on veut diffuser...
    /// </summary>
    [ClasseAutomatized(Cle = "Distribution", HasPreEnregistrer = true, HasPostEnregistrer = true, HasPreCharger = true, HasPostCharger = true, InitialiserAuCharger = false)]
    [DebuggerDisplay("Nom : {Nom}")]
    public partial class DiffusionLocal : DiffusionBase, IMyFeuille<DiffusionBase, DiffusionGroupe, List<DiffusionBase>>, IIdentifiableModifiable
    {
        /// <summary>
        ///     acces seul pour la serialization
        /// </summary>
        protected DiffusionLocal() { }

        /// <summary>
        ///     .Ctr
        /// </summary>
        public DiffusionLocal(string nom, DiffusionGroupe parent)
            : base(nom, parent)
        {
            // The identifier is the diffusion prefix followed by a new GUID;
            // GetNomDossierDiffusionUnique relies on that prefix to derive the single-diffusion
            // folder name.
            Identifiant = s.CLE_ID_DIFFUSION + Guid.NewGuid();
        }

        /// <summary>
        /// Indique si le document est charge.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = false)]
        public bool IsCharged { get; set; }

        /// <summary>
        /// Valide l'element... renvoi un retour de type RetourAvecErreur
        /// </summary>
        /// <returns></returns>
        public virtual RetourAvecErreur IsValide()
        {
            // Only the diffused files are checked: a diffusion with files but no recipients still
            // validates, while an empty file list fails with the translated message.
            if (!ListeFichierDiffused.Any())
            {
                return new RetourAvecErreur(false, Traduction.rs_LaDiffusionPasFichierDiffuses);
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Identifiant de la diffusion
        /// </summary>
        [ProprieteAutomatized(Cle = "ID", ValeurParDefaut = "", IsInitialiser = false)]
        public override string Identifiant { get; protected set; }      
                
        /// <summary>
        /// Type de diffusion
        /// </summary>
        [ProprieteAutomatized(Cle = "Type", ConditionCharger = "false", IsCopyable = false, IsInitialiser = false)]
        public virtual EnumTypeDiffusion Type
        {
            // Fixed to ReseauLocal here; the property is virtual, so the CenterBE branch of
            // CreerFichierDiffused is reached only when a derived class returns that type.
            get { return EnumTypeDiffusion.ReseauLocal; } 
        }

        /// <summary>
        ///     Date création
        /// </summary>
        [ProprieteAutomatized(Cle = "CreationDate", ValeurParDefaut = "$DateTime.Today$", IsToujoursEnregistrer = true)]
        public DateTime DateCreation { get; set; }

        /// <summary>
        ///     liste des fichiers issus de diffusion
        /// </summary>
        [ProprieteAutomatized(Cle = "Files", ValeurParDefaut = "$d => FabriqueFichier()$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<FichierDiffused> ListeFichierDiffused { get; private set; }

        /// <summary>
        ///     La liste d'utilisateurs et de Groupe à qui on va envoyer un message.
        /// </summary>
        [ProprieteAutomatized(
            IsPersistant = false,
            TypeDeCopie = EnumCasDeCopie.ListeDObjet,
            ValeurParDefaut = "$new List<DestinataireDiffusion>()$")]
        public List<UtilisateurBaseHeritage> Destinataires { get; private set; }

        /// <summary>
        /// Expediteur (celui qui va envoyer le message)
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Utilisateur Expediteur
        {
            // Reading returns the resolved user; the persisted side of the sender is IdExpediteur,
            // which this property keeps aligned when assigned.
            get { return m_Expediteur; }
            set
            {
                // Assigning null clears the user but leaves IdExpediteur as it was, which is why
                // Initialiser and RetirerIdExpediteur reset the id separately.
                m_Expediteur = value;
                if (value != null)
                    IdExpediteur = CreerIdExpediteur(value);
            }
        }
        /// <summary>
        /// Backing field for Expediteur; it is not persisted, only the id derived from it is.
        /// </summary>
        private Utilisateur m_Expediteur;

        /// <summary>
        /// Createur de la diffusion
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public Utilisateur Createur
        {
            get { return m_Createur; }
            set
            {
                // Same rule as Expediteur: a non-null user rebuilds IdCreateur (licence id, AD Sid
                // or project identifier), and null leaves IdCreateur untouched.
                m_Createur = value;
                if (value != null)
                    IdCreateur = CreerIdExpediteur(value);
            }
        }
        /// <summary>
        /// Backing field for Createur; it is refilled from IdCreateur by ChargerCreateurExpediteur
        /// after loading.
        /// </summary>
        private Utilisateur m_Createur;
        
        /// <summary>
        ///     Lorsque vrai, les fichiers créés en cliquant sur le bouton "Diffuser..." sont joints au message.
        ///     Lorsque faux, seul le lien vers l'éditeur est envoyé au message.
        /// </summary>
        [ProprieteAutomatized(Cle = "JoinFiles", ValeurParDefaut = false)]
        public bool IsJoindreFichiersDiffused { get; set; }

        /// <summary>
        /// Created once in Initialiser and then loaded and copied in place through
        /// ChargerIEnregistrable and Copy, so the setter stays private.
        /// </summary>
        [ProprieteAutomatized(Cle = "InfoEmail", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = "$new EmailInformation()$")]
        public EmailInformation EmailInformation { get; private set; }

        /// <summary>
        /// Separate email settings used for error mail; it follows the same in-place load and copy
        /// rules as EmailInformation.
        /// </summary>
        [ProprieteAutomatized(Cle = "ErrorEmail", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = "$new EmailInformation()$")]
        public EmailInformation EmailErreur { get; private set; }

        /// <summary>
        ///     La liste de conditions individuelles pour envoyer le message diffusé....
        /// </summary>
        [ProprieteAutomatized(
            Cle = "Conditions",
            TypeDeCopie = EnumCasDeCopie.ListeDObjet,
            ValeurParDefaut = "$d => new ConditionMessenger()$")]
        public List<ConditionMessenger> Conditions { get; private set; }

        /// <summary>
        ///     Date de la dernière expédition de cette diffusion....
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, IsInitialiser = false)]
        public DateTime? DateDerniereExpedition { get; set; }

        /// <summary>
        ///     Indique si la diffusion est public ou privé... Si elle est public, elle est visible pour tout le monde....
        /// </summary>
        [ProprieteAutomatized(Cle = "IsDiffusionPublic", ValeurParDefaut = false)]
        public bool IsDiffusionPublic 
        { 
            // Plain accessor over the backing field; when true,
            // GetDestinatairesPourLogExpeditionCSV logs the translated public label instead of
            // recipient names.
            get => m_IsDiffusionPublic; 
            set => m_IsDiffusionPublic = value; 
        }
        private bool m_IsDiffusionPublic;

        /// <summary>
        /// Créé un fichier diffusé en tenant compte du type de diffusion
        /// </summary>
        /// <returns></returns>
        private FichierDiffused CreerFichierDiffused()
        {
            // Used as the default factory when loading the file list, so each loaded entry gets
            // the subtype matching the diffusion type.
            if (Type == EnumTypeDiffusion.CenterBE)
            {
                return new FichierDiffusedCenterBE();
            }

            return new FichierDiffused();
        }

        /// <summary>
        /// Explicit interface implementation that lets holders of IIdentifiableModifiable replace
        /// the identifier even though its setter is protected.
        /// </summary>
        void IIdentifiableModifiable.SetIdentifiant(string newId)
        {
            Identifiant = newId;
        }

        /// <summary>
        /// Retourne le nom du dossier pour la diffusion unique
        /// </summary>
        /// <returns></returns>
        public string GetNomDossierDiffusionUnique()
        {
            // Replaces the diffusion prefix with the single-diffusion prefix, ignoring case; for
            // an identifier built as prefix + GUID, the result is the other prefix followed by the
            // same GUID.
            return StringHelper.Remplacer(Identifiant, s.CLE_ID_DIFFUSION, s.CLE_ID_DIFFUSION_U, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Resolves a stored recipient id to a user or group. Licence ids resolve by Sid when one
        /// is present, otherwise by licence id in the project, otherwise by querying the licence
        /// server. Project ids resolve by their Id. Null or any other id type gives null.
        /// </summary>
        public static UtilisateurBase GetUtilisateurByIdDestinateireBase(IdDestinataireBase des, Projet projet, PersistanceProjetBase persistanceProjet)
        {
            if (des is IdDestinataireLicence)
            {
                var idDestLicence = (IdDestinataireLicence)des;
                // A non-empty Sid takes priority over the licence number, so the lookup goes
                // through GetUtilisateurById and can reach the identity provider.
                if (!string.IsNullOrEmpty(idDestLicence.Sid))
                {
                    return GetUtilisateurById(idDestLicence.Sid, projet, persistanceProjet);
                }

                // When the project knows the licence user, its Identifiant is passed on so
                // GetUtilisateurById returns the instance from the project's collections.
                Utilisateur user = projet.GestionUtilisateurs.GetUtilisateurByIdLicence(((IdDestinataireLicence)des).IdUserLicence);
                if (user != null)
                {
                    return GetUtilisateurById(user.Identifiant, projet, persistanceProjet);
                }
                else
                {
                    // On essaye de récupérer les informations de l'utilisateur...
                    Utilisateur userRecup = new Utilisateur(projet, projet.GestionUtilisateurs);
                    // Fallback for licence users absent from the project: a new Utilisateur is
                    // filled from the server configuration and returned only if that fetch
                    // succeeds.
                    if (PersistanceProjetHelper.GetInformationsUserByLicenceId(userRecup, ((IdDestinataireLicence)des).IdUserLicence, persistanceProjet.GetConfiguration() as ConfigurationServeur).IsOperationReussie)
                    {
                        return userRecup;
                    }

                    return null;
                }
            }
            else if (des is IdDestinataireProjet)
            {
                // Project ids hold either an AD Sid or a local identifier, matching what
                // CreerIdExpediteur writes, and both are searched by GetUtilisateurById.
                return GetUtilisateurById(((IdDestinataireProjet)des).Id, projet, persistanceProjet);
            }

            return null;
        }        
        
        /// <summary>
        /// Looks an id up in this order: project users, project groups, identity provider user by
        /// Sid or name, then identity provider group by Sid. It returns the first match, or null
        /// when projet is null or nothing matches.
        /// </summary>
        public static UtilisateurBase GetUtilisateurById(string id, Projet projet, PersistanceProjetBase persistanceProjet)
        {
            if (projet != null)
            {
                GestionUtilisateurs gestionUsers = projet.GestionUtilisateurs;
                // If the user manager is not loaded yet, only the requested id is loaded before
                // searching, and a failed load ends the lookup with null.
                if (!gestionUsers.IsCharged)
                {
                    if (!persistanceProjet.ChargerUtilisateursAvecGroupes(new List<string>() { id }, new List<string>(), false, false, true, EnumEnregistrerArgs.Defaut, false).IsOperationReussie)
                        return null;
                }

                // Users are searched before groups, so an id present in both collections resolves
                // to the user.
                UtilisateurBase userRep = gestionUsers.Utilisateurs.GetByIdentifiant(id);
                if (userRep != null)
                    return userRep;

                userRep = gestionUsers.Groupes.GetByIdentifiant(id);
                if (userRep != null)
                    return userRep;

                // The external lookup runs only when an identity provider is configured; with
                // Aucun, ids unknown to the project give null.
                if (persistanceProjet.InfoCompte.IdentityProviderType != EnumIdentityProviderType.Aucun)
                {
                    if (PersistanceProjetHelper.GetInformationsUtilisateurFromIdPBySidOuNom(id, null, false, persistanceProjet.GetConfiguration() as ConfigurationServeur, persistanceProjet.InfoCompte.GetConfigurationIdentityProvider()).TryGetRetour(out InfoUtilisateurIdentityProvider info))
                    {
                        // Users found in the provider are built as new Utilisateur objects from
                        // the provider data rather than taken from the project's user collection.
                        userRep = new Utilisateur(projet, gestionUsers);
                        ((Utilisateur)userRep).ChargerFromLdap(info);
                        return userRep;
                    }
                    // The group lookup runs only when the user lookup returned nothing.
                    if (persistanceProjet.GetInfoGroupeFromIdPBySid(id).TryGetRetour(out InfoGroupeIdentityProvider infoGrp))
                    {
                        userRep = new UtilisateurGroupe(projet, gestionUsers);
                        ((UtilisateurGroupe)userRep).ChargerFromLdap(infoGrp);
                        return userRep;
                    }
                }
            }

            return null;
        }

        public IEnumerable<Utilisateur> GetDestinataires()
        {
            // Expands each recipient entry (user or group) through ExploserUtilisateurs, keeps
            // only licence users and removes duplicates. A null Destinataires gives an empty list;
            // for example, a user listed directly and also inside a listed group appears once.
            return Destinataires?.Select(utilisateurBaseHeritage => utilisateurBaseHeritage.UtilisateurBase)?.SelectMany(userBase => userBase.ExploserUtilisateurs())?.OfType<Utilisateur>()?.Where(userBase => userBase.IsUserLicence)?.Distinct() ?? new List<Utilisateur>();
        }
        public IEnumerable<Utilisateur> GetDestinatairesInactifs()
        {
            // Mirror of GetDestinataires that keeps the expanded users without a licence, with the
            // same null handling and de-duplication.
            return Destinataires?.Select(utilisateurBaseHeritage => utilisateurBaseHeritage.UtilisateurBase)?.SelectMany(userBase => userBase.ExploserUtilisateurs())?.OfType<Utilisateur>()?.Where(userBase => !userBase.IsUserLicence)?.Distinct() ?? new List<Utilisateur>();
        }

        public IEnumerable<UtilisateurGroupe> GetDestinataireGroupes()
        {
            // Returns the group entries as listed, without expanding them, and assumes
            // Destinataires is not null.
            return Destinataires.Select(userHeritage => userHeritage.UtilisateurBase).OfType<UtilisateurGroupe>().Distinct();
        }

        public string GetDestinatairesPourLogExpeditionCSV()
        {
            // A public diffusion logs a fixed translated label, because its audience is not the
            // recipient list.
            if (IsDiffusionPublic)
                return Traduction.rs_DiffusionPublique;
            // Names are sorted by Nom but written as NomComplet, joined with semicolons; users A
            // and B give "A full name;B full name" whatever order they were added in.
            return string.Join(";", GetDestinataires().OrderBy(dest => dest.Nom).Select(dest => dest.NomComplet));
        }

        /// <summary>
        /// Id des utilisateurs à qui on envoi les messages
        /// </summary>
        [ProprieteAutomatized(
            Cle = "Recipients",
            ValeurParDefaut = "$des => CreerUserMessenger(des)$",
            TypeDeCopie = EnumCasDeCopie.ListeDObjet,
            IsChargerSiPropExiste = true)]
        public List<IdDestinataireBase> IdDestinatairesUtilisateurs { get; private set; }

        /// <summary>
        /// Id des groupes à qui on envoi les messages
        /// </summary>
        [ProprieteAutomatized(
            IsPersistant = false,
            Cle = "RecipientGroups",
            TypeDeCopie = EnumCasDeCopie.ListeDObjet,
            ValeurParDefaut = "$d => new IdDestinataireGroup()$")]
        public List<IdDestinataireGroup> IdDestinatairesGroupes { get; private set; }

        /// <summary>
        /// Identifiant de l'expediteur... Celui qui va envoyer le message aux destinataires.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "UserSender", ValeurParDefaut = null, TypeDeCopie = EnumCasDeCopie.TypeDObjet, ConditionCopy = "IdExpediteur != null")]
        public IdDestinataireBase IdExpediteur { get; set; }

        /// <summary>
        /// Identifiant du createur de la diffusion
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, Cle = "UserOwner", ValeurParDefaut = null, TypeDeCopie = EnumCasDeCopie.TypeDObjet, ConditionCopy = "IdCreateur != null")]
        public IdDestinataireBase IdCreateur { get; set; }

        [ProprieteAutomatized(Cle = "IdLanguage", ValeurParDefaut = null)]
        public string IdentifiantLangue { get; set; }
        #region "Serialisation"
                
        /// <summary>
        /// Returns null when no sending date is set, so callers add the group only when there is a
        /// date to store.
        /// </summary>
        internal GroupePersistantDico CreerGroupeDateExpedition()
        {
            if (DateDerniereExpedition.HasValue)
            {
                GroupePersistantDico Dico = new GroupePersistantDico(CLE_LAST_SEND);
                Dico.AjouterValeur(DateDerniereExpedition.Value, CLE_BALISE_DATE);
                return Dico;
            }
            return null;
        }

        public void ChargerCreateurExpediteur(IdDestinataireBase idCreateur, IdDestinataireBase idExpediteur, Projet projet, PersistanceProjetBase persistanceProjet)
        {
            // S'il n'y a pas d'expediteur mais qu'il y a un créateur, c'est que ce sont les memes
            if(idExpediteur == null && idCreateur != null)
            {
                idExpediteur = Cloneur.Cloner(idCreateur);
            }

            // Assigning the resolved users also rebuilds IdCreateur and IdExpediteur through the
            // setters; for instance, an AD user who has a licence ends up with a licence id.
            Createur = GetUtilisateurByIdDestinateireBase(idCreateur, projet, persistanceProjet) as Utilisateur;
            Expediteur = GetUtilisateurByIdDestinateireBase(idExpediteur, projet, persistanceProjet) as Utilisateur;
        }

        /// <summary>
        /// Vide la liste des destinataires
        /// </summary>
        public void NettoyerDestinataires()
        {
            // All three lists are cleared together so the objects and their persisted ids cannot
            // disagree.
            Destinataires.Clear();
            IdDestinatairesGroupes.Clear();
            IdDestinatairesUtilisateurs.Clear();
        }

        /// <summary>
        /// Ne conserve que les groupes destinataires indiqués pour l'exportation
        /// </summary>
        /// <param name="groupesAConserver"></param>
        public void NettoyerDestinatairesExport(List<UtilisateurGroupe> groupesAConserver)
        {
            // Users are always dropped for export; only groups listed in groupesAConserver,
            // matched by Identifiant, survive in both Destinataires and IdDestinatairesGroupes.
            IdDestinatairesUtilisateurs.Clear();
            Destinataires.RemoveAll(dest => !(dest.UtilisateurBase is UtilisateurGroupe));
            // An empty keep-list means no group survives, so both group-bearing lists are cleared
            // and the matching step is skipped.
            if (groupesAConserver.Count == 0)
            {
                Destinataires.Clear();
                IdDestinatairesGroupes.Clear();
                return;
            }

            // Example: with groups G1 and G2 present and only G2 kept, G1 is removed from
            // Destinataires and from IdDestinatairesGroupes.
            Destinataires.RemoveAll(dest => !groupesAConserver.Exists(groupe => groupe.Identifiant == dest.UtilisateurBase.Identifiant));
            IdDestinatairesGroupes.RemoveAll(idGroupe => !groupesAConserver.Exists(groupe => groupe.Identifiant == idGroupe.IdGroupe));
        }

        /// <summary>
        /// Ajoute un destinataire à la diffusion
        /// </summary>
        /// <param name="dest"></param>
        public void AjouterDestinataire(UtilisateurBaseHeritage dest)
        {
            // The object is appended to Destinataires and a matching id goes into the list that
            // Enregistrer persists.
            Destinataires.Add(dest);
            if (dest.UtilisateurBase is Utilisateur user)
            {
                // The id comes from CreerIdExpediteur, so licence users, AD users and local users
                // each get the id kind RetirerDestinataire later searches for.
                IdDestinatairesUtilisateurs.Add(CreerIdExpediteur(user));
            }
            else if (dest.UtilisateurBase is UtilisateurGroupe groupe)
            {
                var idGroupe = new IdDestinataireGroup(groupe.Identifiant);
                // The group's inheritance settings are copied into its id, because the group id
                // list is what carries those settings to storage.
                idGroupe.Heritage.Copy(dest.Heritage, CopyArgs.Defaut);
                IdDestinatairesGroupes.Add(idGroupe);
            }
        }

        /// <summary>
        /// Retire un destinataire de la diffusion
        /// </summary>
        /// <param name="dest"></param>
        public void RetirerDestinataire(UtilisateurBaseHeritage dest)
        {
            // The object is removed first; the id is then found using the same licence / AD /
            // local rule that created it.
            Destinataires.Remove(dest);
            if (dest.UtilisateurBase is Utilisateur user)
            {
                IdDestinataireBase idARetirer;
                if (user.IsUserLicence)
                {
                    // Licence users are matched by licence number, not by Sid or login.
                    idARetirer = IdDestinatairesUtilisateurs.FirstOrDefault(id => id is IdDestinataireLicence idLicence && idLicence.IdUserLicence == user.IdUtilisateurLicence);
                }
                else if (user.IsAD)
                {
                    idARetirer = IdDestinatairesUtilisateurs.FirstOrDefault(id => id is IdDestinataireProjet idProjet && idProjet.Id == user.Sid);
                }
                else
                {
                    idARetirer = IdDestinatairesUtilisateurs.FirstOrDefault(id => id is IdDestinataireProjet idProjet && idProjet.Id == user.Identifiant);
                }

                // If no matching id exists, idARetirer is null and removing it leaves the list
                // unchanged.
                IdDestinatairesUtilisateurs.Remove(idARetirer);
                return;
            }

            // Any non-user entry is treated as a group, and every group id with that identifier is
            // removed.
            IdDestinatairesGroupes.RemoveAll(idGroupe => idGroupe.IdGroupe == dest.UtilisateurBase.Identifiant);
        }

        public void RetirerIdCreateur()
        {
            // Clears only the stored id; the Createur object is left as it is.
            IdCreateur = null;
        }

        public void RetirerIdExpediteur()
        {
            // Clears only the stored id; the Expediteur object is left as it is.
            IdExpediteur = null;
        }

        /// <summary>
        /// Insère un destinataire à la position indiquée
        /// </summary>
        /// <param name="index"></param>
        /// <param name="dest"></param>
        public void InsererDestinataire(int index, UtilisateurBaseHeritage dest)
        {
            // The index positions only the object in Destinataires; the id is always appended at
            // the end of its id list.
            Destinataires.Insert(index, dest);
            if (dest.UtilisateurBase is Utilisateur user)
            {
                IdDestinatairesUtilisateurs.Add(CreerIdExpediteur(user));
                return;
            }

            // Any entry that is not an Utilisateur is stored as a group id; unlike
            // AjouterDestinataire, no inheritance settings are copied into it.
            IdDestinatairesGroupes.Add(new IdDestinataireGroup(dest.UtilisateurBase.Identifiant));
        }

        /// <summary>
        /// Factory used while loading: the key of the stored group picks a project id or a licence
        /// id, which is reset before its values are read into it.
        /// </summary>
        private static IdDestinataireBase CreerUserMessenger(GroupePersistantDico des)
        {
            IdDestinataireBase idDest = null;

            switch (des.Cle)
            {
                case PersistanceProjetLauncher.CLE_DEFINITION_TYPENOM: idDest = new IdDestinataireProjet(); break;
                case PersistanceProjetLauncherLicence.NOM_DONNEE_BASE_DEFINITION_TYPE_TYPE: idDest = new IdDestinataireLicence(); break;
            }

            if (idDest != null)
            {
                idDest.Reset();
                return idDest;
            }

            // A stored recipient whose key matches neither id kind stops loading with an
            // exception.
            throw new InterneException("");
        }

        /// <summary>
        /// Runs after the owning object has loaded. It merges plain string recipient ids, reads the
        /// creator and sender ids, and (except for a save before execution) resolves every id to
        /// rebuild Destinataires, Createur and Expediteur.
        /// </summary>
        public void OwnerChargementFini(GroupePersistantDico groupe, EnumEnregistrerArgs args, Projet projet, PersistanceProjetBase persistanceProjet)
        {
            if (groupe.Contains(CLE_DESTINATAIRES_UTILISATEUR))
            {
                var listId = new List<string>();
                // The ids are read and their key removed from the group; each id is resolved to a
                // user and turned into the matching id kind.
                groupe.FillIListAndRemove(listId, CLE_DESTINATAIRES_UTILISATEUR, null);
                foreach (var id in listId)
                {
                    // Unknown ids and ids that resolve to a group yield null and are skipped;
                    // AddIfNotContains prevents duplicates.
                    IdDestinataireBase idDest = GetIdDestinataire(id, projet, persistanceProjet);
                    if (idDest != null)
                    {
                        IdDestinatairesUtilisateurs.AddIfNotContains(idDest);
                    }
                }
            }

            var iddests = LireIdExpediteurCreateur(groupe, projet, persistanceProjet);
            IdCreateur = iddests.Createur;
            IdExpediteur = iddests.Expediteur;                

            
            // When saving before execution, only the ids are refreshed; resolving users and groups
            // is skipped.
            if (args != EnumEnregistrerArgs.SauvegardeAvantExecution)
            {
                var utilisateursToRemove = new List<IdDestinataireBase>();

                // On parcourt la liste
                foreach (var item in IdDestinatairesUtilisateurs.ToList())
                {
                    var localUtilisateur = GetUtilisateurByIdDestinateireBase(item, projet, persistanceProjet);

                    if (localUtilisateur != null)
                    {
                        // Alignement user licence
                        if (item is IdDestinataireProjet)
                        {
                            if (localUtilisateur is Utilisateur utilisateurSid)
                            {
                                // An AD user who also has a licence is switched from its Sid-based
                                // project id to a licence id; the new id is appended to the live
                                // list and is not visited by this loop.
                                if (localUtilisateur.IsAD && utilisateurSid.IsUserLicence)
                                {
                                    var userToRemove = IdDestinatairesUtilisateurs.FirstOrDefault(x => x is IdDestinataireProjet idProjet && idProjet.Id == localUtilisateur.Sid);
                                    IdDestinatairesUtilisateurs.Remove(userToRemove);
                                    IdDestinatairesUtilisateurs.Add(new IdDestinataireLicence(utilisateurSid.IdUtilisateurLicence, utilisateurSid.Login, utilisateurSid.Email, utilisateurSid.Sid));
                                }
                            }
                        }

                        // A resolved user is added to Destinataires only once, matched by
                        // identifier.
                        if (!Destinataires.Exists(idDest => idDest.GetIdentifiant() == localUtilisateur.Identifiant))
                        {
                            Destinataires.Add(new UtilisateurBaseHeritage(localUtilisateur));
                        }
                    }
                    else
                    {
                        // Ids that no longer resolve are collected and removed after the loop, so
                        // the next run no longer tries them.
                        utilisateursToRemove.Add(item);
                    }
                }

                foreach (var i in utilisateursToRemove)
                {
                    IdDestinatairesUtilisateurs.Remove(i);
                }


                // Only valid group ids are resolved; if the group is already in Destinataires, its
                // inheritance settings are refreshed, otherwise a new entry is created.
                foreach (var item in IdDestinatairesGroupes.Where(x => x.IsValid()))
                {
                    var localGroupe = GetUtilisateurById(item.IdGroupe, projet, persistanceProjet);
                    if (localGroupe != null)
                    {
                        var userAInserer = Destinataires.FirstOrDefault(dest => dest.GetIdentifiant() == localGroupe.Identifiant);
                        if (userAInserer != null)
                        {
                            userAInserer.Heritage.Copy(item.Heritage, CopyArgs.Defaut);
                        }
                        else
                        {
                            var newUserGroupe = new UtilisateurBaseHeritage(localGroupe);
                            // GetUtilisateurById can return a user when the id matches one, so
                            // inheritance settings are copied only when a group was actually
                            // found.
                            if (localGroupe is UtilisateurGroupe userG)
                            {
                                newUserGroupe.Heritage.Copy(item.Heritage, CopyArgs.Defaut);
                            }

                            Destinataires.Add(newUserGroupe);
                        }
                    }
                     
                }

                // Resolves the ids read above into objects; the setters may then rewrite
                // IdCreateur and IdExpediteur in the resolved user's id kind.
                ChargerCreateurExpediteur(IdCreateur, IdExpediteur, projet, persistanceProjet);
            }
        }

        /// <summary>
        /// Resolves an id and turns it into a recipient id only when it names a user; groups and
        /// unknown ids give null.
        /// </summary>
        private static IdDestinataireBase GetIdDestinataire(string userId, Projet projet, PersistanceProjetBase persistanceProjet)
        {
            UtilisateurBase user = GetUtilisateurById(userId, projet, persistanceProjet);
            if (user != null)
            {
                if (user is Utilisateur us)
                {
                    return CreerIdExpediteur(us);
                }
            }

            return null;
        }

        /// <summary>
        /// Id kind chosen by the user: licence users get a licence id (licence number, login,
        /// email, Sid), AD users a project id holding the Sid, and all others a project id holding
        /// the Identifiant.
        /// </summary>
        private static IdDestinataireBase CreerIdExpediteur(Utilisateur user)
        {
            if (user.IsUserLicence)
            {
                return new IdDestinataireLicence(user.IdUtilisateurLicence, user.Login, user.Email, user.Sid);
            }
            else if (user.IsAD)
            {
                return new IdDestinataireProjet() { Id = user.Sid };
            }

            return new IdDestinataireProjet() { Id = user.Identifiant };
        }

        /// <summary>
        /// Charge les identifiants du créateur et de l'expéditeur de la diffusion
        /// </summary>
        /// <param name="groupe"></param>
        /// <param name="projet"></param>
        /// <param name="persistanceProjet"></param>
        /// <returns></returns>
        internal static (IdDestinataireBase Createur, IdDestinataireBase Expediteur) LireIdExpediteurCreateur(GroupePersistantDico groupe, Projet projet, PersistanceProjetBase persistanceProjet)
        {
            // Both values stay null when their keys are absent, which ChargerCreateurExpediteur
            // treats as no creator or sender.
            IdDestinataireBase createur = null;
            IdDestinataireBase expediteur = null;

            if(groupe.Contains(CLE_CREATEUR))
            {
                // Plain string ids are read first; each key is removed from the group once read.
                createur = GetIdDestinataire(groupe.GetProprieteAndRemove(CLE_CREATEUR), projet, persistanceProjet);
            }

            if(groupe.Contains(CLE_EXPEDITEUR))
            {
                expediteur = GetIdDestinataire(groupe.GetProprieteAndRemove(CLE_EXPEDITEUR), projet, persistanceProjet);
            }

            // A licence-id subgroup, when present, overrides the plain value: its first entry is
            // loaded as a full id through the key-based factory.
            if(groupe.Contains(CLE_CREATEUR_IDLICENCE))
            {
                var groupCreateur = groupe.GetGroupeDicoAndRemove(CLE_CREATEUR_IDLICENCE);
                if (groupCreateur != null)
                {
                    var firstValue = groupCreateur.FirstOrDefault();
                    // If the first entry is not a dictionary, the value read from the plain key,
                    // or null, is kept.
                    if (firstValue is GroupePersistantDico dico)
                    {
                        createur = CreerUserMessenger(dico);
                        dico.ChargerIEnregistrable(false, EnumEnregistrerArgs.Defaut, createur);
                    }
                }
            }

            if (groupe.Contains(CLE_EXPEDITEUR_IDLICENCE))
            {
                var groupExpediteur = groupe.GetGroupeDicoAndRemove(CLE_EXPEDITEUR_IDLICENCE);
                if (groupExpediteur != null)
                {
                    var firstValue = groupExpediteur.FirstOrDefault();
                    if (firstValue is GroupePersistantDico dico)
                    {
                        expediteur = CreerUserMessenger(dico);
                        dico.ChargerIEnregistrable(false, EnumEnregistrerArgs.Defaut, expediteur);
                    }
                }
            }

            return (createur, expediteur);
        }

        private void SauvegarderCreateurExpediteur(GroupePersistantDico groupe)
        {
            // Despite its name, this writes only the last sending date, and only when one is set.
            GroupePersistantDico dico = CreerGroupeDateExpedition();
            if (dico != null)
                groupe.Add(dico);
        }

        private void SauvegarderIdDestinataireCreateurExpediteur(GroupePersistantDico fiche, EnumEnregistrerArgs EnumEnregistrerArgs)
        {
            // Each id goes into its own subgroup under the *_IDLICENCE key, which is the layout
            // LireIdExpediteurCreateur reads back by taking the first entry.
            if(IdExpediteur != null)
            {
                GroupePersistantDico dico = new GroupePersistantDico(CLE_EXPEDITEUR_IDLICENCE);
                fiche.Add(dico);
                dico.AjouterIEnregistrable(EnumEnregistrerArgs, IdExpediteur, false, IdExpediteur.Cle);
            }
            if(IdCreateur != null)
            {
                GroupePersistantDico dico = new GroupePersistantDico(CLE_CREATEUR_IDLICENCE);
                fiche.Add(dico);
                dico.AjouterIEnregistrable(EnumEnregistrerArgs, IdCreateur, false, IdCreateur.Cle);
            }

            // On ne sauvegarde la liste des groupes que lorsqu'on a sauvegarder seulement
            if (EnumEnregistrerArgs.IsIn(EnumEnregistrerArgs.Defaut, EnumEnregistrerArgs.EnregistrerExportation))
            {
                // For a normal save or an export, only group ids whose inheritance level matches
                // NiveauHeritageAEnregistrer are written, and nothing is written when none match.
                var groupesPresentsDansLaDiffusion = IdDestinatairesGroupes.Where(EstADroitDAjouterGroupe).ToList();
                if (groupesPresentsDansLaDiffusion.Count > 0)
                {
                    fiche.AjouterFromList(EnumEnregistrerArgs, groupesPresentsDansLaDiffusion, CLE_DESTINATAIRES_GROUPE);
                }
            }
            else
            {
                // Every other save mode writes all group ids, even when the list is empty.
                fiche.AjouterFromList(EnumEnregistrerArgs, IdDestinatairesGroupes, CLE_DESTINATAIRES_GROUPE);
            }
        }

        /// <summary>
        /// Despite its name, this loads the recipient group ids, which are stored either as plain
        /// strings or as full dictionaries, and then flags client-created extensions.
        /// </summary>
        private RetourAvecListErreur ChargerCreateurExpediteur(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            var retour = new RetourAvecListErreur();
            if (groupe.Contains(CLE_DESTINATAIRES_GROUPE))
            {
                foreach (var item in groupe.GetGroupeListAndRemove(CLE_DESTINATAIRES_GROUPE))
                {
                    if (item is ProprieteString prop)
                    {
                        IdDestinatairesGroupes.Add(new IdDestinataireGroup(prop.Valeur));
                    }
                    else if (item is GroupePersistantDico dico)
                    {
                        IdDestinataireGroup idDestinataireG = new IdDestinataireGroup();
                        idDestinataireG.Charger(dico, args, false);
                        IdDestinatairesGroupes.Add(idDestinataireG);
                    }
                }
            }
            
            // An extension that is not locked and carries a product key is marked as created by
            // the client.
            if(!InfoExtension.Heritage.IsItemVerrouilled && !InfoExtension.CleProduit.IsStringNullOrEmpty())
                InfoExtension.IsCreeParClient = true;

            // The returned list is never filled here, so this step always reports success.
            return retour;
        }

        private bool EstADroitDAjouterGroupe(IdDestinataireGroup grp)
        {
            // Used as the filter on group ids during save, tying what is written to the
            // diffusion's inheritance level.
            return grp.Heritage.IsNiveauAEnregistrer(NiveauHeritageAEnregistrer);
        }

        private RetourAvecErreur ChargerHeritages(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            // Raises the inheritance level of each group id already in the list when it runs;
            // Charger calls it before the group ids are read from the group.
            foreach (var item in IdDestinatairesGroupes)
            {
                item.Heritage.AugmenterHeritage();
            }

            return RetourAvecErreur.OperationReussie;
        }

        
        #endregion

        #region "Heritage"

        /// <summary>
        /// Returns a blank instance through the serialization constructor, for the copy machinery
        /// to fill.
        /// </summary>
        public override ICopyable CreerInstance()
        {
            return new DiffusionLocal();
        }

        /// <summary>
        ///     Chargement de l'instance à partir du Dictionnaire générique
        /// </summary>
        /// <param name="groupe"></param>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            var retour = new RetourAvecListErreur();
            // A base load failure returns immediately, before any field of this class is read.
            var retourBase = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retourBase.IsOperationReussie)
                return retourBase;

            RetourAvecErreur retourHeritage = ChargerHeritages(groupe, args, isChargerDepuisGray);
            if (!retourHeritage.IsOperationReussie)
            {
                retour.Add(retourHeritage);
                return retour;
            }

            // Each value is read and its key removed, with defaults: empty id, today's date, false
            // flags.
            Identifiant = groupe.GetProprieteAndRemove(CLE_ID, defaut: string.Empty);
            DateCreation = groupe.GetProprieteDateTimeAndRemove(CLE_DATE_CREATION, null, DateTime.Today);            
            // Missing file entries are built with CreerFichierDiffused so their subtype follows
            // Type; item errors are collected instead of stopping the load.
            retour.AddRange(groupe.GetListAndRemove(ListeFichierDiffused, isChargerDepuisGray, args, CLE_LISTE_FICHIERS_DIFFUSION, valeurParDefaut: (g) => CreerFichierDiffused()));
            IsJoindreFichiersDiffused = groupe.GetProprieteAndRemove(CLE_JOINDRE_FICHIERS_DIFFUSED, defaut: false);
            // Both email settings load into the instances created by Initialiser rather than
            // replacing them.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, EmailInformation, CLE_EMAIL_INFO);
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, EmailErreur, CLE_EMAIL_ERREUR);            
            retour.AddRange(groupe.GetListAndRemove(Conditions, isChargerDepuisGray, args, CLE_CONDITIONS, valeurParDefaut: d => new ConditionMessenger()));
            IsDiffusionPublic = groupe.GetProprieteAndRemove(CLE_IS_DIFFUSION_PUBLIC, defaut: false);

            // Recipient ids are read only when stored, using CreerUserMessenger to pick each
            // entry's id kind from its key.
            if (groupe.Contains(CLE_DESTINATAIRES_UTILISATEUR))
            {
                retour.AddRange(groupe.GetListAndRemove(IdDestinatairesUtilisateurs, isChargerDepuisGray, args, CLE_DESTINATAIRES_UTILISATEUR, valeurParDefaut: des => CreerUserMessenger(des)));
            }

            IdentifiantLangue = groupe.GetProprieteAndRemove(CLE_LANGUE);

            // Group ids are loaded last; their errors are appended, but the method still returns
            // normally.
            RetourAvecListErreur retourCreateurExpediteur = ChargerCreateurExpediteur(groupe, args, isChargerDepuisGray);
            if(!retourCreateurExpediteur.IsOperationReussie)
                retour.AddRange(retourCreateurExpediteur);

            return retour;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Base fields are written first, then the last sending date, then this class's keys;
            // Charger removes these same keys as it reads them.
            base.Enregistrer(groupe, args);
            SauvegarderCreateurExpediteur(groupe);
            groupe.AjouterValeur(Identifiant, CLE_ID, string.Empty);
            // Type is written for readers of the stored data, but Charger does not read it back,
            // because the getter fixes it.
            groupe.AjouterValeur(Type, CLE_TYPE);
            groupe.AjouterValeur(DateCreation, CLE_DATE_CREATION);
            groupe.AjouterFromList(args, ListeFichierDiffused, CLE_LISTE_FICHIERS_DIFFUSION);
            groupe.AjouterValeur(IsJoindreFichiersDiffused, CLE_JOINDRE_FICHIERS_DIFFUSED, false);
            groupe.AjouterIEnregistrable(args, EmailInformation, false, CLE_EMAIL_INFO);
            groupe.AjouterIEnregistrable(args, EmailErreur, false, CLE_EMAIL_ERREUR);
            groupe.AjouterFromList(args, Conditions, CLE_CONDITIONS);
            groupe.AjouterValeur(IsDiffusionPublic, CLE_IS_DIFFUSION_PUBLIC, false);
            // Only ids are saved for recipients, creator and sender; the resolved objects are
            // rebuilt after loading.
            groupe.AjouterFromList(args, IdDestinatairesUtilisateurs, CLE_DESTINATAIRES_UTILISATEUR);

            groupe.AjouterValeur(IdentifiantLangue, CLE_LANGUE);

            // Creator and sender ids and the filtered group ids are written last, through their
            // own subgroups.
            SauvegarderIdDestinataireCreateurExpediteur(groupe, args);
        }

        /// <summary>
        ///     Copies the specified diffusion.
        /// </summary>
        /// <param name="elementACopier">The diffusion.</param>
        /// <param name="copyArgs"></param>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            var diffusion = elementACopier as DiffusionLocal;
            // Copying from anything other than a DiffusionLocal fails with an exception naming
            // both types.
            if (diffusion == null)
                throw new InterneException(Traduction.strErreurCopieType + elementACopier.GetType() + " vers " + GetType());

            IsCharged = diffusion.IsCharged;
            Identifiant = diffusion.Identifiant;
            DateCreation = diffusion.DateCreation;
            // Files, conditions and id lists are copied into the existing lists through
            // Cloneur.CopyList using copyArgs.
            Cloneur.CopyList(ListeFichierDiffused, diffusion.ListeFichierDiffused, copyArgs, null);
            // A new list is created, but it holds the same recipient entries as the source.
            Destinataires = new List<UtilisateurBaseHeritage>(diffusion.Destinataires);
            // These setters recompute IdExpediteur and IdCreateur from the users; the assignments
            // below then replace those ids with clones of the source's ids, so the copy ends with
            // the source's exact ids.
            Expediteur = diffusion.Expediteur;
            Createur = diffusion.Createur;
            IsJoindreFichiersDiffused = diffusion.IsJoindreFichiersDiffused;
            EmailInformation.Copy(diffusion.EmailInformation, copyArgs);
            EmailErreur.Copy(diffusion.EmailErreur, copyArgs);
            Cloneur.CopyList(Conditions, diffusion.Conditions, copyArgs, null);
            DateDerniereExpedition = diffusion.DateDerniereExpedition;
            IsDiffusionPublic = diffusion.IsDiffusionPublic;
            Cloneur.CopyList(IdDestinatairesUtilisateurs, diffusion.IdDestinatairesUtilisateurs, copyArgs, null);
            Cloneur.CopyList(IdDestinatairesGroupes, diffusion.IdDestinatairesGroupes, copyArgs, null);

            // The ids are cloned from the source; a null source id gives a null target id.
            IdExpediteur = diffusion.IdExpediteur != null ? Cloneur.Cloner(diffusion.IdExpediteur) : null;
            IdCreateur = diffusion.IdCreateur != null ? Cloneur.Cloner(diffusion.IdCreateur) : null;

            IdentifiantLangue = diffusion.IdentifiantLangue;
        }

        #endregion

        #region " Chargement / Lancement "

        /// <summary>
        ///     Initialisation des variables de cette instance (a commenter si non desirer.)
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();
            // Every field returns to its default; the ids are reset explicitly because assigning
            // null to Expediteur and Createur does not clear them.
            IsCharged = false;
            DateCreation = DateTime.Today;
            ListeFichierDiffused = new List<FichierDiffused>();
            Destinataires = new List<UtilisateurBaseHeritage>();
            Expediteur = null;
            Createur = null;
            IsJoindreFichiersDiffused = false;
            // Fresh instances are needed here because Charger and Copy fill these objects in
            // place.
            EmailInformation = new EmailInformation();
            EmailErreur = new EmailInformation();
            Conditions = new List<ConditionMessenger>();
            IsDiffusionPublic = false;
            IdDestinatairesUtilisateurs = new List<IdDestinataireBase>();
            IdDestinatairesGroupes = new List<IdDestinataireGroup>();
            IdExpediteur = null;
            IdCreateur = null;
            IdentifiantLangue = null;
        }

        #endregion

        /// <summary>
        /// Root key of the stored diffusion, returned for every instance.
        /// </summary>
        public override string Cle => CLE_RACINE;
    }
}
