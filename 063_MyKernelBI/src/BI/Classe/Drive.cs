/*
 * Holds one storage account (name, type, professional flag, encrypted key, service resource) plus
 * two in-memory token caches, one for user tokens and one for model tokens, each keyed by a string
 * id. Charger first resets the object through Initialiser, then reads each property from a
 * GroupePersistantDico and removes the keys it consumes; Enregistrer writes the same keys back
 * with the same defaults. The attribute-driven persistence skips the token dictionaries, so they
 * are written and read by hand as two lists, TokensUtilisateurs and TokensModele, where each entry
 * carries its id and the token's own data. Copy transfers every property from another Drive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using MyCore.FW.Classe;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyException.FW.Classe;
using GalroVik.FW.Cryptage;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// La classe du Drive (compte) de l'utilisateur qui utilise le logiciel. 
    /// </summary>
    [ClasseAutomatized(Cle = "OneDriveProperties", HasPostCharger = true, HasPostEnregistrer = true)]
    public sealed partial class Drive : IIdentifiableModifiable, ICopyable, IEnregistrable
    {
        #region Variables

        private string nom;
        private string description;
        private string identifiant;
        private EnumTypeDrive typeDrive;
        private bool isDrivePro;
        /// <summary>
        /// Backing field of CleOneDriveProCrypted; it holds a value encrypted with MyDES, never a
        /// plain key.
        /// </summary>
        private string cleOneDrivePro;
        private string serviceResource;



        #endregion

        #region Constructeur

        /// <summary>
        /// Starts from the same defaults that Charger restores, so a fresh instance and a freshly
        /// loaded one begin in the same state.
        /// </summary>
        public Drive()
        {
            Initialiser();
        }

        /// <summary>
        /// Creates a drive with an identifier generated for the given project; the type can only be
        /// set here or by loading and copying, because its setter is private.
        /// </summary>
        public Drive(Projet projet, EnumTypeDrive typeDeDrive) : this()
        {
            Identifiant = GenerateurIdentifiant.GenererIdentifiant<Drive>(projet, false, null);
            TypeDeDrive = typeDeDrive;
        }

        #endregion

        #region Proprietes

        /// <summary>
        /// Le nom du drive (pour les drives de base, c'est rempli avec un texte par défaut (ex : "Drive OneDrive personnel")).
        /// </summary>
        [ProprieteAutomatized(Cle = "Name", ValeurParDefaut = "")]
        public string Nom
        {
            get => nom;
            set => nom = value;
        }

        /// <summary>
        /// La description du drive.
        /// </summary>
        [ProprieteAutomatized(Cle = "Description", ValeurParDefaut = "")]
        public string Description
        {
            get => description;
            set => description = value;
        }

        /// <summary>
        /// L'identifiant unique du drive.
        /// </summary>
        [ProprieteAutomatized(Cle = "ID", ValeurParDefaut = "")]
        public string Identifiant { get => identifiant; private set => identifiant = value; }
        /// <summary>
        /// Explicit interface implementation, so callers can reach the private Identifiant setter
        /// only through IIdentifiableModifiable.
        /// </summary>
        void IIdentifiableModifiable.SetIdentifiant(string identifiant)
        {
            Identifiant = identifiant;
        }

        /// <summary>
        /// Le type du drive.
        /// </summary>
        [ProprieteAutomatized(Cle = "TypeDrive", ValeurParDefaut = EnumTypeDrive.OneDrive)]
        public EnumTypeDrive TypeDeDrive { get => typeDrive; private set => typeDrive = value; }

        /// <summary>
        /// Si il s'agit d'un OneDrive PRO.
        /// </summary>
        [ProprieteAutomatized(Cle = "IsOneDrivePro", ValeurParDefaut = false)]
        public bool IsDrivePro
        {
            get => isDrivePro;
            set => isDrivePro = value;
        }

        /// <summary>
        /// Le clé utilisé par le drive quand c'est un OneDrive Pro (nom du modèle de classe partagé utilisateur crypté).
        /// </summary>
        [ProprieteAutomatized(Cle = "OneDriveProKey", ValeurParDefaut = "$MyDES.Crypter(String.Empty, Nom)$")]
        public string CleOneDriveProCrypted
        {
            get => cleOneDrivePro;
            set => cleOneDrivePro = value;
        }

        /// <summary>
        /// Le lien d'accès du OneDrive Pro.
        /// </summary>
        [ProprieteAutomatized(Cle = "OneDriveProServiceResource", ValeurParDefaut = "")]
        public string ServiceResource
        {
            get => serviceResource;
            set => serviceResource = value ;
        }


        /// <summary>
        /// User tokens keyed by id; the automated attribute handling skips them, but
        /// EnregistrerTokens and ChargerTokens write and read them under the key
        /// TokensUtilisateurs.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new Dictionary<string, TokenBase>()$")]
        public Dictionary<string, TokenBase> TokensUtilisateurs;

        /// <summary>
        /// Model tokens keyed by id; like the user tokens, they are handled by hand under the key
        /// TokensModele.
        /// </summary>
        [ProprieteAutomatized(IsPersistant = false, ValeurParDefaut = "$new Dictionary<string, TokenBase>()$")]
        public Dictionary<string, TokenBase> TokensModele;


        /// <summary>
        /// Looks in the model dictionary or the user dictionary depending on isModele and returns
        /// null when the id is absent; a null id makes the dictionary lookup throw.
        /// </summary>
        public TokenBase GetToken(string id, bool isModele)
        {
            if (isModele)
            {
                if (TokensModele.TryGetValue(id, out var tokenBase))
                    return tokenBase;
            }
            else
            {
                if (TokensUtilisateurs.TryGetValue(id, out var tokenBase))
                    return tokenBase;
            }
            return null;
        }

        /// <summary>
        /// Inserts or overwrites, so the last token added for an id wins and a repeated id never
        /// raises a duplicate-key exception.
        /// </summary>
        public void AddToken(string id, TokenBase token, bool isModele)
        {
            if (isModele)
            {
                if (TokensModele.ContainsKey(id))
                    TokensModele[id] = token;
                else
                    TokensModele.Add(id, token);
            }
            else
            {
                if (TokensUtilisateurs.ContainsKey(id))
                    TokensUtilisateurs[id] = token;
                else
                    TokensUtilisateurs.Add(id, token);
            }
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Builds one list group under cle with one dictionary group per entry. Each group is named
        /// after the token's Cle and stores the entry key as ID, then the token writes its own
        /// values into it. A null token still gives a group that holds only the ID and has a null
        /// name.
        /// </summary>
        private static GroupePersistantList EnregistrerToken(string cle, Dictionary<string, TokenBase> tokens,
            EnumEnregistrerArgs args)
        {
            var listTokens = new GroupePersistantList(cle, tokens.Count);
            foreach (var kvp in tokens)
            {
                var groupeTemp = new GroupePersistantDico(kvp.Value?.Cle);
                groupeTemp.AjouterValeur(kvp.Key, "ID");
                
                kvp.Value?.Enregistrer(groupeTemp, args);
                listTokens.Add(groupeTemp);
            }

            return listTokens;
        }

        /// <summary>
        /// Reads the list stored under cle back into tokens. Entries are added, not merged, so
        /// tokens must be empty, as it is after Initialiser in Charger; a repeated ID makes
        /// Dictionary.Add throw.
        /// </summary>
        private static RetourAvecListErreur ChargerToken(string cle, Dictionary<string, TokenBase> tokens,
            GroupePersistantDico groupe,
            EnumEnregistrerArgs args)
        {
            var listInfoRetour = new RetourAvecListErreur();

            // Removes the list from the group so it is not read again; when the list is missing,
            // tokens stays untouched and the call counts as a success.
            var groupeList = groupe.GetGroupeListAndRemove(cle);
            if (groupeList == null)
            {
                // Pour les versions plus ancienne qui ne l'avait pas 
                return listInfoRetour;
            }

            foreach (var groupeDico in groupeList.OfType<GroupePersistantDico>())
            {
                // TypeToken is read but not removed, so it stays in the group passed to
                // ChargerIEnregistrable; when it is missing, OAuth is used.
                var typeToken = groupeDico.GetPropriete<EnumTypeToken>("TypeToken", string.Empty, EnumTypeToken.OAuth);
                // EnregistrerToken wrote the ID next to the token's data, so it is taken out here
                // before the token loads the rest.
                var id = groupeDico.GetProprieteAndRemove("ID", string.Empty);

                TokenBase token;
                switch (typeToken)
                {
                    case EnumTypeToken.OAuth:
                        token = new TokenOAuth();
                        break;
                    case EnumTypeToken.Graph:
                        token = new TokenGraph();
                        break;
                    default:
                        // A token type other than OAuth or Graph stops the whole load with an
                        // exception.
                        throw new ArgumentOutOfRangeException();
                }

                groupeDico.ChargerIEnregistrable(false, args, token);
                tokens.Add(id, token);
            }

            return new RetourAvecListErreur();
        }

        /// <summary>
        /// Writes user tokens before model tokens, each as its own list group inside the drive's
        /// group.
        /// </summary>
        private void EnregistrerTokens(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            var reg = EnregistrerToken("TokensUtilisateurs", TokensUtilisateurs, args);

            groupe.Add(reg);
            var tokensModele = EnregistrerToken("TokensModele", TokensModele, args);
            groupe.Add(tokensModele);
        }

        /// <summary>
        /// Stops at the first list that fails and returns its result, so model tokens are not
        /// loaded when user tokens fail.
        /// </summary>
        private RetourAvecListErreur ChargerTokens(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // TokensUtilisateurs
            var r = ChargerToken("TokensUtilisateurs", TokensUtilisateurs, groupe, args);
            if (!r.IsOperationReussie) return r;

            // TokensModele
            r = ChargerToken("TokensModele", TokensModele, groupe, args);
            if (!r.IsOperationReussie) return r;

            return new RetourAvecListErreur();
        }

        /// <summary>
        /// Professional drives show their own Nom; other drives show a translated label for
        /// OneDrive or Google Drive, and any other type gives null.
        /// </summary>
        public string NomAAfficher()
        {
            if (IsDrivePro) return Nom;
            return TypeDeDrive switch
            {
                EnumTypeDrive.OneDrive => Traduction.rs_CompteOneDrive,
                EnumTypeDrive.GoogleDrive => Traduction.rs_CompteGoogleDrivePerso,
                _ => null,
            };
        }



        #endregion

        #region ICopyable

        public ICopyable CreerInstance()
        {
            return new Drive();
        }

        /// <summary>
        /// Resets every field first, so values and tokens from an earlier load never survive; each
        /// key is then read with its default and removed from the group.
        /// </summary>
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args,
            bool isChargerDepuisGray)
        {
            Initialiser();

            var info = new RetourAvecListErreur();

            Nom = groupe.GetProprieteAndRemove("Name", null, string.Empty);
            Description = groupe.GetProprieteAndRemove("Description", null, string.Empty);
            Identifiant = groupe.GetProprieteAndRemove("ID", null, string.Empty);
            TypeDeDrive = groupe.GetProprieteAndRemove<EnumTypeDrive>("TypeDrive", null, EnumTypeDrive.OneDrive);
            IsDrivePro = groupe.GetProprieteAndRemove<bool>("IsOneDrivePro", null, false);
            // Nom was loaded just above, so the fallback key is encrypted from the loaded name and
            // not from the empty one set by Initialiser.
            CleOneDriveProCrypted =
                groupe.GetProprieteAndRemove("OneDriveProKey", null, MyDES.Crypter(String.Empty, Nom));
            ServiceResource = groupe.GetProprieteAndRemove("OneDriveProServiceResource", null, string.Empty);

            // Token errors are added to the result, but the properties already loaded above are
            // kept.
            var rChargerToken = ChargerTokens(groupe, args);
            if (!rChargerToken.IsOperationReussie) info.AddRange(rChargerToken);

            return info;
        }

        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Each value is written under the same key and with the same default that Charger uses
            // to read it back.
            groupe.AjouterValeur(Nom, "Name", string.Empty);
            groupe.AjouterValeur(Description, "Description", string.Empty);
            groupe.AjouterValeur(Identifiant, "ID", string.Empty);
            groupe.AjouterValeur(TypeDeDrive, "TypeDrive", EnumTypeDrive.OneDrive);
            groupe.AjouterValeur(IsDrivePro, "IsOneDrivePro", false);
            groupe.AjouterValeur(CleOneDriveProCrypted, "OneDriveProKey", MyDES.Crypter(String.Empty, Nom));
            groupe.AjouterValeur(ServiceResource, "OneDriveProServiceResource", string.Empty);

            EnregistrerTokens(groupe, args);
        }

        /// <summary>
        /// Throws InterneException when the source is not a Drive.
        /// </summary>
        public void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {

            if (elementACopier is not Drive other)
            {
                throw new InterneException($"Impossible de copier le type [{elementACopier.GetType()}] dans [{GetType()}");
            }
            
            Nom = other.Nom;
            Description = other.Description;
            Identifiant = other.Identifiant;
            TypeDeDrive = other.TypeDeDrive;
            IsDrivePro = other.IsDrivePro;
            CleOneDriveProCrypted = other.CleOneDriveProCrypted;
            ServiceResource = other.ServiceResource;
            // The dictionaries are assigned by reference, so after the copy both drives share the
            // same token dictionaries and a token added to one also shows in the other.
            TokensUtilisateurs = other.TokensUtilisateurs;
            TokensModele = other.TokensModele;
        }

        /// <summary>
        /// Nom is set before the key so the default key is encrypted from the empty name; both
        /// token dictionaries are recreated, which drops any earlier tokens.
        /// </summary>
        private void Initialiser()
        {
            Nom = string.Empty;
            Description = string.Empty;
            Identifiant = string.Empty;
            TypeDeDrive = EnumTypeDrive.OneDrive;
            IsDrivePro = false;
            CleOneDriveProCrypted = MyDES.Crypter(string.Empty, Nom);
            ServiceResource = string.Empty;
            TokensUtilisateurs = new Dictionary<string, TokenBase>();
            TokensModele = new Dictionary<string, TokenBase>();
        }

        public string Cle => "Token";

        #endregion

        #region Privee

        #endregion
    }
}
