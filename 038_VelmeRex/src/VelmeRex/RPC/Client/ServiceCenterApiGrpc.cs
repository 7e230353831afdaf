/*
 * Implements the IVelmeRexApi contract as a gRPC client of the Center API service. Each method
 * copies its arguments into a protobuf request, makes one call through a single shared client, and
 * turns the reply into the project's RetourAvecErreur or RetourAvecCodeErreur result types. Most
 * replies carry a oneof that holds either an Erreur or a payload, and the payload is converted by
 * ToObjet, ToRetour or an implicit conversion. Some methods catch exceptions, log them through
 * Journal and return a result built from the exception, while others let RPC and conversion
 * exceptions reach the caller. GetDistributionFile reads a server stream and gathers its chunks
 * into one MemoryStream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Google.Protobuf.Collections;
using Grpc.Core;
using Grpc.Net.Client;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;
using VelmeRex.BI.Classe.DTO.Enum;
using VelmeRex.BI.Service.Interface;
using VelmeRex.RPC.Client.Converters;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Helper;
using MyKernel.BI.DTO;
using MyKernel.RPC.Client.Converters;
using MyUpdater.FW.Classe;
using Empty = TelbeZa.RPC.Empty;

namespace VelmeRex.RPC.Client;

/// <inheritdoc />
public sealed partial class ServiceCenterApiGrpc : IVelmeRexApi
{
    /// <summary>
    /// The only client every method uses; it is created once in the constructor and shares one
    /// channel, so all calls from an instance go to the same server.
    /// </summary>
    private readonly TelbeZa.RPC.CenterAPIService.CenterAPIServiceClient _clientCenterApi;

    /// <summary>The client of the configuration that InjecteurDependanceCenterApiGrpc.Initialiser received.</summary>
    public ServiceCenterApiGrpc() : this(InjecteurDependanceCenterApiGrpc.Configuration) { }

    /// <summary>
    /// Builds the channel and client from the given configuration; the public parameterless
    /// constructor passes it the static configuration held by InjecteurDependanceCenterApiGrpc.
    /// </summary>
    internal ServiceCenterApiGrpc(IReadOnlyConfigurationServeur configurationServeur)
    {
        // The channel options are generated from the same configuration object as the channel
        // itself, so both read one consistent set of server settings.
        GrpcChannel channel = FabriqueGrpcChannel.Fabriquer(configurationServeur,
            MyGrpcClientHelper.GenererChannelOptions(configurationServeur));
        // Wraps the channel in the generated client; creating the client opens no connection, so a
        // bad address surfaces only on the first call.
        _clientCenterApi = new TelbeZa.RPC.CenterAPIService.CenterAPIServiceClient(channel);
    }

    /// <inheritdoc />
    public RetourAvecErreur<string> HelloWorld(string nom, string prenom)
    {
        // Any exception, from the transport or from ToRetour, is logged and turned into a
        // RetourAvecErreur<string> built from it, so callers never see an exception from this
        // method.
        try
        {
            // The request is sent as a blocking unary call, and the reply is converted to the
            // string result by the ToRetour extension.
            return _clientCenterApi.HelloWorld(new TelbeZa.RPC.HelloWorldRequest
            {
                Nom = nom,
                Prenom = prenom
            }).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<string>(ex, true);
        }
    }

    /// <summary>Tests the connection to the Center API server with its HelloWorld call.</summary>
    public RetourAvecErreur TestConnexionServeurApi() => HelloWorld(string.Empty, string.Empty);

    /// <inheritdoc />
    public RetourAvecErreur<List<string>> GetProjects(string login, int idCompte, int idUserLicence)
    {
        try
        {
            // The three identifiers are sent as they are, and ToRetourListeString turns the reply
            // into a list of project names or an error result.
            return _clientCenterApi.GetProjects(new TelbeZa.RPC.GetProjectsRequest
            {
                IdCompte = idCompte, IdUserLicence = idUserLicence, Login = login
            }).ToRetourListeString();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<List<string>>(ex, true);
        }
    }

    /// <inheritdoc />
    public void DefineConditions(long calculId, string conditionId, List<object> conditonValues)
    {
        try
        {
            // The call's reply is ignored and failures are only logged, so the caller gets no sign
            // of whether the conditions were applied; the object values are converted by ToProto
            // before sending.
            _clientCenterApi.DefineConditions(new TelbeZa.RPC.DefineConditionsRequest
            {
                CalculId = calculId, ConditionId = conditionId, ConditionValuesObject = conditonValues.ToProto()
            });
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    /// <inheritdoc />
    public void DefineMaitreDetail(long calculId, string reportId, bool reinitialiser, List<(string calcInId, string calcOutId)> valeurs)
    {
        try
        {
            // Each tuple maps calcInId to CalcId and calcOutId to ColId; for example ("c1", "k2")
            // becomes CalcId "c1", ColId "k2". The Select is lazy and is enumerated only when the
            // request's Liste is filled.
            var valeursMaitreDetail = valeurs.Select(x => new TelbeZa.RPC.ValeursMaitreDetail
            {
                CalcId = x.calcInId, ColId = x.calcOutId
            });

            // The collection initializer on Liste adds every mapped pair in order; an empty list
            // sends an empty Liste together with the Reinitialiser flag.
            var request = new TelbeZa.RPC.DefineMaitreDetailRequest
            {
                CalculId = calculId,
                ReportId = reportId,
                Reinitialiser = reinitialiser,
                Liste = { valeursMaitreDetail }
            };

            // The reply is discarded, and any exception is caught and logged below without being
            // reported to the caller.
            _clientCenterApi.DefineMaitreDetail(request);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    /// <inheritdoc />
    public void DeleteCalculate(long calculId)
    {
        try
        {
            // Maps the interface's DeleteCalculate onto the DeleteCalcul RPC; failures are logged
            // and otherwise swallowed.
            _clientCenterApi.DeleteCalcul(new TelbeZa.RPC.DeleteCalculRequest
            {
                CalculId = calculId
            });
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    /// <inheritdoc />
    public RetourAvecCodeErreur<string> EnregistrerAuditDashboard(long calculId, string tabName)
    {
        try
        {
            // The audit entry is recorded on the server for the given calculation and tab name.
            var response = _clientCenterApi.EnregistrerAuditDashboardApi(
                new TelbeZa.RPC.EnregistrerAuditDashboardApiRequest
                {
                    CalculId = calculId, TabName = tabName
                });
            // The oneof chooses the result: Erreur becomes an error result, InfosSlowQuery is
            // implicitly converted to a successful string result, and an unset or unknown case
            // throws an InterneException that the catch below logs and wraps.
            return response.RetourCase switch
            {
                TelbeZa.RPC.EnregistrerAuditDashboardApiResponse.RetourOneofCase.Erreur => response.Erreur
                    .ToRetour<string>(),
                TelbeZa.RPC.EnregistrerAuditDashboardApiResponse.RetourOneofCase.InfosSlowQuery =>
                    response.InfosSlowQuery,
                _ => throw new InterneException(InterneException.ToLong(InterneException.EXCEPTIONINTERNE))
            };
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecCodeErreur<string>(ex, true);
        }
    }

    /// <inheritdoc />
    public RetourAvecCodeErreur<(ResultTextDTO resultDTO, string filterElements)> GetValeurTexte(long calculId, string reportId,
        string requestId)
    {
        // No try/catch here, so an RpcException from the call or the InterneException from the
        // switch propagates to the caller.
        var response = _clientCenterApi.GetValeurText(new TelbeZa.RPC.GetValeurTextRequest
        {
            CalculId = calculId, ReportId = reportId, RequestId = requestId
        });
        // The Erreur branch is typed to the same tuple as the payload branch, so ToObjet and
        // ToRetour yield one common result type.
        return response.RetourCase switch
        {
            TelbeZa.RPC.GetValeurTextResponse.RetourOneofCase.Erreur => response.Erreur
                .ToRetour<(ResultTextDTO resultDTO, string filterElements)>(),
            TelbeZa.RPC.GetValeurTextResponse.RetourOneofCase.GetValeurText => response.GetValeurText.ToObjet(),
            _ => throw new InterneException(InterneException.ToLong(InterneException.EXCEPTIONINTERNE))
        };
    }

    /// <inheritdoc />
    public RetourAvecCodeErreur<(ResultGenericDTO result, string filterElements)> GetValeurListing(long calculId, string reportId,
        bool isEmpty, string requestId)
    {
        // IsEmpty is forwarded to the server unchanged; the reply uses the response type shared
        // with GetValeurTableauCroise and GetValeurReportChart.
        var response = _clientCenterApi.GetValeurListing(new TelbeZa.RPC.GetValeurListingRequest
        {
            CalculId = calculId, ReportId = reportId, IsEmpty = isEmpty, RequestId = requestId
        });
        // The shared response type's oneof names its payload GetValeurListingTableauCroiseChart;
        // ToObjet turns it into the generic result and the filter string.
        return response.RetourCase switch
        {
            TelbeZa.RPC.GetValeurListingTableauCroiseChartResponse.RetourOneofCase.Erreur => response.Erreur
                .ToRetour<(ResultGenericDTO resultDTO, string filterElements)>(),
            TelbeZa.RPC.GetValeurListingTableauCroiseChartResponse.RetourOneofCase.GetValeurListingTableauCroiseChart =>
                response.GetValeurListingTableauCroiseChart.ToObjet(),
            _ => throw new InterneException(InterneException.ToLong(InterneException.EXCEPTIONINTERNE))
        };
    }

    /// <inheritdoc />
    public RetourAvecCodeErreur<(ResultGenericDTO result, string filterElements)> GetValeurTableauCroise(long calculId, string reportId,
        bool isEmpty, string requestId)
    {
        // Same request shape and reply handling as GetValeurListing, but it targets the
        // GetValeurTableauCroise RPC.
        var response = _clientCenterApi.GetValeurTableauCroise(new TelbeZa.RPC.GetValeurTableauCroiseRequest
        {
            CalculId = calculId, ReportId = reportId, IsEmpty = isEmpty, RequestId = requestId
        });
        // Uses the same shared response type and conversion as the listing, so a change to that
        // converter affects both.
        return response.RetourCase switch
        {
            TelbeZa.RPC.GetValeurListingTableauCroiseChartResponse.RetourOneofCase.Erreur => response.Erreur
                .ToRetour<(ResultGenericDTO resultDTO, string filterElements)>(),
            TelbeZa.RPC.GetValeurListingTableauCroiseChartResponse.RetourOneofCase.GetValeurListingTableauCroiseChart =>
                response.GetValeurListingTableauCroiseChart.ToObjet(),
            _ => throw new InterneException(InterneException.ToLong(InterneException.EXCEPTIONINTERNE))
        };
    }

    /// <inheritdoc />
    public RetourAvecCodeErreur<(ResultMapDTO result, string filterElements)> GetValeurCarto(long calculId, string reportId,
        bool isEmpty, string requestId)
    {
        // Map values use their own request and response types; exceptions are not caught here.
        var response = _clientCenterApi.GetValeurCarto(new TelbeZa.RPC.GetValeurCartoRequest
        {
            CalculId = calculId, ReportId = reportId, IsEmpty = isEmpty, RequestId = requestId
        });
        // ToObjet converts the map payload into a ResultMapDTO paired with the filter-elements
        // string.
        return response.RetourCase switch
        {
            TelbeZa.RPC.GetValeurCartoResponse.RetourOneofCase.Erreur => response.Erreur
                .ToRetour<(ResultMapDTO resultDTO, string filterElements)>(),
            TelbeZa.RPC.GetValeurCartoResponse.RetourOneofCase.GetValeurCarto => response.GetValeurCarto.ToObjet(),
            _ => throw new InterneException(InterneException.ToLong(InterneException.EXCEPTIONINTERNE))
        };
    }

    /// <inheritdoc />
    public RetourAvecCodeErreur<(ResultEngineConditionValeurParDefautDTO result, string filterElements)> GetValeurParDefautCondition(long calculId,
        string reportId, string requestId)
    {
        // Asks for the default values of a condition report; unlike GetValeurCondition it sends no
        // search text, sort order or show-all flag.
        var response = _clientCenterApi.GetValeurParDefautCondition(new TelbeZa.RPC.GetValeurParDefautConditionRequest
        {
            CalculId = calculId, ReportId = reportId, RequestId = requestId
        });
        // An unset oneof throws an InterneException, which propagates because the method has no
        // catch.
        return response.RetourCase switch
        {
            TelbeZa.RPC.GetValeurParDefautConditionResponse.RetourOneofCase.Erreur => response.Erreur
                .ToRetour<(ResultEngineConditionValeurParDefautDTO result, string filterElements)>(),
            TelbeZa.RPC.GetValeurParDefautConditionResponse.RetourOneofCase.GetValeurParDefautCondition =>
                response.GetValeurParDefautCondition.ToObjet(),
            _ => throw new InterneException(InterneException.ToLong(InterneException.EXCEPTIONINTERNE))
        };
    }

    /// <inheritdoc />
    public RetourAvecCodeErreur<(ResultEngineConditionDTO result, string filterElements)> GetValeurCondition(long calculId, string reportId,
        string requestId, string recherche, bool afficherTout, EnumSorter sorter)
    {
        // The search text, the show-all flag and the sort order travel with the request; the
        // EnumSorter is mapped to its protobuf enum by ToProto.
        var response = _clientCenterApi.GetValeurCondition(new TelbeZa.RPC.GetValeurConditionRequest
        {
            CalculId = calculId,
            ReportId = reportId,
            RequestId = requestId,
            Recherche = recherche,
            AfficherTout = afficherTout,
            Sorter = sorter.ToProto()
        });
        // A GetValeurCondition payload becomes a ResultEngineConditionDTO and filter string; any
        // other case, including None, ends in the throw.
        return response.RetourCase switch
        {
            TelbeZa.RPC.GetValeurConditionResponse.RetourOneofCase.Erreur => response.Erreur
                .ToRetour<(ResultEngineConditionDTO result, string filterElements)>(),
            TelbeZa.RPC.GetValeurConditionResponse.RetourOneofCase.GetValeurCondition => response.GetValeurCondition.ToObjet(),
            _ => throw new InterneException(InterneException.ToLong(InterneException.EXCEPTIONINTERNE))
        };
    }

    /// <inheritdoc />
    public RetourAvecCodeErreur<(ResultEngineKPIDTO result, string filterElements)> GetValeurKPI(long calculId, string reportId,
        bool isEmpty, string requestId)
    {
        // The KPI request carries the same four fields as the listing request.
        var response = _clientCenterApi.GetValeurKPI(new TelbeZa.RPC.GetValeurKPIRequest
        {
            CalculId = calculId, ReportId = reportId, IsEmpty = isEmpty, RequestId = requestId
        });
        // ToObjet converts the KPI payload; the Erreur branch produces an error result with the
        // same tuple type.
        return response.RetourCase switch
        {
            TelbeZa.RPC.GetValeurKPIResponse.RetourOneofCase.Erreur => response.Erreur
                .ToRetour<(ResultEngineKPIDTO result, string filterElements)>(),
            TelbeZa.RPC.GetValeurKPIResponse.RetourOneofCase.GetValeurKPI => response.GetValeurKPI.ToObjet(),
            _ => throw new InterneException(InterneException.ToLong(InterneException.EXCEPTIONINTERNE))
        };
    }

    /// <inheritdoc />
    public RetourAvecCodeErreur<(ResultGenericDTO result, string filterElements)> GetValeurReportChart(long calculId, string reportId,
        bool isEmpty, string requestId)
    {
        // Charts use their own RPC but reply with the response type shared with the listing and
        // the cross table.
        var response = _clientCenterApi.GetValeurReportChart(new TelbeZa.RPC.GetValeurReportChartRequest
        {
            CalculId = calculId, ReportId = reportId, IsEmpty = isEmpty, RequestId = requestId
        });
        // The payload is read from GetValeurListingTableauCroiseChart, just as for the listing and
        // the cross table.
        return response.RetourCase switch
        {
            TelbeZa.RPC.GetValeurListingTableauCroiseChartResponse.RetourOneofCase.Erreur => response.Erreur
                .ToRetour<(ResultGenericDTO resultDTO, string filterElements)>(),
            TelbeZa.RPC.GetValeurListingTableauCroiseChartResponse.RetourOneofCase.GetValeurListingTableauCroiseChart =>
                response.GetValeurListingTableauCroiseChart.ToObjet(),
            _ => throw new InterneException(InterneException.ToLong(InterneException.EXCEPTIONINTERNE))
        };
    }

    /// <inheritdoc />
    public RetourAvecCodeErreur<(byte[] result, string contentType, string fileName)> ExportReport(long calculId, string reportId, EnumTypeExport format)
    {
        // The export format is converted to its protobuf enum by ToProto before sending.
        var response = _clientCenterApi.ExportReport(new TelbeZa.RPC.ExportReportRequest
        {
            CalculId = calculId, ReportId = reportId, Format = format.ToProto()
        });
        // ToObjet unpacks the export into file bytes, content type and file name; the Erreur
        // branch names its first element file, and the result has the same tuple shape.
        return response.RetourCase switch
        {
            TelbeZa.RPC.ExportReportResponse.RetourOneofCase.Erreur => response.Erreur
                .ToRetour<(byte[] file, string contentType, string fileName)>(),
            TelbeZa.RPC.ExportReportResponse.RetourOneofCase.ExportReport => response.ExportReport.ToObjet(),
            _ => throw new InterneException(InterneException.ToLong(InterneException.EXCEPTIONINTERNE))
        };
    }

    /// <inheritdoc />
    public RetourAvecCodeErreur<string> GenererCommentairePourBuilder(long calculId, string reportId)
    {
        // Asks the server to generate a comment for the report and returns the resulting comment
        // identifier.
        var response = _clientCenterApi.GenererCommentairePourBuilder(new TelbeZa.RPC.GenererCommentairePourBuilderRequest
        {
            CalculId = calculId, ReportId = reportId
        });
        // IdCommentaire is a string that is implicitly converted to a successful result; Erreur
        // becomes an error result.
        return response.RetourCase switch
        {
            TelbeZa.RPC.GenererCommentairePourBuilderResponse.RetourOneofCase.Erreur => response.Erreur
                .ToRetour<string>(),
            TelbeZa.RPC.GenererCommentairePourBuilderResponse.RetourOneofCase.IdCommentaire => response
                .IdCommentaire,
            _ => throw new InterneException(InterneException.ToLong(InterneException.EXCEPTIONINTERNE))
        };
    }

    /// <inheritdoc />
    public RetourAvecCodeErreur<(CalculIdDTO result, string dashboardPeutEtreDesactive)> GetCalcul(string nomProjet, string login, string idLicence,
        string idDashboard, List<AttributDTO> attributs, bool isEmbedded, List<IAuthLicencePermissions> extensionsClaims, string dasboardEmbeddedId,
        string embeddedClientId)
    {
        // Nests the user and dashboard parameters the same way GetDashboardById does, and adds the
        // licence permissions converted by ToProto to LicencePermissions through an intermediate
        // RepeatedField.
        var response = _clientCenterApi.GetCalcul(new TelbeZa.RPC.GetCalculRequest
        {
            GetDashboardParams = new TelbeZa.RPC.GetDashboardByIdProto
            {
                DashboardId = idDashboard,
                DashboardEmbeddedId = dasboardEmbeddedId,
                EmbeddedClientId = embeddedClientId,
                UtilisateurCenter = new TelbeZa.RPC.UtilisateurCenterProto
                {
                    NomProjet = nomProjet,
                    IdLicence = idLicence,
                    Login = login,
                    Attributs = attributs.ToProto(),
                    IsEmbedded = isEmbedded
                }
            },
            LicencePermissions = {new RepeatedField<TelbeZa.RPC.LicencePermissionsProto> { extensionsClaims.ToProto() }}
        });
        // A GetCalcul payload becomes the calculation identifier paired with the
        // dashboardPeutEtreDesactive string; exceptions are not caught here.
        return response.RetourCase switch
        {
            TelbeZa.RPC.GetCalculResponse.RetourOneofCase.Erreur => response.Erreur.ToRetour<(CalculIdDTO result, string dashboardPeutEtreDesactive)>(),
            TelbeZa.RPC.GetCalculResponse.RetourOneofCase.GetCalcul => response.GetCalcul.ToObjet(),
            _ => throw new InterneException(InterneException.ToLong(InterneException.EXCEPTIONINTERNE))
        };
    }

    /// <inheritdoc />
    public RetourAvecCodeErreur<DashboardDTO> GetDashboardById(string nomProjet, string idDashboard, string login, string idLicence,
        List<AttributDTO> attributs, bool isEmbedded, string dasboardEmbeddedId, string embeddedClientId)
    {
        try
        {
            // The request message is the GetDashboardByIdProto itself, with no wrapper request
            // around it.
            var retour = _clientCenterApi.GetDashboardById(new TelbeZa.RPC.GetDashboardByIdProto
            {
                DashboardId = idDashboard,
                DashboardEmbeddedId = dasboardEmbeddedId,
                EmbeddedClientId = embeddedClientId,
                UtilisateurCenter = new TelbeZa.RPC.UtilisateurCenterProto
                {
                    NomProjet = nomProjet,
                    IdLicence = idLicence,
                    Login = login,
                    Attributs = attributs.ToProto(),
                    IsEmbedded = isEmbedded
                }
            });
            // A Result is turned back into a DashboardDTO from its binary persisted group; an
            // unset case throws ArgumentOutOfRangeException, which the catch logs and wraps.
            switch (retour.RetourCase)
            {
                case TelbeZa.RPC.GetDashboardResponse.RetourOneofCase.Result:
                    return new RetourAvecCodeErreur<DashboardDTO>(new DashboardDTO(retour.Result.DashboardDTO.ToGroupePersistantBinaire()), true);
                case TelbeZa.RPC.GetDashboardResponse.RetourOneofCase.Erreur:
                    return retour.Erreur.ToRetour<DashboardDTO>();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecCodeErreur<DashboardDTO>(ex, true);
        }
    }

    /// <inheritdoc />
    public RetourAvecCodeErreur<DossierCenterDTO> GetDashboardsEtDiffusions(string nomProjet, string login, string idLicence)
    {
        try
        {
            // The user is described only by project, licence and login, so attributes and
            // IsEmbedded keep their protobuf defaults.
            var retour = _clientCenterApi.GetAllDashboardsAndDistributions(new TelbeZa.RPC.UtilisateurCenterProto
            {
                NomProjet = nomProjet,
                IdLicence = idLicence,
                Login = login
            });
            // Result rebuilds a DossierCenterDTO from its binary persisted group, Erreur gives an
            // error result, and any other case goes to the catch through the throw.
            switch (retour.RetourCase)
            {
                case TelbeZa.RPC.GetAllDashboardsAndDistributionsResponse.RetourOneofCase.Result:
                    return new RetourAvecCodeErreur<DossierCenterDTO>(new DossierCenterDTO(retour.Result.DossierCenterDTO.ToGroupePersistantBinaire()), true);
                case TelbeZa.RPC.GetAllDashboardsAndDistributionsResponse.RetourOneofCase.Erreur:
                    return retour.Erreur.ToRetour<DossierCenterDTO>();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecCodeErreur<DossierCenterDTO>(ex, true);
        }
    }

    /// <inheritdoc />
    public RetourAvecCodeErreur PasserDiffusionAsRead(string projectName, string login, string idLicence, string distributionId)
    {
        try
        {
            // Sends empty execution attributes and a non-embedded user, and ToRetour turns the
            // reply into a result without a value.
            return _clientCenterApi.PasserDiffusionAsRead(new TelbeZa.RPC.PasserDiffusionCommeLuRequest
            {
                IdDiffusion = distributionId,
                UtilisateurCenter = new TelbeZa.RPC.UtilisateurCenterProto
                {
                    NomProjet = projectName,
                    IdLicence = idLicence,
                    Login = login,
                    Attributs = new TelbeZa.RPC.AttributsExecutionProto(),
                    IsEmbedded = false
                }
            }).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecCodeErreur(ex, true);
        }
    }

    /// <inheritdoc />
    public async Task<RetourAvecCodeErreur<(MemoryStream file, string contentType, string fileName)>> GetDistributionFile(string projectName, string login,
        string idUserLicence, int executionId, string distributionId)
    {
        try
        {
            // Starts with an empty stream and empty strings; if the server stream ends without any
            // Result chunk, these are returned as they are.
            var result = (file: new MemoryStream(), contentType: string.Empty, fileName: string.Empty);
            // Starts a server-streaming call; the file arrives as a sequence of chunk messages
            // rather than as one reply.
            var serverStreamResult = _clientCenterApi.GetDistributionFile(new TelbeZa.RPC.GetDistributionFileRequest
            {
                DistributionId = distributionId,
                ExecutionId = executionId,
                UtilisateurCenter = new TelbeZa.RPC.UtilisateurCenterProto
                {
                    NomProjet = projectName,
                    IdLicence = idUserLicence,
                    Login = login,
                    Attributs = new TelbeZa.RPC.AttributsExecutionProto(),
                    IsEmbedded = false
                }
            });
            // The finally disposes the streaming call on every exit path, including the early
            // return for an Erreur chunk and the throw for an unexpected case.
            try
            {
                // Each MoveNext awaits the next chunk and returns false once the server completes
                // the stream.
                while (await serverStreamResult.ResponseStream.MoveNext())
                {
                    TelbeZa.RPC.GetDistributionFileResponse currentStreamPart = serverStreamResult.ResponseStream.Current;
                    // Every Result chunk appends its bytes to the stream, so three chunks of 4 KB
                    // give 12 KB; the file name and content type are overwritten by each chunk, so
                    // the last chunk's values are kept.
                    if (currentStreamPart.ReplyCase == TelbeZa.RPC.GetDistributionFileResponse.ReplyOneofCase.Result)
                    {
                        await result.file.WriteAsync(currentStreamPart.Result.FileContent.ToByteArray());
                        result.fileName = currentStreamPart.Result.FileName;
                        result.contentType = currentStreamPart.Result.FileContentType;
                        continue;
                    }

                    // An Erreur chunk stops reading at once and returns only the error; the bytes
                    // already gathered are not returned.
                    if (currentStreamPart.ReplyCase == TelbeZa.RPC.GetDistributionFileResponse.ReplyOneofCase.Erreur)
                        return new RetourAvecCodeErreur<(MemoryStream file, string contentType, string fileName)>(
                            currentStreamPart.Erreur.ToRetour());

                    // A chunk with neither case set throws, which leaves the loop and is caught by
                    // the outer catch.
                    throw new ArgumentOutOfRangeException();
                }

                // Rewinds the stream after the last write so the caller reads the file from its
                // first byte.
                result.file.Seek(0, SeekOrigin.Begin);
                return result;
            }
            finally
            {
                serverStreamResult.Dispose();
            }
        }
        catch (Exception exception)
        {
            // This catch returns the exception with false and does not log it through Journal,
            // unlike the catch blocks of the other methods.
            return new RetourAvecCodeErreur<(MemoryStream file, string contentType, string fileName)>(exception, false);
        }
    }

    //============================================================
    //=======FAVORIS
    //============================================================

    /// <inheritdoc />
    public void AjouterFavori(string projectName, string login, string idLicence, string elementId)
    {
        // The asynchronous call is started but not awaited, so the method returns before the
        // server replies and neither the reply nor a failure reaches the caller.
        _clientCenterApi.AjouterFavoriAsync(new TelbeZa.RPC.FavoriProto
        {
            UtilisateurCenter = new TelbeZa.RPC.UtilisateurCenterProto
            {
                NomProjet = projectName, Login = login, IdLicence = idLicence
            },
            ElementId = elementId
        });
    }

    /// <inheritdoc />
    public void SupprimerFavori(string projectName, string login, string idLicence, string elementId)
    {
        // A blocking call whose reply is ignored; exceptions are not caught, so an RPC failure
        // reaches the caller.
        _clientCenterApi.SupprimerFavori(new TelbeZa.RPC.FavoriProto
        {
            UtilisateurCenter = new TelbeZa.RPC.UtilisateurCenterProto
            {
                NomProjet = projectName, Login = login, IdLicence = idLicence
            },
            ElementId = elementId
        });
    }

    //============================================================
    //=======UTILISATEUR
    //============================================================

    /// <inheritdoc />
    public RetourAvecCodeErreur<List<string>> GetReportsAutorisedDashboardForUser(string projectId, string dashboardId, string userId,
        string userLicenceId)
    {
        // All four identifiers are sent as they are; the reply carries report identifiers and is
        // not checked for an error.
        var response = _clientCenterApi.GetReportsAutorisedDashboardForUser(
            new TelbeZa.RPC.GetReportsAutorisedDashboardForUserRequest
            {
                ProjectId = projectId,
                DashboardId = dashboardId,
                UserId = userId,
                UserLicenceId = userLicenceId
            });
        // ReportIds is copied into a List that is implicitly converted to the result; if ReportIds
        // were null, the null would be passed to that conversion.
        return response.ReportIds?.ToList();
    }

    /// <inheritdoc />
    public RetourAvecErreur<MyVersionUpdater> GetVersionServiceUpdater()
    {
        // Blocks on the asynchronous version through Task.Result, so any failure arrives wrapped
        // in an AggregateException.
        return GetVersionServiceUpdaterAsync().Result;
    }

    /// <inheritdoc />
    public async Task<RetourAvecErreur<MyVersionUpdater>> GetVersionServiceUpdaterAsync()
    {
        // Calls the RPC with an empty message; an RpcException is not caught here.
        TelbeZa.RPC.RetourStringProto result = await _clientCenterApi.GetVersionServiceUpdaterAsync(new Empty());

        // A Valeur becomes a version object marked as successful; None is handled by the same
        // branch as Erreur, so both go through result.Erreur.ToRetour.
        return result.RetourCase switch
        {
            TelbeZa.RPC.RetourStringProto.RetourOneofCase.Valeur =>
                new RetourAvecErreur<MyVersionUpdater>(new MyVersionUpdater { Version = result.Valeur }, isOperationReussie: true),
            TelbeZa.RPC.RetourStringProto.RetourOneofCase.Erreur or TelbeZa.RPC.RetourStringProto.RetourOneofCase.None => result.Erreur.ToRetour<MyVersionUpdater>(),
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <inheritdoc />
    public async Task<RetourAvecErreur<(string url, int port, bool isSSL)>> GetConfigurationExterneAsync()
    {
        // Asks the server for its external configuration with an empty message; exceptions
        // propagate to the caller.
        TelbeZa.RPC.ConfigurationExterneResponse configuration = await _clientCenterApi.GetConfigurationExterneAsync(new Empty());

        // A Configuration case returns server, port and SSL flag as a success; None or Erreur
        // return an empty string, port 0 and false with the failure flag, and any server error
        // details are dropped.
        return configuration.RetourCase switch
        {
            TelbeZa.RPC.ConfigurationExterneResponse.RetourOneofCase.Configuration => new RetourAvecErreur<(string url,
                int port, bool isSSL)>(
                (configuration.Configuration.Server, configuration.Configuration.Port, configuration.Configuration.IsSSL),
                true),
            TelbeZa.RPC.ConfigurationExterneResponse.RetourOneofCase.None or TelbeZa.RPC.ConfigurationExterneResponse.RetourOneofCase.Erreur => new RetourAvecErreur<(string url,
                int port, bool isSSL)>((String.Empty, 0, false), false),
            _ => throw new ArgumentOutOfRangeException()
        };
    }
}
