/*
 * Declares authentication kinds and a parameter contract that adds a server URI and a kind to the
 * endpoint and persistence contracts. It also declares a strategy contract that first reports
 * whether it can handle a client and parameter pair, then authenticates it and returns an
 * error-carrying result.
 */
using Microsoft.Identity.Client;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using System;

namespace GalroVik.FW.Authentification
{
    public enum EnumTypeAuthentification
    {
        Aucun,
        LoginMdp,
        OAuth20,
        BasicAuth,
        ClientCredentials,
        ServiceAccountOIDCFichier,
        /// <summary>
        /// Aliases of OAuth20's value, so either spelling parses to it.
        /// </summary>
        OAuth2 = OAuth20,
        OAUTH2 = OAuth20
    }

    public interface IAuthentificationParametres : Interface.IUri, IEnregistrable
    {
        Uri ServeurURI { get; }

        EnumTypeAuthentification Type
        {
            get;
        }
    }

    public interface IAuthentificationStrategie
    {
        bool PeutGerer<TClientAuthentification, TParametres>(TClientAuthentification clientAuthentification, TParametres authentificationParametres)
          where TParametres : IAuthentificationParametres;

        global::MyException.FW.Classe.RetourAvecErreur Authentifier<TClientAuth, TParam>(TClientAuth clientAuthentification, TParam authentificationParametres) where
            TParam : IAuthentificationParametres;
    }
}
