/*
 * Holds OAuth client-credential settings (client id, client secret as stored, authority URI and a
 * list of scopes) and takes them through the load, save, copy and initialise steps of
 * AuthentificationParametresBase. Charger and Enregistrer each call the base first and then read
 * or write the same four literal keys, so those keys must stay in step with each other and with
 * the attributes. Scope travels as a list through the persistence group and as a ';'-joined string
 * through SetScopesFromString and GetScopesAsString.
 */
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Authentification;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW;
using MyPersistance.FW.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.Authentification
{
    [ClasseAutomatized(Cle = "ClientCredential")]
    public class AuthentificationClientCredentialParametres : AuthentificationParametresBase, ICopyable, IEnregistrable
    {
        public AuthentificationClientCredentialParametres()
        {
        }

        protected AuthentificationClientCredentialParametres(IAuthentificationParametres authentificationParametresBase) : base(authentificationParametresBase)
        {
        }

        public override EnumTypeAuthentification Type => EnumTypeAuthentification.ClientCredentials;

        public override ICopyable CreerInstance()
        {
            // Passes this instance to the protected constructor, so the base constructor receives
            // the current parameters.
            return new AuthentificationClientCredentialParametres(this);
        }

        [ProprieteAutomatized(
            Cle = nameof(ClientId),
            ValeurParDefaut = ""
        )]
        public string ClientId { get; set; }

        [ProprieteAutomatized(
            Cle = nameof(ClientSecret),
            ValeurParDefaut = ""
        )]
        public string ClientSecret { get; set; }

        [ProprieteAutomatized(
            Cle = nameof(AutorityUri),
            ValeurParDefaut = ""
        )]
        public string AutorityUri { get; set; }

        /// <summary>
        /// The default is a "$...$" creation text rather than a value. The protected setter means
        /// outside code replaces the list only through SetScopesFromString.
        /// </summary>
        [ProprieteAutomatized(
            Cle = nameof(Scope),
            ValeurParDefaut = "$d => new ()$",
            TypeDeCopie = EnumCasDeCopie.ListeDeTypeDeBase
        )]
        public List<string> Scope { get; protected set; }

        public void SetScopesFromString(string scope)
        {
            // Split has no trimming and keeps empty entries: "a;b" gives [a, b], "a;;b" gives [a,
            // "", b], and "" gives one empty entry. A null argument throws.
            Scope = scope.Split(';').ToList();
        }

        public string GetScopesAsString()
        {
            // [a, b] gives "a;b"; an empty list gives "".
            return string.Join(";", Scope);
        }

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur resultat = new RetourAvecListErreur();

            RetourAvecListErreur resultatClasseMere = base.Charger(groupe, args, isChargerDepuisGray);
            // A failed base load is returned as it is, before any key of this class is read.
            if (!resultatClasseMere.IsOperationReussie)
            {
                return resultatClasseMere;
            }

            ClientId = groupe.GetProprieteAndRemove("ClientId");
            ClientSecret = groupe.GetProprieteAndRemove("ClientSecret");
            AutorityUri = groupe.GetProprieteAndRemove("AutorityUri");
            // Fills the existing Scope list rather than creating one, so Scope must already be a
            // list here.
            groupe.FillIListAndRemove(Scope, "Scope");

            return resultat;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            // Base values are written first, in the same order that Charger reads them.
            base.Enregistrer(groupe, args);
            
            groupe.AjouterValeur(ClientId, "ClientId");
            groupe.AjouterValeur(ClientSecret, "ClientSecret");
            groupe.AjouterValeur(AutorityUri, "AutorityUri");
            groupe.AjouterFromIList(Scope, "Scope");
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);

            // The check comes after base.Copy, so when the type is wrong the base fields have
            // already been copied before the exception.
            if (elementACopier is not AuthentificationClientCredentialParametres parametres)
            {
                throw new InterneException("Mauvais type d'argument. Donné=" + elementACopier.GetType() + ", Attendu=" + GetType());
            }

            ClientId = parametres.ClientId;
            ClientSecret = parametres.ClientSecret;
            AutorityUri = parametres.AutorityUri;
            // A new list, so later changes to either object's Scope do not reach the other.
            Scope = new List<string>(parametres.Scope);
        }

        protected override void Initialiser()
        {
            base.Initialiser();
            
            // Empty strings and an empty list match the "" defaults on the attributes.
            ClientId = string.Empty;
            ClientSecret = string.Empty;
            AutorityUri = string.Empty;
            Scope = new List<string>();
        }

        public override string Cle => GetCleSerialized<AuthentificationClientCredentialParametres>();
    }
}
