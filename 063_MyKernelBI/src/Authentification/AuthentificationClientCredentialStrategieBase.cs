/*
 * Base for strategies that authenticate with client-credential parameters. The public generic
 * Authentifier checks the parameter type and passes the parameters to the subclass's typed
 * Authentifier. GetAccessToken is a shared static helper that obtains an app-only token through
 * MSAL from the stored client id, secret and scopes.
 */
using System.Collections.Generic;
using Microsoft.Identity.Client;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Authentification;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyKernel.BI.Authentification;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;

namespace MyKernel.BI.Authentification
{
    public abstract class AuthentificationClientCredentialStrategieBase<TAuthentificationParametres> : AuthentificationStrategieBase<TAuthentificationParametres>
        where TAuthentificationParametres : AuthentificationClientCredentialParametres
    {
        public override RetourAvecErreur Authentifier<TClientAuthentification, TParametres>(TClientAuthentification clientAuthentification, TParametres authentificationParametres)
        {
            if (authentificationParametres is not AuthentificationClientCredentialParametres parametres)
            {
                // A wrong parameter type throws instead of returning a failed result.
                throw new InterneException("Mauvais type d'argument. Donnï¿½=" + authentificationParametres.GetType() + ", Attendu=" + typeof(AuthentificationClientCredentialParametres));
            }
        
            return Authentifier(clientAuthentification, parametres);
        }

        protected abstract RetourAvecErreur Authentifier<TClientAuthentification>(TClientAuthentification clientAuthentification, AuthentificationClientCredentialParametres parametres);

        public static string GetAccessToken(AuthentificationClientCredentialParametres parametres)
        {
            // The stored ClientSecret goes through MyDES.DeCrypter, with ClientId as the second
            // argument, before MSAL receives it.
            var secret = MyDES.DeCrypter(parametres.ClientSecret, parametres.ClientId);

            var builder = ConfidentialClientApplicationBuilder.Create(parametres.ClientId).WithClientSecret(secret);
            // AutorityUri becomes the authority, with validation on, only when
            // SmtpHelper.IsEchangeOnline accepts the parameters; otherwise the builder keeps
            // MSAL's default authority.
            if (SmtpHelper.IsEchangeOnline(parametres))
            {
                builder = builder.WithAuthority(parametres.AutorityUri, true);
            }
            var confidentialClientApplication = builder.Build();

            var scopes = new List<string>();
            scopes.AddRange(parametres.Scope);
            var aqcuireToken = confidentialClientApplication.AcquireTokenForClient(scopes);
            // This blocks on the async call, so failures arrive wrapped in an AggregateException;
            // the SMTP strategy unwraps it to find MSAL errors.
            var result = aqcuireToken.ExecuteAsync().Result;

            return result.AccessToken;
        }
    }
}
