/*
 * SMTP variant of the client-credential parameters that adds the sender address. The public
 * constructor accepts any parameters, takes the client-credential fields when the source has them,
 * and records the sender. The private constructor gives the blank instance that CreerInstance
 * returns.
 */
using GalroVik.FW.Authentification;
using GalroVik.FW.Helper;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.Authentification
{
    [ClasseAutomatized(Cle = "ClientCredentialSMTP")]
    public class AuthentificationClientCredentialParametresSMTP : AuthentificationClientCredentialParametres, ICopyable, IEnregistrable
    {
        private AuthentificationClientCredentialParametresSMTP()
        {
            Initialiser();
        }
        public AuthentificationClientCredentialParametresSMTP(IAuthentificationParametres authentificationParametresBase, string emailExpediteur)
            : base(authentificationParametresBase)
        {
            // Initialiser runs before the source values are taken, so it cannot reset them.
            Initialiser();

            EmailExpediteur = emailExpediteur;
            if (authentificationParametresBase is AuthentificationClientCredentialParametres parametres)
            {
                ClientId = parametres.ClientId;
                ClientSecret = parametres.ClientSecret;
                AutorityUri = parametres.AutorityUri;
                // This takes the source's own Scope list, so both objects then hold the same list;
                // Copy, by contrast, builds a new one.
                Scope = parametres.Scope;
            }
        }

        public string EmailExpediteur { get; set; }

        public override ICopyable CreerInstance()
        {
            return new AuthentificationClientCredentialParametresSMTP();
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            // A source that is not SMTP parameters is still accepted: the base fields are copied
            // and EmailExpediteur keeps its value.
            if (elementACopier is AuthentificationClientCredentialParametresSMTP source)
            {
                EmailExpediteur = source.EmailExpediteur;
            }
        }

        public override string Cle => GetCleSerialized<AuthentificationClientCredentialParametresSMTP>();
    }
}
