/*
 * Login and password parameters, with the password held as MotDePasseCrypted and persisted under
 * the key "Password". Charger and Enregistrer run the base first and then read or write the same
 * two keys. Copy requires a source of this type, and Initialiser sets both fields to empty
 * strings.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Authentification;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW;
using MyPersistance.FW.Helper;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.Authentification
{
    [ClasseAutomatized(Cle = "LoginPassword")]
    public class AuthentificationLoginMotDePasseParametres : AuthentificationParametresBase, ICopyable, IEnregistrable
    {
        public AuthentificationLoginMotDePasseParametres()
        {
        }

        protected AuthentificationLoginMotDePasseParametres(IAuthentificationParametres authentificationParametresBase) : base(authentificationParametresBase)
        {
        }

        public override EnumTypeAuthentification Type => EnumTypeAuthentification.LoginMdp;

        public override ICopyable CreerInstance()
        {
            // Passes this instance to the protected constructor, so the base constructor receives
            // the current parameters.
            return new AuthentificationLoginMotDePasseParametres(this);
        }

        [ProprieteAutomatized(
            Cle = nameof(Login),
            ValeurParDefaut = ""
        )]
        public string Login { get; set; }

        /// <summary>
        /// The key is the literal "Password", not the property name; Charger and Enregistrer use
        /// the same literal, so renaming the property leaves stored data unchanged.
        /// </summary>
        [ProprieteAutomatized(
            Cle = "Password",
            ValeurParDefaut = ""
        )]
        public string MotDePasseCrypted { get; set; }

        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            RetourAvecListErreur resultat = new RetourAvecListErreur();

            RetourAvecListErreur resultatClasseMere = base.Charger(groupe, args, isChargerDepuisGray);
            // A failed base load stops here and leaves Login and MotDePasseCrypted unchanged.
            if (!resultatClasseMere.IsOperationReussie)
            {
                return resultatClasseMere;
            }
            
            Login = groupe.GetProprieteAndRemove("Login");
            MotDePasseCrypted = groupe.GetProprieteAndRemove("Password");

            return resultat;
        }

        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            
            groupe.AjouterValeur(Login, "Login");
            // Stored under the key Charger reads, as the value is held; no encryption step takes
            // place here.
            groupe.AjouterValeur(MotDePasseCrypted, "Password");
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);

            // The check comes after base.Copy, so when the type is wrong the base fields have
            // already been taken from the source before the exception.
            if (elementACopier is not AuthentificationLoginMotDePasseParametres parametres)
            {
                throw new InterneException("Mauvais type d'argument. Donnï¿½=" + elementACopier.GetType() + ", Attendu=" + GetType());
            }

            Login = parametres.Login;
            MotDePasseCrypted = parametres.MotDePasseCrypted;
        }

        protected override void Initialiser()
        {
            base.Initialiser();

            // Empty strings match the "" defaults declared on both properties.
            Login = string.Empty;
            MotDePasseCrypted = string.Empty;
        }

        public override string Cle => GetCleSerialized<AuthentificationLoginMotDePasseParametres>();
    }
}
