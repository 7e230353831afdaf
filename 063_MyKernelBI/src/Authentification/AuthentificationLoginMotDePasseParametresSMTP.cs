/*
 * SMTP variant of the login and password parameters that adds the sender address. The public
 * constructor accepts any parameters, takes Login and MotDePasseCrypted when the source is login
 * and password parameters, and stores the sender. The private constructor gives the blank instance
 * that CreerInstance returns.
 */
using GalroVik.FW.Authentification;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyPersistance.FW;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.Authentification
{
    [ClasseAutomatized(Cle = "LoginPasswordSMTP")]
    public sealed class AuthentificationLoginMotDePasseParametresSMTP : AuthentificationLoginMotDePasseParametres, ICopyable, IEnregistrable
    {
        private AuthentificationLoginMotDePasseParametresSMTP()
        {
            Initialiser();
        }
        public AuthentificationLoginMotDePasseParametresSMTP(IAuthentificationParametres authentificationParametresBase, string emailExpediteur)
            : base(authentificationParametresBase)
        {
            // Runs before the source values are copied so that it does not overwrite them.
            Initialiser();

            EmailExpediteur = emailExpediteur;
            if (authentificationParametresBase is AuthentificationLoginMotDePasseParametres parametres)
            {
                Login = parametres.Login;
                MotDePasseCrypted = parametres.MotDePasseCrypted;
            }
        }

        public string EmailExpediteur { get; set; }

        public override ICopyable CreerInstance()
        {
            return new AuthentificationLoginMotDePasseParametresSMTP();
        }

        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            // A plain login and password source is also accepted; EmailExpediteur then keeps its
            // current value.
            if (elementACopier is AuthentificationLoginMotDePasseParametresSMTP parametresSMTP)
            {
                EmailExpediteur = parametresSMTP.EmailExpediteur;
            }
        }

        public override string Cle => GetCleSerialized<AuthentificationLoginMotDePasseParametresSMTP>();
    }
}
