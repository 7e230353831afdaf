/*
 * Builds and runs the data requests of a web service source and yields one stream result per
 * request. GET, POST and HEAD parameters are gathered first from the parameter set's URL suffix
 * and then from the service's base URL. An authentication parameter is then added when the
 * authentication type is OAuth2 or ServiceAccountOIDCFichier. A loop then calls GetStream once per
 * page, adding an offset parameter or switching to a next URL on each pass. It stops after a
 * failed call, after an empty next URL, or after one call when there is no parameter set or no
 * pagination type.
 */
#region In Direct usings
using IdentityModel;
using IdentityModel.Client;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Authentification;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.FW.Struct;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyKernel.BI.Moteur.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
#endregion

namespace MyKernel.BI.Moteur.Classe
{
    /// <summary>
    ///     Classe permettant de récupérer les données du webService
    /// </summary>
    public sealed partial class RecuperationWebService : RecuperationFichierBase
    {
        #region Méthode(s)
        #region Fonction(s)
        /// <summary>
        ///     Permet de récupérer les données du webService
        /// </summary>
        /// <param name="isApercu">Paramètre transmis à la récupération des données</param>
        /// <returns>
        ///     <para>Les données récupérés du webService</para>
        /// </returns>
        protected override IEnumerable<RetourAvecErreurDisposable<MyDisposable<Stream>>> InterneGetStream(bool isApercu)
        {
            // True only during the first pass of the loop. Both pagination branches use it to
            // decide whether the first request already carries a next URL or an offset.
            bool isPremierAppel = true;
            // One list per HTTP method. A parameter whose Methode is none of GET, POST or HEAD
            // matches no case in the switches and is left out of every list.
            List<ParametreWebService> parametres = new();
            List<ParametreWebService> parametresPOST = new();
            List<ParametreWebService> parametresHEAD = new();
            // The parameter set's values are collected before the base URL's values, so when
            // labels collide the set's value is the one that gets sent.
            if (GetJeuParam() != null)
            {
                foreach (ParametreWebService parametre in GetJeuParam().SuffixeURLDonnees.Parametres)
                {
                    switch (parametre.Methode)
                    {
                        case EnumMethodeWebService.GET:
                            parametres.Add(parametre);
                            break;
                        case EnumMethodeWebService.POST:
                            parametresPOST.Add(parametre);
                            break;
                        case EnumMethodeWebService.HEAD:
                            parametresHEAD.Add(parametre);
                            break;
                    }
                }
            }

            // Base URL parameters are added only when no parameter of the same label is already in
            // the list for their method. For example, a set GET "page"=2 and a base GET "page"=1
            // leave only page=2, while a base POST "page" is still added because it goes to a
            // separate list.
            foreach (ParametreWebService parametre in WebService.BaseURLDonnees.Parametres)
            {
                switch (
                    parametre.Methode
                )
                {
                    case EnumMethodeWebService.GET:
                        if (parametres.All(p => p.Libelle != parametre.Libelle))
                        {
                            parametres.Add(parametre);
                        }
                        break;
                    case EnumMethodeWebService.POST:
                        if (parametresPOST.All(p => p.Libelle != parametre.Libelle))
                        {
                            parametresPOST.Add(parametre);
                        }
                        break;
                    case EnumMethodeWebService.HEAD:
                        if (parametresHEAD.All(p => p.Libelle != parametre.Libelle))
                        {
                            parametresHEAD.Add(parametre);
                        }
                        break;
                }
            }

            // Any other authentication type sends the collected parameters unchanged.
            if (WebService.TypeAuthentification == EnumTypeAuthentification.OAuth2)
            {
                if (Diagnostics.IsLogRequetesWebService)
                {
                    Journal.EcrireJournal(StringResources.arw(-2049126156), EnumLog.Log);
                }

                // A token is requested only when none is stored. If that request fails, its error
                // becomes the single yielded result and the iteration ends before any data call.
                if (string.IsNullOrEmpty(WebService.TokenOAuth.Token))
                {
                    RetourAvecErreur<TokenOAuth> eRetour = GetTokenOAuth();
                    if (!eRetour.IsOperationReussie)
                    {
                        yield return new RetourAvecErreurDisposable<MyDisposable<Stream>>(eRetour);
                        yield break;
                    }
                }

                // When the stored token type matches the resource text case-insensitively, the
                // token is sent as a HEAD parameter with a fixed prefix. Otherwise it is sent
                // as-is through the method chosen by MethodeOAuth.
                if (!string.IsNullOrEmpty(WebService.TokenOAuth.TokenType)
                    && WebService.TokenOAuth.TokenType.Equals(StringResources.arw(-2049126244), StringComparison.OrdinalIgnoreCase)
                )
                {
                    ParametreWebService parametreHead = new()
                    {
                        Libelle = StringResources.arw(-2049168976),
                        Methode = EnumMethodeWebService.HEAD,
                    };
                    parametreHead.Valeur.SetTexteOrigine(StringResources.arw(-2049126257) + WebService.TokenOAuth.Token, parametreHead.Valeur.Langue);
                    parametresHEAD.Add(parametreHead);
                }
                else
                {
                    ParametreWebService parametreComplement = new()
                    {
                        Libelle = StringResources.arw(-2049126215),
                        Methode = WebService.MethodeOAuth,
                    };

                    parametreComplement.Valeur.SetTexteOrigine(WebService.TokenOAuth.Token, parametreComplement.Valeur.Langue);
                    // A MethodeOAuth value outside the three cases leaves the token parameter out
                    // of every list.
                    switch (WebService.MethodeOAuth)
                    {
                        case EnumMethodeWebService.GET:
                            parametres.Add(parametreComplement);
                            break;
                        case EnumMethodeWebService.POST:
                            parametresPOST.Add(parametreComplement);
                            break;
                        case EnumMethodeWebService.HEAD:
                            parametresHEAD.Add(parametreComplement);
                            break;
                    }
                }
            }
            else if (WebService.TypeAuthentification == EnumTypeAuthentification.ServiceAccountOIDCFichier)
            {
                // Two steps: a token response is obtained from URLToken, and then it is exchanged
                // for an access token, waited on synchronously. The access token goes into a HEAD
                // parameter with the same label and prefix as in the OAuth2 branch. A failure of
                // the first step is yielded and ends the iteration.
                RetourAvecErreur<TokenResponse> eRetour = GetToken(WebService.URLToken);
                if (!eRetour.IsOperationReussie)
                {
                    yield return new RetourAvecErreurDisposable<MyDisposable<Stream>>(eRetour);
                    yield break;
                }
                HttpClient httpClient = new();
                string token = AsyncHelper.CallAndWait(() => RequestOIDCTokenAsyncBodyTypeAsync(eRetour.Retour, httpClient)).AccessToken;
                ParametreWebService parametreHead = new()
                {
                    Libelle = StringResources.arw(-2049168976),
                    Methode = EnumMethodeWebService.HEAD,
                };
                parametreHead.Valeur.SetTexteOrigine(StringResources.arw(-2049126257) + token, parametreHead.Valeur.Langue);
                parametresHEAD.Add(parametreHead);
            }

            // Stays null when there is no parameter set or no initial value. Adding to a null int?
            // keeps it null, so the offset sent is then an empty text.
            int? valeurInitialePaginition = GetJeuParam()?.ValeurInitialeWebService;
            do
            {
                string urlAUtiliser = WebService.BaseURLDonnees.URL + GetJeuParam()?.SuffixeURLDonnees.URL;

                // Copies are made on each pass so that offset parameters added for one page do not
                // pile up in the shared lists across later pages.
                List<ParametreWebService> parametresAUtiliser = parametres.ToList();
                List<ParametreWebService> parametresPOSTAUtiliser = parametresPOST.ToList();
                List<ParametreWebService> parametresHEADAUtiliser = parametresHEAD.ToList();
                // Stays empty except for UrlSuivante pagination after the first call.
                string? urlPaginition = string.Empty;
                if (GetJeuParam() != null)
                {
                    switch (GetJeuParam().TypePagination)
                    {
                        case EnumTypePagination.UrlSuivante:
                            if (!isPremierAppel)
                            {
                                // An empty next URL means there are no more pages, so the
                                // iteration ends without making another request.
                                urlPaginition = FonctionUrlSuivante();
                                if (string.IsNullOrEmpty(urlPaginition))
                                {

                                    yield break;

                                }

                            }

                            break;
                        case EnumTypePagination.Paires:
                        case EnumTypePagination.Offset:
                            // Paires and Offset are handled the same way. For example, with an
                            // initial value of 0 and PaginationValeurOffset of 100, the first call
                            // sends 0 only if PaginationIsUtiliserOffsetPremierAppel is set;
                            // otherwise it sends no offset. The second call sends 100 and the
                            // third sends 200.
                            if (!isPremierAppel || GetJeuParam().PaginationIsUtiliserOffsetPremierAppel)
                            {
                                ParametreWebService parametrePaginition = new()
                                {
                                    Libelle = GetJeuParam().PaginationNomOffset,
                                };
                                parametrePaginition.Valeur.SetTexteOrigine(valeurInitialePaginition.ToString()
                                    , parametrePaginition.Valeur.Langue
                                );
                                // A MethodePagination value outside the three cases means no
                                // offset is sent.
                                switch (GetJeuParam().MethodePagination)
                                {
                                    case EnumMethodeWebService.GET:
                                        parametresAUtiliser.Add(parametrePaginition);
                                        break;
                                    case EnumMethodeWebService.POST:
                                        parametresPOSTAUtiliser.Add(parametrePaginition);
                                        break;
                                    case EnumMethodeWebService.HEAD:
                                        parametresHEADAUtiliser.Add(parametrePaginition);
                                        break;
                                }
                            }

                            break;
                    }
                }

                // The next URL replaces the base URL plus suffix completely, and GET parameters
                // are cleared. POST and HEAD parameters, including any authentication header, are
                // still sent.
                if (!string.IsNullOrEmpty(urlPaginition))
                {
                    urlAUtiliser = urlPaginition;

                    // Si on a desormais l'URL de suivante on ne donne pas de paramétre a celui ci
                    parametresAUtiliser = new();
                }
                RetourAvecErreurDisposable<MyDisposable<Stream>> eUrl = GetStream(WebService.TypeAuthentification, urlAUtiliser
                    , WebService.BaseURLDonnees.MethodeHttp, parametresAUtiliser, parametresPOSTAUtiliser, parametresHEADAUtiliser
                );
                // The result is yielded before its success is checked, so when a call fails the
                // caller receives that failure as the last item.
                yield return eUrl;
                if (!eUrl.IsOperationReussie)
                {
                    yield break;
                }
                // Without a parameter set, or with no pagination type, the value never changes, so
                // only one call is made.
                if (GetJeuParam() == null || GetJeuParam().TypePagination == EnumTypePagination.AucunType)
                {
                    yield break;
                }
                // The offset grows by PaginationValeurOffset after every successful call. This
                // also happens under UrlSuivante, where the offset value is never sent.
                valeurInitialePaginition += GetJeuParam().PaginationValeurOffset;
                isPremierAppel = false;
            } while (true);
        }
        #endregion
        #endregion
    }
}
