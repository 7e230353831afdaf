/*
 * Base for strategies that use login and password parameters. The public generic Authentifier
 * checks that the parameters are AuthentificationLoginMotDePasseParametres and throws
 * InterneException if not. It then passes them, together with the untouched client, to the
 * subclass's typed Authentifier.
 */
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Authentification;
using MyKernel.BI.Authentification;
using MyPersistance.FW.Persistance.Classe;

namespace MyKernel.BI.Authentification
{
    public abstract class AuthentificationLoginMotDePasseStrategieBase<TAuthentificationParametres> : AuthentificationStrategieBase<TAuthentificationParametres>
    where TAuthentificationParametres : AuthentificationLoginMotDePasseParametres
    {
        public override RetourAvecErreur Authentifier<TClientAuthentification, TParametres>(TClientAuthentification clientAuthentification, TParametres authentificationParametres)
        {
            if (authentificationParametres is not AuthentificationLoginMotDePasseParametres parametres)
            {
                throw new InterneException("Mauvais type d'argument. Donnï¿½=" + authentificationParametres.GetType() + ", Attendu=" + typeof(AuthentificationLoginMotDePasseParametres));
            }

            return Authentifier(clientAuthentification, parametres);
        }

        /// <summary>
        /// Subclasses implement this and receive parameters already checked and cast; the client
        /// stays untyped.
        /// </summary>
        protected abstract RetourAvecErreur Authentifier<TClientAuthentification>(TClientAuthentification clientAuthentification, AuthentificationLoginMotDePasseParametres parametres);
    }
}
