/*
 * Serves the Center API over gRPC by turning each request into calls on static engine, dashboard
 * and persistence helpers, then turning their results back into protobuf messages. Helpers answer
 * with RetourAvecErreur or RetourAvecCodeErreur wrappers; handlers unwrap them with TryGetRetour
 * and, on failure, copy the error code, message and detail into the response's Erreur field rather
 * than failing the call. Most handlers also catch exceptions, log them through Journal and answer
 * an error or an empty message. GetCalcul, GetDashboardById, GetAllDashboardsAndDistributions and
 * GetReportsAutorisedDashboardForUser share GetProjetFromUtilisateurCenter to resolve a project
 * and a user, and ConstruirePersistanceCenter gives the distribution and favourite handlers their
 * storage. State lives outside the class: ProjectServerCache, TableauSessionManager.lastTableauId
 * and the comment report cache are static and are read or filled by several handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using MyBuilder.BI.BI.Classe;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using VelmeRex.RPC.Client;
using VelmeRex.RPC.Client.Converters;
using MyServer.Service;
using MyIdentity.Service.Converters;

namespace MyServer.RPC.ServiceCenterAPI
{
    /// <summary>
    /// Overrides the generated CenterAPIService base, so every public method here is bound to an
    /// RPC of the same name; the class declares no fields, so each call works only from its request
    /// and the static helpers and caches it reaches.
    /// </summary>
    public sealed class ServiceCenterACyviVan : CenterAPIService.CenterAPIServiceBase
    {
        #region CONSTRUCTION
        /// <summary>
        /// Nothing to initialise, since no handler keeps per-instance state.
        /// </summary>
        public ServiceCenterACyviVan()
        {
        }
        #endregion
        #region METHODES
        
        #region HELLO WORLD - Exemple
        /// <summary>
        /// Echo call for checking the channel: the work is synchronous, and awaiting
        /// Task.FromResult completes at once, so no thread switch happens.
        /// </summary>
        public override async Task<RetourStringProto> HelloWorld(HelloWorldRequest request, ServerCallContext context)
        {
            try
            {
                // Protobuf string fields default to empty rather than null, so Nom "A" and Prenom
                // "B" give "Bonjour A B", and two empty fields give "Bonjour" followed by two
                // spaces.
                return await Task.FromResult(MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(new RetourAvecErreur<string>("Bonjour " + request.Nom + " " + request.Prenom)));

            }
            catch (Exception ex)
            {
                // The exception is logged first and then wrapped into the same RetourAvecErreur
                // shape as a success, so the client reads the failure from the returned message
                // instead of a gRPC status.
                Journal.EcrireException(ex);
                return MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(new RetourAvecErreur<string>(ex));
            }
        }
        #endregion

        #region Projet

        /// <summary>
        /// Lists projects for a login, account and user licence, all taken from the request
        /// unchanged.
        /// </summary>
        public override async Task<RetourListStringProto> GetProjects(GetProjectsRequest request, ServerCallContext context)
        {
            try
            {
                // The helper's RetourAvecErreur is converted as a whole, so an error it reports
                // reaches the client through the normal conversion, not through the catch below.
                var retour = VelmeRex.Server.Helper.ProjetDashboardHelper.GetProjects(request.Login, request.IdCompte, request.IdUserLicence);

                return await Task.FromResult(MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(retour));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Only the exception path uses the identity converter for Erreur; the list itself
                // is left empty in that case.
                return new RetourListStringProto()
                {
                    Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(ex)
                };
            }
        }
        #endregion

        #region Conditions
        /// <summary>
        /// Pushes condition values into the calcul identified by CalculId, for the condition
        /// identified by ConditionId.
        /// </summary>
        public override async Task<Empty> DefineConditions(DefineConditionsRequest request, ServerCallContext context)
        {
            try
            {
                // The converted object is cast directly to List<object>, so a payload that
                // converts to any other type throws InvalidCastException, which the catch below
                // logs.
                VelmeRex.Server.Helper.MoteurCenterHelper.DefineConditions(request.CalculId, request.ConditionId, (List<object>)MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToObjet(request.ConditionValuesObject));

                return await Task.FromResult(new Empty());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // A failure returns the same Empty as a success, so the caller cannot tell the two
                // apart; only the Journal entry records it.
                return new Empty();
            }
        }
        #endregion

        #region MAITRE DETAIL
        /// <summary>
        /// Sets the master/detail links of a report inside a calcul from a list of calcul and
        /// column identifier pairs.
        /// </summary>
        public override async Task<Empty> DefineMaitreDetail(DefineMaitreDetailRequest request, ServerCallContext context)
        {
            try
            {
                // Each proto entry becomes a (CalcId, ColId) tuple in the order received; an empty
                // Liste passes an empty list on to the helper.
                var maitreDetail = request.Liste.Select(x => (x.CalcId, x.ColId)).ToList();

                // Reinitialiser is forwarded untouched; what it resets is decided by the helper.
                VelmeRex.Server.Helper.MoteurCenterHelper.DefineMaitreDetail(request.CalculId, request.ReportId, request.Reinitialiser, maitreDetail);

                return await Task.FromResult(new Empty());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new Empty();
            }
        }
        #endregion

        #region DELETE CALCUL

        /// <summary>
        /// Drops the calcul identified by CalculId; as with the other Empty handlers, success and
        /// failure look the same to the caller.
        /// </summary>
        public override async Task<Empty> DeleteCalcul(DeleteCalculRequest request, ServerCallContext context)
        {
            try
            {
                VelmeRex.Server.Helper.MoteurCenterHelper.DeleteCalcul(request.CalculId);

                return await Task.FromResult(new Empty());

            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new Empty();
            }
        }
        #endregion

        #region AUDIT

        /// <summary>
        /// Records an audit entry for a tab of a calcul and returns the helper's slow-query text on
        /// success.
        /// </summary>
        public override async Task<EnregistrerAuditDashboardApiResponse> EnregistrerAuditDashboardApi(EnregistrerAuditDashboardApiRequest request, ServerCallContext context)
        {
            // Created up front so the failure branch can set Erreur on it and return it without
            // building another message.
            var result = new EnregistrerAuditDashboardApiResponse();
            try
            {
                var retour = VelmeRex.Server.Helper.MoteurCenterHelper.EnregistrerAuditDashboard(request.CalculId, request.TabName);
                // TryGetRetour gives false when the helper reported an error; CodeErreur,
                // MessageErreur and DetailErreur are then read back from the same wrapper.
                if (!retour.TryGetRetour(out string infosSlowQuery))
                {
                    // Rebuilds a RetourAvecCodeErreur from the helper's code, message and detail
                    // with the same fixed flags used by every similar branch in this class, so the
                    // converter emits one error shape.
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retour.CodeErreur, retour.MessageErreur, retour.DetailErreur, false, null));
                    return result;
                }

                // Success builds a fresh response rather than filling the preallocated one, which
                // is only used for the error return above.
                return await Task.FromResult(new EnregistrerAuditDashboardApiResponse()
                {
                    InfosSlowQuery = infosSlowQuery
                });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Exceptions become a RetourAvecCodeErreur built from the exception itself, so the
                // client sees an Erreur instead of a broken call.
                result = new EnregistrerAuditDashboardApiResponse()
                {
                    Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(ex))
                };
                return result;
            }
        }
        #endregion

        #region GetValeur

        #region GetValeurTexte
        /// <summary>
        /// Fetches the text value of a report in a calcul and returns it with a second string from
        /// the helper.
        /// </summary>
        public override async Task<GetValeurTextResponse> GetValeurText(GetValeurTextRequest request, ServerCallContext context)
        {
            var result = new GetValeurTextResponse();
            try
            {
                // The helper returns a tuple: Item1 is the engine's text result and Item2 a string
                // passed on unchanged.
                var retourValeur = VelmeRex.Server.Helper.MoteurCenterHelper.GetValeurTexte(request.CalculId, request.ReportId);
                if (!retourValeur.TryGetRetour(out var valeur))
                {
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retourValeur.CodeErreur, retourValeur.MessageErreur, retourValeur.DetailErreur, false, null));
                    return result;
                }

                // RequestId is copied into the DTO so the client can match the answer to the
                // request it sent.
                var resultDTO = VelmeRex.Engine.Helper.EngineToDTOHelper.ToResultTextDTO(valeur.Item1, request.RequestId);
                // The DTO and Item2 travel together in one tuple to the converter, which builds
                // the proto payload.
                result = new GetValeurTextResponse()
                {
                    GetValeurText = VelmeRex.RPC.Client.Converters.ConverterCenterAPI.ToProto(new ValueTuple<ResultTextDTO, string>(resultDTO, valeur.Item2))
                };
                return await Task.FromResult(result);
            }
            catch (Exception ex)
            {
                // Same error path as the other value handlers: log, then answer an Erreur-only
                // message.
                Journal.EcrireException(ex);
                result = new GetValeurTextResponse()
                {
                    Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(ex))
                };
                return result;
            }
        }
        #endregion

        #region GetValeurListing
        /// <summary>
        /// Fetches the listing data of a report; the response type is shared with the cross-table
        /// and chart handlers, so the client decodes all three the same way.
        /// </summary>
        public override async Task<GetValeurListingTableauCroiseChartResponse> GetValeurListing(GetValeurListingRequest request, ServerCallContext context)
        {
            var result = new GetValeurListingTableauCroiseChartResponse();
            try
            {
                // IsEmpty is passed through to the helper, which decides what an empty request
                // returns.
                var retourValeur = VelmeRex.Server.Helper.MoteurCenterHelper.GetValeurListing(request.CalculId, request.ReportId, request.IsEmpty);
                if (!retourValeur.TryGetRetour(out var valeur))
                {
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retourValeur.CodeErreur, retourValeur.MessageErreur, retourValeur.DetailErreur, false, null));
                    return result;
                }

                // Item3 supplies RecuperateurValeurs and ThemeDashboard for the generic DTO, and
                // the true argument is passed the same way by every generic-result handler here.
                var resultDTO = VelmeRex.Engine.Helper.EngineToDTOHelper.ToResultGenericDTO(valeur.Item1, request.RequestId, true, valeur.Item3.RecuperateurValeurs, valeur.Item3.ThemeDashboard);
                // Item2 is again carried beside the DTO in the tuple, not merged into it.
                result = new GetValeurListingTableauCroiseChartResponse()
                {
                    GetValeurListingTableauCroiseChart = VelmeRex.RPC.Client.Converters.ConverterCenterAPI.ToProto(new ValueTuple<ResultGenericDTO, string>(resultDTO, valeur.Item2))
                };
                return await Task.FromResult(result);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                result = new GetValeurListingTableauCroiseChartResponse()
                {
                    Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(ex))
                };
                return result;
            }
        }
        #endregion

        #region GetValeurTableauCroise
        /// <summary>
        /// Same flow as GetValeurListing, but the cross-table helper produces the engine result.
        /// </summary>
        public override async Task<GetValeurListingTableauCroiseChartResponse> GetValeurTableauCroise(GetValeurTableauCroiseRequest request, ServerCallContext context)
        {
            var result = new GetValeurListingTableauCroiseChartResponse();
            try
            {
                // CalculId, ReportId and IsEmpty are the only request fields the helper sees;
                // RequestId is used only when building the DTO.
                var retourValeur = VelmeRex.Server.Helper.MoteurCenterHelper.GetValeurTableauCroise(request.CalculId, request.ReportId, request.IsEmpty);
                if (!retourValeur.TryGetRetour(out var valeur))
                {
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retourValeur.CodeErreur, retourValeur.MessageErreur, retourValeur.DetailErreur, false, null));
                    return result;
                }

                // Item3 provides the value reader and dashboard theme, exactly as in the listing
                // handler.
                var resultDTO = VelmeRex.Engine.Helper.EngineToDTOHelper.ToResultGenericDTO(valeur.Item1, request.RequestId, true, valeur.Item3.RecuperateurValeurs, valeur.Item3.ThemeDashboard);
                result = new GetValeurListingTableauCroiseChartResponse()
                {
                    GetValeurListingTableauCroiseChart = VelmeRex.RPC.Client.Converters.ConverterCenterAPI.ToProto(new ValueTuple<ResultGenericDTO, string>(resultDTO, valeur.Item2))
                };
                return await Task.FromResult(result);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                result = new GetValeurListingTableauCroiseChartResponse()
                {
                    Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(ex))
                };
                return result;
            }
        }
        #endregion

        #region GetValeurCarto
        /// <summary>
        /// Fetches map data for a report; unlike the generic handlers, the DTO builder only needs
        /// the engine result and RequestId.
        /// </summary>
        public override async Task<GetValeurCartoResponse> GetValeurCarto(GetValeurCartoRequest request, ServerCallContext context)
        {
            var result = new GetValeurCartoResponse();
            try
            {
                // IsEmpty is forwarded as in the other value handlers.
                var retourValeur = VelmeRex.Server.Helper.MoteurCenterHelper.GetValeurCarto(request.CalculId, request.ReportId, request.IsEmpty);
                if (!retourValeur.TryGetRetour(out var valeur))
                {
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retourValeur.CodeErreur, retourValeur.MessageErreur, retourValeur.DetailErreur, false, null));
                    return result;
                }

                // Item1 becomes a ResultMapDTO, and Item2 is paired with it for the proto.
                var resultDTO = VelmeRex.Engine.Helper.EngineToDTOHelper.ToResultMapDTO(valeur.Item1, request.RequestId);
                result = new GetValeurCartoResponse()
                {
                    GetValeurCarto = VelmeRex.RPC.Client.Converters.ConverterCenterAPI.ToProto(new ValueTuple<ResultMapDTO, string>(resultDTO, valeur.Item2))
                };
                return await Task.FromResult(result);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                result = new GetValeurCartoResponse()
                {
                    Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(ex))
                };
                return result;
            }
        }
        #endregion

        #region GetValeurCondition
        /// <summary>
        /// Fetches the values of a condition report, filtered by the request's Recherche text.
        /// </summary>
        public override async Task<GetValeurConditionResponse> GetValeurCondition(GetValeurConditionRequest request, ServerCallContext context)
        {
            var result = new GetValeurConditionResponse();
            try
            {
                // The helper's tuple has four parts: Item1 and Item2 feed the DTO, Item3 is the
                // string returned beside it, and Item4 carries context objects.
                var retourValeur = VelmeRex.Server.Helper.MoteurCenterHelper.GetValeurCondition(request.CalculId, request.ReportId, request.Recherche);
                if (!retourValeur.TryGetRetour(out var valeur))
                {
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retourValeur.CodeErreur, retourValeur.MessageErreur, retourValeur.DetailErreur, false, null));
                    return result;
                }

                // Sorter is mapped from its proto enum before use, AfficherTout is passed as is,
                // and Item4 supplies both the value reader and the user that the DTO builder
                // needs.
                var conditionDTO = VelmeRex.Engine.Helper.EngineToDTOHelper.ToConditionDTO(valeur.Item1, valeur.Item2, request.RequestId, request.AfficherTout, VelmeRex.RPC.Client.Converters.ConverterCenterAPI.ToEnum(request.Sorter), valeur.Item4.RecuperateurValeurs, valeur.Item4.Utilisateur);
                // The resulting condition DTO is paired with Item3 for the client.
                result = new GetValeurConditionResponse()
                {
                    GetValeurCondition = VelmeRex.RPC.Client.Converters.ConverterCenterAPI.ToProto(new ValueTuple<ResultEngineConditionDTO, string>(conditionDTO, valeur.Item3))
                };
                return await Task.FromResult(result);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                result = new GetValeurConditionResponse()
                {
                    Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(ex))
                };
                return result;
            }
        }
        #endregion

        #region GetValeurDefautCondition
        /// <summary>
        /// Fetches the default values of a condition report.
        /// </summary>
        public override async Task<GetValeurParDefautConditionResponse> GetValeurParDefautCondition(GetValeurParDefautConditionRequest request, ServerCallContext context)
        {
            var result = new GetValeurParDefautConditionResponse();
            try
            {
                // Only CalculId and ReportId are sent; there is no search text or sort here.
                var retourValeur = VelmeRex.Server.Helper.MoteurCenterHelper.GetValeurParDefautCondition(request.CalculId, request.ReportId);
                if (!retourValeur.TryGetRetour(out var valeur))
                {
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retourValeur.CodeErreur, retourValeur.MessageErreur, retourValeur.DetailErreur, false, null));
                    return result;
                }

                // Here the first three tuple items go into the DTO and Item4 is the string
                // returned beside it, the reverse of GetValeurCondition's layout.
                var conditionDTO = VelmeRex.Engine.Helper.EngineToDTOHelper.ToValeurParDefautDTO(valeur.Item1, valeur.Item2, valeur.Item3, request.RequestId);
                result = new GetValeurParDefautConditionResponse()
                {
                    GetValeurParDefautCondition = VelmeRex.RPC.Client.Converters.ConverterCenterAPI.ToProto(new ValueTuple<ResultEngineConditionValeurParDefautDTO, string>(conditionDTO, valeur.Item4))
                };
                return await Task.FromResult(result);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                result = new GetValeurParDefautConditionResponse()
                {
                    Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(ex))
                };
                return result;
            }
        }
        #endregion

        #region GetValeurKPI
        /// <summary>
        /// Fetches a KPI report's value for a calcul.
        /// </summary>
        public override async Task<GetValeurKPIResponse> GetValeurKPI(GetValeurKPIRequest request, ServerCallContext context)
        {
            var result = new GetValeurKPIResponse();
            try
            {
                // IsEmpty is forwarded as in the listing, map and chart handlers.
                var retourValeur = VelmeRex.Server.Helper.MoteurCenterHelper.GetValeurKPI(request.CalculId, request.ReportId, request.IsEmpty);
                if (!retourValeur.TryGetRetour(out var valeur))
                {
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retourValeur.CodeErreur, retourValeur.MessageErreur, retourValeur.DetailErreur, false, null));
                    return result;
                }

                // The KPI result is turned into a ResultEngineKPIDTO stamped with RequestId, and
                // Item2 travels beside it.
                var resultDTO = VelmeRex.Engine.Helper.EngineToDTOHelper.ToDTO(valeur.Item1, request.RequestId);
                result = new GetValeurKPIResponse()
                {
                    GetValeurKPI = VelmeRex.RPC.Client.Converters.ConverterCenterAPI.ToProto(new ValueTuple<ResultEngineKPIDTO, string>(resultDTO, valeur.Item2))
                };
                return await Task.FromResult(result);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                result = new GetValeurKPIResponse()
                {
                    Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(ex))
                };
                return result;
            }
        }
        #endregion

        #region GetValeurReportChart
        /// <summary>
        /// Chart data follows the same generic path as listings and cross tables and uses the
        /// shared response type.
        /// </summary>
        public override async Task<GetValeurListingTableauCroiseChartResponse> GetValeurReportChart(GetValeurReportChartRequest request, ServerCallContext context)
        {
            var result = new GetValeurListingTableauCroiseChartResponse();
            try
            {
                // Only the helper call differs from GetValeurListing; the unpacking below is
                // identical.
                var retourValeur = VelmeRex.Server.Helper.MoteurCenterHelper.GetValeurReportChart(request.CalculId, request.ReportId, request.IsEmpty);
                if (!retourValeur.TryGetRetour(out var valeur))
                {
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retourValeur.CodeErreur, retourValeur.MessageErreur, retourValeur.DetailErreur, false, null));
                    return result;
                }
                // The same Item3 members feed the generic DTO.
                var resultDTO = VelmeRex.Engine.Helper.EngineToDTOHelper.ToResultGenericDTO(valeur.Item1, request.RequestId, true, valeur.Item3.RecuperateurValeurs, valeur.Item3.ThemeDashboard);
                result = new GetValeurListingTableauCroiseChartResponse()
                {
                    GetValeurListingTableauCroiseChart = VelmeRex.RPC.Client.Converters.ConverterCenterAPI.ToProto(new ValueTuple<ResultGenericDTO, string>(resultDTO, valeur.Item2))
                };
                return await Task.FromResult(result);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                result = new GetValeurListingTableauCroiseChartResponse()
                {
                    Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(ex))
                };
                return result;
            }
        }
        #endregion

        #region ExportReport
        /// <summary>
        /// Exports a report in the format chosen by the client and returns the produced file.
        /// </summary>
        public override async Task<ExportReportResponse> ExportReport(ExportReportRequest request, ServerCallContext context)
        {
            var result = new ExportReportResponse();
            try
            {
                // The format proto enum is mapped first, and the shared static
                // TableauSessionManager.lastTableauId is passed along, so the export depends on
                // that value at the moment of the call.
                var retourValeur = VelmeRex.Server.Helper.MoteurCenterHelper.ExportReport(request.CalculId, request.ReportId, VelmeRex.RPC.Client.Converters.ConverterCenterAPI.ToEnum(request.Format), TableauSessionManager.lastTableauId);
                // On success the result is a three-part tuple of bytes and two strings.
                if (!retourValeur.TryGetRetour(out var fichier))
                {
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retourValeur.CodeErreur, retourValeur.MessageErreur, retourValeur.DetailErreur, false, null));
                    return result;
                }

                // The tuple is passed to the converter in the same order the helper produced it,
                // so the meaning of each position is kept.
                result = new ExportReportResponse()
                {
                    ExportReport = VelmeRex.RPC.Client.Converters.ConverterCenterAPI.ToProto(new ValueTuple<byte[], string, string>(fichier.Item1, fichier.Item2, fichier.Item3))
                };
                return await Task.FromResult(result);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                result = new ExportReportResponse()
                {
                    Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(ex))
                };
                return result;
            }
        }
        #endregion

        #region GenererCommentairePourBuilder
        /// <summary>
        /// Builds a comment for a report, stores it in the server-side comment report cache and
        /// returns only the key it was stored under.
        /// </summary>
        public override async Task<GenererCommentairePourBuilderResponse> GenererCommentairePourBuilder(GenererCommentairePourBuilderRequest request, ServerCallContext context)
        {
            var result = new GenererCommentairePourBuilderResponse();
            try
            {
                // The helper works from the calcul and report; nothing else from the request is
                // used.
                var retour = VelmeRex.Server.Helper.MoteurCenterHelper.GenererCommentairePourBuilder(request.CalculId, request.ReportId);
                if (!retour.TryGetRetour(out var commentaire))
                {
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retour.CodeErreur, retour.MessageErreur, retour.DetailErreur, false, null));
                    return result;
                }

                // The comment text itself never goes back in this response; a client must use the
                // returned key to fetch it from wherever the cache is read.
                string idCommentaireDansCache = MyServer.Service.Classe.CommentaireReportCache.CommentaireReportCache.AjouterCommentaire(commentaire);

                // IdCommentaire is the only field set on success.
                return await Task.FromResult(new GenererCommentairePourBuilderResponse() { IdCommentaire = idCommentaireDansCache });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new GenererCommentairePourBuilderResponse()
                {
                    Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(ex))
                };
            }
        }
        #endregion

        #region ExecuterRound
        /// <summary>
        /// Not async: every branch returns an already completed task built with Task.FromResult.
        /// </summary>
        public override Task<ExecuterRoundResponse> ExecuterRound(ExecuterRoundRequest request, ServerCallContext context)
        {
            try
            {
                // Tab, report, condition, default-conditions and download flags all come straight
                // from the request; the helper combines them into one round.
                var retour = VelmeRex.Server.Helper.MoteurCenterHelper.ExecuterRound(request.CalculId, request.Onglet, request.ReportId, request.ConditionId, request.ConditionsParDefaut, request.Telecharger);
                if (!retour.TryGetRetour(out var round))
                {
                    // A failed round is turned into an Erreur in the same way as the awaited
                    // handlers.
                    return Task.FromResult(new ExecuterRoundResponse { Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retour.CodeErreur, retour.MessageErreur, retour.DetailErreur, false, null)) });
                }

                // The whole round object is converted in one call, with no DTO step in between.
                return Task.FromResult(new ExecuterRoundResponse { Round = VelmeRex.RPC.Client.Converters.ConverterCenterAPI.ToProto(round) });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Exceptions are logged and returned as Erreur, again wrapped in a completed task.
                return Task.FromResult(new ExecuterRoundResponse { Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(ex)) });
            }
        }
        #endregion

        #endregion

        #region GetCalcul

        /// <summary>
        /// Turns a dashboard request into a calcul identifier in three steps: resolve project and
        /// user, open anonymous persistence for the project, then ask the engine for the calcul;
        /// any failing step ends the call with its error.
        /// </summary>
        public override async Task<GetCalculResponse> GetCalcul(GetCalculRequest request, ServerCallContext context)
        {
            var response = new GetCalculResponse();
            try
            {
                // Resolves the project and user from the embedded dashboard parameters, including
                // the embedded-client lookup when IsEmbedded is set.
                var retourProjet = GetProjetFromUtilisateurCenter(request.GetDashboardParams);
                if (!retourProjet.TryGetRetour(out var projetUtilisateur))
                {
                    // The resolution result already carries a code, so it is converted directly
                    // without rebuilding.
                    response.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(retourProjet);
                    return response;
                }

                // Persistence is opened by project name from the resolved project page, so for
                // embedded calls it uses the name found through the licence store.
                var retourPersistance = ProjectServerCache.CreatePersistanceMySystemAnonyme(projetUtilisateur.Item1.Nom);
                if (!retourPersistance.TryGetRetour(out var persistanceMySysteme))
                {
                    // A persistence failure is reported under the unknown-project message code.
                    response.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(VelmeRex.BI.Classe.CodeErreurHelper.ToRetourAvecCodeErreur(retourPersistance, VelmeRex.Server.Traduction.Traduction.rs_Dashboard_Embedded_Projet_inconnu));
                    return response;
                }

                // The engine receives the project page, user, persistence, dashboard ids, embedded
                // flag, converted licence permissions and the shared lastTableauId.
                var retour = VelmeRex.Server.Helper.MoteurCenterHelper.GetCalcul(projetUtilisateur.Item1, projetUtilisateur.Item2, persistanceMySysteme, request.GetDashboardParams.DashboardId, request.GetDashboardParams.UtilisateurCenter.IsEmbedded, VelmeRex.RPC.Client.Converters.ConverterCenterAPI.ToDto(request.LicencePermissions), request.GetDashboardParams.DashboardEmbeddedId, TableauSessionManager.lastTableauId);
                if (!retour.TryGetRetour(out var calculId))
                {
                    response.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retour.CodeErreur, retour.MessageErreur, retour.DetailErreur, false, null));
                    return response;

                }
                // Only the identifier produced by the engine is returned; value, export and round
                // handlers take a CalculId from their requests.
                return await Task.FromResult(new GetCalculResponse()
                {
                    GetCalcul = VelmeRex.RPC.Client.Converters.ConverterCenterAPI.ToProto(calculId)
                });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new GetCalculResponse()
                {
                    Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(ex))
                };
            }
        }
        #endregion

        #region GetDashboardById
        /// <summary>
        /// Loads one dashboard for the resolved user and returns it serialised as a binary
        /// persisted group inside the proto.
        /// </summary>
        public override Task<GetDashboardResponse> GetDashboardById(GetDashboardByIdProto request, ServerCallContext context)
        {
            GetDashboardResponse result = new GetDashboardResponse();
            try
            {
                // The request itself is passed to the shared resolver, so its UtilisateurCenter
                // and EmbeddedClientId decide the project and user.
                var retourProjetUtilisateur = GetProjetFromUtilisateurCenter(request);
                if (!retourProjetUtilisateur.TryGetRetour(out var t))
                {
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(retourProjetUtilisateur);
                    return Task.FromResult(result);
                }
                // The embedded flag and both dashboard identifiers are forwarded so the helper can
                // pick the dashboard the caller is allowed to reach.
                var retourDashboard = VelmeRex.Server.Helper.ProjetDashboardHelper.GetDashboardById(t.Item1, t.Item2, request.UtilisateurCenter.IsEmbedded, request.DashboardId, request.DashboardEmbeddedId);
                if (!retourDashboard.TryGetRetour(out var dashboard))
                {
                    // Unlike the value handlers, the detail is dropped here and only code and
                    // message reach the client.
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retourDashboard.CodeErreur, retourDashboard.MessageErreur, null, false, null));
                    return Task.FromResult(result);
                }
                // ExtensionService.GetCenterInfoExtension is handed over as a callback so the DTO
                // builder can ask for extension data per dashboard.
                Func<DashboardBase, RetourAvecErreur<CenterInfoExtension>> funcExtension = new Func<DashboardBase, RetourAvecErreur<CenterInfoExtension>>(ExtensionService.GetCenterInfoExtension);
                // onlyOneLevel limits how far the DTO builder descends below the requested
                // dashboard.
                var dashboardDTO = VelmeRex.BI.Helper.DashboardToDTOHelper.ToDashboardDTO(dashboard, funcExtension, t.Item1, onlyOneLevel: true);
                // The DTO writes itself into a dictionary group keyed by its own Cle, which is
                // then flattened to binary; the client has to read it back the same way.
                var groupePersistant = new MyPersistance.FW.Persistance.Classe.GroupePersistantDico(dashboardDTO.Cle);
                dashboardDTO.Enregistrer(groupePersistant);
                result = new GetDashboardResponse()
                {
                    Result = new DasboardProto() { DashboardDTO = MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(groupePersistant.ToGroupePersistantBinaire()) },
                };
                return Task.FromResult(result);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Every exception is reported under the unknown-project code, with the exception
                // message inserted into the dashboard-loading error text.
                result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, VelmeRex.Server.Traduction.Traduction.rs_Dashboard_Embedded_Projet_inconnu, string.Format(MyTranslation.FW.Traduction.rs_ErreurLorsDuChargementDuTableauDeBord0, ex.Message), null, false, null));
                return Task.FromResult(result);
            }
        }

        /// <summary>
        /// Resolves the project page and user that a Center request refers to; an embedded request
        /// resolves the project through its embedded client and builds a user from the request,
        /// while any other request loads an existing user by login and licence.
        /// </summary>
        private static RetourAvecCodeErreur<(ProjetPage, Utilisateur)> GetProjetFromUtilisateurCenter(GetDashboardByIdProto request)
        {
            // Starts from the project name in the request, which embedded calls replace below.
            string nomProjet = request.UtilisateurCenter.NomProjet;
            if (request.UtilisateurCenter.IsEmbedded)
            {
                // The licence store is opened only for embedded calls and disposed as soon as the
                // project name is known.
                using (var persistanceLicence = FabriquePersistanceLicence.Fabriquer())
                {
                    // EmbeddedClientId is the key for finding which project an embedded client
                    // belongs to.
                    var retourInfoProjet = persistanceLicence.GetProjetEmbedded(request.EmbeddedClientId);
                    if (!retourInfoProjet.TryGetRetour(out var infoProjet))
                    {
                        // An unknown embedded client ends the resolution with the unknown-project
                        // message.
                        return retourInfoProjet.ToRetour<(ProjetPage, Utilisateur)>(VelmeRex.Server.Traduction.Traduction.rs_Dashboard_Embedded_Projet_inconnu);
                    }
                    nomProjet = infoProjet.Nom;
                }
            }

            // The project is taken from the server cache or loaded into it, under the name kept or
            // replaced above.
            var retourProjet = ProjectServerCache.GetOrLoadProjet(nomProjet);
            if (!retourProjet.TryGetRetour(out var projetPage))
            {
                return retourProjet.ToRetour<(ProjetPage, Utilisateur)>(VelmeRex.Server.Traduction.Traduction.rs_Dashboard_Embedded_Projet_inconnu);
            }

            // Stays null unless one of the two branches below produces a user, which the final
            // check relies on.
            Utilisateur? utilisateur = null;
            if (request.UtilisateurCenter.IsEmbedded)
            {
                // Embedded users are not looked up; a new Utilisateur is built for the project
                // with the request's login.
                utilisateur = new Utilisateur(projetPage, projetPage.GestionUtilisateurs, request.UtilisateurCenter.Login);
                // Attributes sent by the embedding client replace all the new user's attributes,
                // but only when at least one is sent; otherwise whatever the new user already
                // holds is kept.
                var attributs = ConverterCenterHelper.ToListeAttributDTO(request.UtilisateurCenter.Attributs);
                if (attributs.Any())
                {
                    utilisateur.Attributs.Clear();
                    foreach (var attribut in attributs)
                    {
                        // Each attribute keeps all its values, each wrapped as a ValeurAttribut.
                        utilisateur.Attributs.Add(new Attribut(attribut.Nom), attribut.Valeurs.Select(v => new ValeurAttribut(v)).ToList());
                    }
                }
                // The CleEmbedded attribute always ends up holding exactly one value, the login,
                // whether or not the client sent one.
                var cleEmbedded = new Attribut(@"CleEmbedded");
                // Checking first avoids Add throwing on a key that is already present.
                if (utilisateur.Attributs.ContainsKey(cleEmbedded))
                {
                    utilisateur.Attributs[cleEmbedded] = new List<ValeurAttribut>() { new ValeurAttribut(request.UtilisateurCenter.Login) };
                }
                else
                {
                    utilisateur.Attributs.Add(cleEmbedded, new List<ValeurAttribut>() { new ValeurAttribut(request.UtilisateurCenter.Login) });
                }

            }
            else if (int.TryParse(request.UtilisateurCenter.IdLicence, out var idCompte))
            {
                // IdLicence must parse as an int, so "42" looks up the login under account 42,
                // while an empty or non-numeric value skips the lookup; the boolean from
                // TryGetRetour is not checked, so only the null test below decides the outcome.
                projetPage.GetOuRechargerUtilisateurByLogin(request.UtilisateurCenter.Login, idCompte).TryGetRetour(out utilisateur);
            }
            // Reached with null for an unparsable IdLicence or when the lookup leaves no user.
            if (utilisateur == null)
            {
                // The login is put into the user-loading error text so the client can see whose
                // load failed.
                return new RetourAvecCodeErreur<(ProjetPage, Utilisateur)>(VelmeRex.Server.Traduction.Traduction.rs_Dashboard_Embedded_Projet_inconnu, string.Format(MyTranslation.FW.Traduction.rs_ProblemeChargementUtilisateurX, request.UtilisateurCenter.Login));
            }
            // Success returns the project page and the user together as one tuple.
            return new RetourAvecCodeErreur<(ProjetPage, Utilisateur)>((projetPage, utilisateur));
        }

        #endregion

        #region GetAllDashboardsAndDistributions
        /// <summary>
        /// Builds the folder tree of dashboards visible to a user, adds the user's distributions
        /// into it, marks favourites and returns it serialised.
        /// </summary>
        public override Task<GetAllDashboardsAndDistributionsResponse> GetAllDashboardsAndDistributions(UtilisateurCenterProto request, ServerCallContext context)
        {
            GetAllDashboardsAndDistributionsResponse result;
            result = new GetAllDashboardsAndDistributionsResponse();
            try
            {
                // A non-embedded request is built from the incoming user fields, so this call
                // always takes the login and licence path of the resolver.
                var retourProjetUtilisateur = GetProjetFromUtilisateurCenter(new GetDashboardByIdProto() { UtilisateurCenter = new UtilisateurCenterProto() { NomProjet = request.NomProjet, IsEmbedded = false, Login = request.Login, IdLicence = request.IdLicence } });
                if (!retourProjetUtilisateur.TryGetRetour(out var t))
                {
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(retourProjetUtilisateur);
                    return Task.FromResult(result);
                }
                var projetPage = t.Item1;
                Utilisateur utilisateurKernel = t.Item2;
                // Dashboards are listed for the resolved user, so the helper can limit them to
                // what that user may see.
                var retourAllDashboard = VelmeRex.Server.Helper.ProjetDashboardHelper.GetAllDashboards(projetPage, utilisateurKernel);
                if (!retourAllDashboard.TryGetRetour(out var dashboardList))
                {
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retourAllDashboard.CodeErreur, retourAllDashboard.MessageErreur, null, false, null));
                    return Task.FromResult(result);
                }

                // Distributions and favourites are read from the project's Center persistence, not
                // from the project page.
                var persistanceCenter = ConstruirePersistanceCenter(projetPage.Nom);
                if (!persistanceCenter.TryGetRetour(out var persistanceMySystemeClientEcriture))
                {
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(VelmeRex.BI.Classe.CodeErreurHelper.ToRetourAvecCodeErreur(persistanceCenter, VelmeRex.Server.Traduction.Traduction.rs_Dashboard_Embedded_Projet_inconnu));
                    return Task.FromResult(result);
                }

                // Distributions are selected by login and licence id straight from the request.
                var retourDistributionsUser = VelmeRex.Server.Helper.ProjetDashboardHelper.GetDistributionsByUserLogin(projetPage, persistanceMySystemeClientEcriture, request.Login, request.IdLicence);
                if (!retourDistributionsUser.TryGetRetour(out var distributionsUser))
                {
                    result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(false, retourDistributionsUser.CodeErreur, retourDistributionsUser.MessageErreur, null, false, null));
                    return Task.FromResult(result);
                }

                // Transformer DashboardBase en DashboardEspaceCenterDTO pour pouvoir recuperer la liste des dashboards
                Func<DashboardBase, RetourAvecErreur<CenterInfoExtension>> funcExtension = new Func<DashboardBase, RetourAvecErreur<CenterInfoExtension>>(ExtensionService.GetCenterInfoExtension);
                // The DTO is the root folder; distributions are placed below it by path.
                var dashboardEspaceCenterDTO = VelmeRex.BI.Helper.DashboardToDTOHelper.ToDTO(dashboardList, funcExtension, projetPage);
                foreach (var distValue in distributionsUser)
                {
                    // Path.DirectorySeparatorChar is a backslash on Windows and a slash on Unix,
                    // so PathCenter values must use the separator of the host the server runs on.
                    var pathCenter = distValue.PathCenter.Split(Path.DirectorySeparatorChar);
                    // Walks the path from the root, creating missing folders, and returns the
                    // deepest one reached.
                    var allDossier = GetOrCreateDossierCenterDTO(dashboardEspaceCenterDTO, pathCenter);

                    // The distribution is added to that folder's Diffusions; an empty path puts it
                    // at the root.
                    allDossier.Diffusions.Add(distValue);
                }
                // Favourites come from the same persistence, by login and licence id.
                var favorisList = persistanceMySystemeClientEcriture.GetFavoris(request.Login, request.IdLicence).ToList();
                // Applies the favourite flag to the matching entries of the tree after all
                // distributions are placed.
                VelmeRex.BI.Helper.DashboardToDTOHelper.SetIsFavori(dashboardEspaceCenterDTO, favorisList);

                // Serialised the same way as GetDashboardById: a dictionary group keyed by Cle,
                // flattened to binary.
                var groupePersistant = new MyPersistance.FW.Persistance.Classe.GroupePersistantDico(dashboardEspaceCenterDTO.Cle);
                dashboardEspaceCenterDTO.Enregistrer(groupePersistant);
                result.Result = new DossierCenterProto() { DossierCenterDTO = MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(groupePersistant.ToGroupePersistantBinaire()) };
                return Task.FromResult(result);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                result.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(ex));
                return Task.FromResult(result);
            }
        }

        /// <summary>
        /// Entry point for the folder walk: starts with an empty list of names so folder ids are
        /// built from the root down.
        /// </summary>
        private static DossierCenterDTO GetOrCreateDossierCenterDTO(DossierCenterDTO dossierCenter, string[] pathCenterDistribution)
        {
            var listDossierDTO = new List<string>();
            return GetOrCreateDossierCenterDTO(dossierCenter, pathCenterDistribution, listDossierDTO);
        }

        /// <summary>
        /// Recursive step: takes the first path segment, finds or creates a child folder with that
        /// name, and recurses on the rest of the path; the shared list collects each name so a
        /// folder's id holds its full path.
        /// </summary>
        private static DossierCenterDTO GetOrCreateDossierCenterDTO(DossierCenterDTO dossierCenter, string[] pathCenterDistribution, List<string> listDossierDTO)
        {
            // No segments left: the current folder is the target.
            if (pathCenterDistribution.Length == 0)
            {
                return dossierCenter;
            }
            string name = pathCenterDistribution[0];
            // The walk stops at the first empty or blank segment, so "A" then "" (a trailing
            // separator) lands on A, while a leading separator gives an empty first segment and
            // leaves the distribution at the root.
            if (string.IsNullOrWhiteSpace(name))
            {
                return dossierCenter;
            }
            // The name is added before lookup so a newly created folder's id includes itself.
            listDossierDTO.Add(name);
            // Matching is by Name among direct children only, and the first match wins if names
            // repeat.
            var dossierCenterDTO = dossierCenter.DossiersCenter.FirstOrDefault(dossierDTO => dossierDTO.Name == name);

            if (dossierCenterDTO == null)
            {
                // With segments A then B, folder A gets id "A" and folder B gets "A" and "B"
                // joined by Constante.StrSeparateur.
                var id = String.Join(MyBuilder.BI.Constante.Constante.StrSeparateur, listDossierDTO);
                dossierCenterDTO = new DossierCenterDTO() { Name = name, Id = id };
                dossierCenter.DossiersCenter.Add(dossierCenterDTO);
            }
            // The range [1..] copies the remaining segments into a new array, so each level sees
            // one segment fewer until the array is empty.
            return GetOrCreateDossierCenterDTO(dossierCenterDTO, pathCenterDistribution[1..], listDossierDTO);
        }

        /// <summary>
        /// Creates the Center persistence of a project from its cached system configuration;
        /// Fabriquer is called on every call to this method.
        /// </summary>
        private static RetourAvecErreur<MyPersistanceCenter.Interface.IPersistanceCenter> ConstruirePersistanceCenter(string nomProjet)
        {
            // A project without a configuration in ProjectServerCache yields an error wrapper
            // instead of a persistence.
            var retourConfigMySysteme = ProjectServerCache.GetConfigMySystemeForProject(nomProjet);
            if (!retourConfigMySysteme.TryGetRetour(out var configMySysteme))
            {
                return RetourAvecErreurHelper.ToRetour<MyPersistanceCenter.Interface.IPersistanceCenter>(retourConfigMySysteme);
            }

            // The project name is passed to the factory alongside the configuration.
            return new RetourAvecErreur<MyPersistanceCenter.Interface.IPersistanceCenter>(MyPersistanceCenter.Interface.FabriquePersistanceCenter.Fabriquer(configMySysteme, nomProjet));
        }
        #endregion
        /// <summary>
        /// Marks a distribution as read for the request's login; it has no catch, so an exception
        /// from the persistence reaches the gRPC framework instead of being logged through Journal.
        /// </summary>
        public override Task<RetourAvecCodeErreurProto> PasserDiffusionAsRead(PasserDiffusionCommeLuRequest request, ServerCallContext context)
        {
            // The project comes only from NomProjet; no embedded resolution happens here.
            var persistanceCenter = ConstruirePersistanceCenter(request.UtilisateurCenter.NomProjet);
            if (!persistanceCenter.TryGetRetour(out var persistanceMySystemeClientEcriture))
            {
                return Task.FromResult(VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(VelmeRex.BI.Classe.CodeErreurHelper.ToRetourAvecCodeErreur(persistanceCenter, VelmeRex.Server.Traduction.Traduction.rs_Dashboard_Embedded_Projet_inconnu)));
            }
            // The distribution id and login identify which read flag to set.
            var retourPasserDiffusionAsRead = persistanceMySystemeClientEcriture.PasserDiffusionAsRead(request.IdDiffusion, request.UtilisateurCenter.Login);
            // A failed update is reported with the unknown-project message code, as is a failed
            // persistence lookup above.
            if (!retourPasserDiffusionAsRead.IsOperationReussie)
            {
                return Task.FromResult(VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(VelmeRex.BI.Classe.CodeErreurHelper.ToRetourAvecCodeErreur(retourPasserDiffusionAsRead, VelmeRex.Server.Traduction.Traduction.rs_Dashboard_Embedded_Projet_inconnu)));
            }
            // Success answers the shared OperationReussie value converted to proto.
            return Task.FromResult(VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(RetourAvecCodeErreur.OperationReussie));
        }

        /// <summary>
        /// Server-streaming handler that writes exactly one message on every shown return path,
        /// either an Erreur or the whole file.
        /// </summary>
        public override async Task GetDistributionFile(GetDistributionFileRequest request, IServerStreamWriter<GetDistributionFileResponse> responseStream, ServerCallContext context)
        {
            var response = new GetDistributionFileResponse();
            // Persistence is built first; without it the file cannot be fetched.
            var retourPersistance = ConstruirePersistanceCenter(request.UtilisateurCenter.NomProjet);
            if (!retourPersistance.TryGetRetour(out var persistanceCenter))
            {
                response.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(VelmeRex.BI.Classe.CodeErreurHelper.ToRetourAvecCodeErreur(retourPersistance, VelmeRex.Server.Traduction.Traduction.rs_Dashboard_Embedded_Projet_inconnu));
                // The error is sent as a stream message, then the method returns without writing
                // anything else.
                await responseStream.WriteAsync(response);
                return;
            }

            // The project page is loaded by the same NomProjet used for the persistence.
            var retourProjet = ProjectServerCache.GetOrLoadProjet(request.UtilisateurCenter.NomProjet);
            if (!retourProjet.TryGetRetour(out var projet))
            {
                response.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(VelmeRex.BI.Classe.CodeErreurHelper.ToRetourAvecCodeErreur(retourProjet, VelmeRex.Server.Traduction.Traduction.rs_Dashboard_Embedded_Projet_inconnu));
                await responseStream.WriteAsync(response);
                return;

            }

            // The file is selected by execution and distribution ids and checked against the login
            // and licence id from the request.
            var retourFichier = VelmeRex.Server.Helper.ProjetDashboardHelper.TelechargerFichierDistribution(projet, persistanceCenter, request.UtilisateurCenter.Login, request.UtilisateurCenter.IdLicence, request.ExecutionId, request.DistributionId);
            if (!retourFichier.TryGetRetour(out var fichier))
            {
                response.Erreur = VelmeRex.RPC.Client.Converters.ConverterRetourCodeErreurHelper.ToProto(new RetourAvecCodeErreur(retourFichier, VelmeRex.Server.Traduction.Traduction.rs_Dashboard_Embedded_Projet_inconnu));
                await responseStream.WriteAsync(response);
                return;
            }
            // Item3 is the file name, Item2 the content type and Item1 the content, whose bytes
            // are copied into a ByteString so the whole file goes out in this one message.
            response.Result = new FileDownloadProto() { FileName = fichier.Item3, FileContent = Google.Protobuf.ByteString.CopyFrom(fichier.Item1.ToArray()), FileContentType = fichier.Item2 };
            await responseStream.WriteAsync(response);
        }
        /// <summary>
        /// Adds a favourite element for the request's user; the client gets Empty whether or not it
        /// worked.
        /// </summary>
        public override Task<Empty> AjouterFavori(FavoriProto request, ServerCallContext context)
        {
            try
            {
                var retourPersistance = ConstruirePersistanceCenter(request.UtilisateurCenter.NomProjet);
                if (!retourPersistance.TryGetRetour(out var persistanceCenter))
                {
                    // Missing persistence ends the call silently with Empty.
                    return Task.FromResult(new Empty());
                }

                // The persistence call's result is not read, so a refused addition is not reported
                // either.
                persistanceCenter.AjouterFavori(request.ElementId, request.UtilisateurCenter.Login, request.UtilisateurCenter.IdLicence);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; control then falls through to the shared Empty
                // return.
                Journal.EcrireException(ex);
            }

            return Task.FromResult(new Empty());
        }

        /// <summary>
        /// Mirror of AjouterFavori for removal, with the same silent failure behaviour.
        /// </summary>
        public override Task<Empty> SupprimerFavori(FavoriProto request, ServerCallContext context)
        {
            try
            {
                var retourPersistance = ConstruirePersistanceCenter(request.UtilisateurCenter.NomProjet);
                if (!retourPersistance.TryGetRetour(out var persistanceCenter))
                {
                    return Task.FromResult(new Empty());
                }

                persistanceCenter.SupprimerFavori(request.ElementId, request.UtilisateurCenter.Login, request.UtilisateurCenter.IdLicence);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
            }

            return Task.FromResult(new Empty());
        }

        #region permission
        /// <summary>
        /// Returns the identifiers of a dashboard's reports that a user may run; any resolution or
        /// loading failure returns an empty list rather than an error.
        /// </summary>
        public override Task<GetReportsAutorisedDashboardForUserResponse> GetReportsAutorisedDashboardForUser(GetReportsAutorisedDashboardForUserRequest request, ServerCallContext context)
        {
            string projectId = request.ProjectId;
            string dashboardId = request.DashboardId;
            string userId = request.UserId;
            string userLicenceId = request.UserLicenceId;

            // ProjectId is used as the project name, UserId as the login and UserLicenceId as the
            // licence, always on the non-embedded path.
            var retourProjetUtilisateur = GetProjetFromUtilisateurCenter(new GetDashboardByIdProto() { UtilisateurCenter = new UtilisateurCenterProto() { NomProjet = projectId, IsEmbedded = false, Login = userId, IdLicence = userLicenceId } });
            // An unknown project or user gives an empty ReportIds, so the caller sees no
            // accessible report.
            if (!retourProjetUtilisateur.TryGetRetour(out (ProjetPage, Utilisateur) t))
            {
                return Task.FromResult(new GetReportsAutorisedDashboardForUserResponse()
                {
                    ReportIds = { new List<string>() }
                });
            }
            var projetPage = t.Item1;
            Utilisateur utilisateurKernel = t.Item2;

            // The dashboard is loaded without embedding and with an empty embedded id.
            var retourDashboard = VelmeRex.Server.Helper.ProjetDashboardHelper.GetDashboardById(projetPage, utilisateurKernel, false, dashboardId, string.Empty);
            if (!retourDashboard.TryGetRetour(out var dashboard))
            {
                return Task.FromResult(new GetReportsAutorisedDashboardForUserResponse()
                {
                    ReportIds = { new List<string>() }
                });
            }

            // Text reports are added first and never checked against permissions.
            List<string> reportIdAccessibles = new List<string>(dashboard.EnumererReportsTexte().Select(x => x.Identifiant));
            var reports = dashboard.EnumererReports();
            // Administrators get every report without any model check.
            if (projetPage.GestionUtilisateurs.IsUtilisateurAdmin(utilisateurKernel))
            {

                reportIdAccessibles.AddRange(reports.Select(r => r.Identifiant));
                return Task.FromResult(new GetReportsAutorisedDashboardForUserResponse()
                {
                    ReportIds = { reportIdAccessibles }
                });
            }

            // Each remaining report is checked on its models; only reports that pass are added.
            foreach (var currentReport in reports)
            {
                // A KPI report needs its principal report to be runnable, and its secondary and
                // tertiary models must each either not be a Modele or be authorised.
                if (currentReport is ReportKPI reportKPI)
                {
                    if (CanExecuterCurrentReport(reportKPI.ReportPrincipal, projetPage.GestionUtilisateurs, utilisateurKernel))
                    {
                        // A secondary model that is not a Modele yields null and is accepted
                        // without a check.
                        var isPrincipalSecondaire = reportKPI.ReportSecondaire.Modele as Modele;
                        if (isPrincipalSecondaire is null
                            || projetPage.GestionUtilisateurs.CanUtilisateurUtiliserModele(isPrincipalSecondaire, utilisateurKernel) == MyKernel.BI.Securite.Enum.EnumAutorisation.Autorised)
                        {
                            // The tertiary model is checked only after the secondary passed, with
                            // the same null rule.
                            var isPrincipalTertiaire = reportKPI.ReportTertiaire.Modele as Modele;
                            if (isPrincipalTertiaire is null
                                || projetPage.GestionUtilisateurs.CanUtilisateurUtiliserModele(isPrincipalTertiaire, utilisateurKernel) == MyKernel.BI.Securite.Enum.EnumAutorisation.Autorised)
                            {
                                reportIdAccessibles.Add(currentReport.Identifiant);
                            }
                        }
                    }
                    // KPI reports never fall through to the generic check below, whatever the
                    // result above.
                    continue;
                }
                else if (CanExecuterCurrentReport(currentReport, projetPage.GestionUtilisateurs, utilisateurKernel))
                {
                    // Other reports are added when CanExecuterCurrentReport allows them.
                    reportIdAccessibles.Add(currentReport.Identifiant);
                }
            }
            // The list holds text report ids first, then the allowed reports in dashboard order.
            return Task.FromResult(new GetReportsAutorisedDashboardForUserResponse()
            {
                ReportIds = { reportIdAccessibles }
            });
        }
        /// <summary>
        /// Tells whether a user may run a report: a single report needs an authorised Modele, and a
        /// multi-report needs every sub-report to have one.
        /// </summary>
        private static bool CanExecuterCurrentReport(ReportCenter currentReport, GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur)
        {
            // For a single report, a model that is not a Modele counts as refused.
            if (!currentReport.IsMultiReport)
            {
                var modele = currentReport.Modele as Modele;
                // Only EnumAutorisation.Autorised passes; any other value refuses.
                return modele is not null && gestionUtilisateurs.CanUtilisateurUtiliserModele(modele, utilisateur) == MyKernel.BI.Securite.Enum.EnumAutorisation.Autorised;
            }
            else
            {
                // The first sub-report without a Modele or without authorisation refuses the whole
                // report.
                foreach (var item in currentReport.SousReportList)
                {
                    var modele = item.Modele as Modele;
                    if (modele is null || gestionUtilisateurs.CanUtilisateurUtiliserModele(modele, utilisateur) != MyKernel.BI.Securite.Enum.EnumAutorisation.Autorised)
                    {
                        return false;
                    }
                }
                // Also reached with an empty SousReportList, which therefore counts as runnable.
                return true;
            }
        }
        /// <summary>
        /// Tells the Center which external address, port and SSL flag it should use to reach this
        /// server, read from the project service singleton.
        /// </summary>
        public override Task<ConfigurationExterneResponse> GetConfigurationExterne(Empty request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(new ConfigurationExterneResponse()
                {
                    Configuration = new ConfigurationExterne()
                    {
                        // A server whose external address is not set answers an empty one: the Center's web server then takes its own.
                        Server = MyServer.Service.ServiceProjetsServeur.Singleton.ServeurPourCenter ?? string.Empty,
                        Port = MyServer.Service.ServiceProjetsServeur.Singleton.PortPourCenter,
                        IsSSL = MyServer.Service.ServiceProjetsServeur.Singleton.IsSSLPourCenter
                    }
                });
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // On failure the response is returned with Configuration left unset.
                return Task.FromResult(new ConfigurationExterneResponse());
            }
        }
        #endregion


        #endregion

    }
}
