/*
 * Acts as the client side of a gRPC streaming service that moves files between this process and a
 * remote server. The constructor builds one channel from the server configuration, and every
 * method goes through the single generated client made from it. Uploads send a header message
 * followed by 1 MiB chunks on a client stream, then read one reply. Downloads gather
 * server-streamed chunks into memory. The unary helpers either log failures and return null or
 * nothing, or let them propagate.
 */
using System.Diagnostics.CodeAnalysis;
using Grpc.Core;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyIdentity.BI.Interface;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Streaming.Interface;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using static TelbeZa.RPC.StreamingService;
using MyKernel.BI.Service.Streaming;
using Disponibilite = MyKernel.BI.BI.Classe.Disponibilite;

/// <summary>
/// Ecoute le flux d'un serveur distant
/// </summary>
internal sealed class StreamingFileClient : IStreamingSimple
{
    /// <summary>
    /// Generated gRPC stub bound to the channel built in the constructor; every remote call in the
    /// class goes through it.
    /// </summary>
    private readonly StreamingServiceClient _clientStreaming;

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="serveurInstance">Instance du serveur</param>
    internal StreamingFileClient(IReadOnlyConfigurationServeur serveurInstance)
    {
        // Initialisation du service
        var channel = FabriqueGrpcChannel.Fabriquer(serveurInstance, MyGrpcClientHelper.GenererChannelOptions(serveurInstance));
        _clientStreaming = new StreamingServiceClient(channel);
    }

    public void Initialiser(string nomProjet)
    {
        // This is a blocking unary call, and unlike GetVersion, a transport error here is not
        // caught and reaches the caller.
        _clientStreaming.InitialiserStreaming(new InitialiserStreamingRequest
        {
            NomProjet = nomProjet
        });
    }
    

    /// <summary>
    /// Récupère la version
    /// </summary>
    /// <returns></returns>
    public string? GetVersion()
    {
        try
        {
            // Version de la dll
            GetVersionResponse version = _clientStreaming.GetVersion(new Empty());
            return version.InfoVersion;
        }
        catch (Exception e)
        {
            // Any failure, including an unreachable server, is logged and turned into a null
            // version, so callers must test for null.
            Journal.EcrireException(e);
            return null;
        }
    }


    /// <summary>
    /// Envoi un fichier
    /// </summary>
    /// <param name="message"></param>
    /// <returns></returns>
    public async Task<MyMessageRetour> EnvoyerFichier(MyStreamMessage message)
    {
        // Opens a client-streaming call, and the using disposes it when the method ends, including
        // when a write or a read of message.Stream throws.
        using var streamingCall = _clientStreaming.EnvoyerFichier();

        // The file's location and names go out alone as the first message, so every later message
        // carries only a Chunk.
        await streamingCall.RequestStream.WriteAsync(new EnvoyerFichierRequest
        {
            InformationFichier = new InformationFichierRequest
            {
                Emplacement = ConverterMyPersistanceMySystemHelper.ToProto(message.Emplacement),
                NomDossier = message.NomDossier,
                NomFichier = message.NomFichier
            }
        });

        // One 1 MiB buffer is reused for every read, so a 2.5 MiB stream is sent as chunks of 1
        // MiB, 1 MiB and 0.5 MiB.
        byte[] buffer = new byte[1024 * 1024];
        int bytesRead;

        // Reads from the stream's current position until ReadAsync returns 0. The stream is
        // neither rewound nor disposed here.
        while ((bytesRead = await message.Stream.ReadAsync(buffer)) > 0)
        {
            // ByteString.CopyFrom copies only the bytesRead bytes, so overwriting the buffer on
            // the next read cannot change a chunk already written.
            await streamingCall.RequestStream.WriteAsync(new EnvoyerFichierRequest
            {
                Chunk = Google.Protobuf.ByteString.CopyFrom(buffer, 0, bytesRead)
            });
        }

        // Closes the request stream so the server knows no more chunks follow. The reply is
        // awaited only after this.
        await streamingCall.RequestStream.CompleteAsync();

        var response = await streamingCall;

        // A NomEtChemin reply becomes a success carrying the stored path and file name. The None
        // and RetourAvecErreur cases copy the error fields, and any other case value throws.
        return response.EnvoyerFichierRetourCase switch
        {
            EnvoyerFichierResponse.EnvoyerFichierRetourOneofCase.NomEtChemin => new MyMessageRetour()
            {
                CheminComplet = response.NomEtChemin.CheminComplet,
                NomFichier = response.NomEtChemin.NomFichier,
                IsOperationReussie = true,
            },
            EnvoyerFichierResponse.EnvoyerFichierRetourOneofCase.None or
                EnvoyerFichierResponse.EnvoyerFichierRetourOneofCase.RetourAvecErreur
                => new MyMessageRetour
                {
                    IsException = response.RetourAvecErreur.IsException,
                    IsOperationReussie = response.RetourAvecErreur.IsOperationReussie,
                    DetailErreur = response.RetourAvecErreur.DetailErreur,
                    MessageErreur = response.RetourAvecErreur.MessageErreur,
                    PileAppel = response.RetourAvecErreur.PileAppel
                },

            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// Diffuse un fichier
    /// </summary>
    /// <param name="message"></param>
    /// <returns></returns>
    public async Task<MyMessageRetour> DiffuserFichier(InfoFichierDiffused message)
    {
        // Same chunked upload as EnvoyerFichier, but the header carries the destination and move
        // paths plus the converted connection identifier.
        using var streamingCall = _clientStreaming.DiffuserFichier();

        await streamingCall.RequestStream.WriteAsync(new DiffuserFichierRequest
        {
            InformationDiffusion = new InformationDiffusionRequest
            {
                CheminDestination = message.PathDestination,
                CheminDeplacement = message.PathDeplacement,
                IdentifiantConnexion = ConverterKernelHelper.ToProto(message.GbIdentifiant)
            }
        });

        byte[] buffer = new byte[1024 * 1024];
        int bytesRead;

        // Reads message.Fichier from its current position in pieces of up to 1 MiB until ReadAsync
        // returns 0.
        while ((bytesRead = await message.Fichier.ReadAsync(buffer)) > 0)
        {
            await streamingCall.RequestStream.WriteAsync(new DiffuserFichierRequest
            {
                Chunk = Google.Protobuf.ByteString.CopyFrom(buffer, 0, bytesRead)
            });
        }

        await streamingCall.RequestStream.CompleteAsync();

        var response = await streamingCall;

        return response.EnvoyerFichierRetourCase switch
        {
            EnvoyerFichierResponse.EnvoyerFichierRetourOneofCase.NomEtChemin => new MyMessageRetour()
            {
                CheminComplet = response.NomEtChemin.CheminComplet,
                NomFichier = response.NomEtChemin.NomFichier,
                IsOperationReussie = true,
            },
            EnvoyerFichierResponse.EnvoyerFichierRetourOneofCase.None or
                EnvoyerFichierResponse.EnvoyerFichierRetourOneofCase.RetourAvecErreur
                => new MyMessageRetour
                {
                    IsException = response.RetourAvecErreur.IsException,
                    IsOperationReussie = response.RetourAvecErreur.IsOperationReussie,
                    DetailErreur = response.RetourAvecErreur.DetailErreur,
                    MessageErreur = response.RetourAvecErreur.MessageErreur,
                    PileAppel = response.RetourAvecErreur.PileAppel
                },

            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// Duplique un répertoire côté serveur
    /// </summary>
    /// <param name="repertoireSource"></param>
    /// <param name="repertoireDestination"></param>
    /// <param name="emplacement"></param>
    /// <returns></returns>
    public IRetourAvecErreur DupliquerRepertoire(string repertoireSource, string repertoireDestination, EnumEmplacementFichier emplacement)
    {
        try
        {
            return ConverterIdentityHelper.ToRetour(
                _clientStreaming.DupliquerRepertoire(new DupliquerRepertoireRequest
                {
                    Emplacement = ConverterMyPersistanceMySystemHelper.ToProto(emplacement),
                    RepertoireDestination = repertoireDestination,
                    RepertoireSource = repertoireSource
                }));
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            // A failed call is logged and yields null instead of an error result, so callers must
            // check for null.
            return null;
        }
    }

    public void SupprimerFichier(string nomDossier ,string nomFichier, EnumEmplacementFichier emplacement)
    {
            try
            {
                _clientStreaming.SupprimerFichier(new InformationFichierRequest
                {
                    Emplacement = ConverterMyPersistanceMySystemHelper.ToProto(emplacement),
                    NomDossier = nomDossier,
                    NomFichier = nomFichier
                });
            }
            catch (Exception ex)
            {
                // Failures are only logged and the method returns normally, so the caller cannot
                // tell whether the file was removed.
                Journal.EcrireException(ex);
            }
    }

    public async Task<MyStreamAvecErreur> RecevoirFichierAvecNom(MyMessageParametre message)
    {
        // The whole file is buffered in memory before returning, so its size is limited by
        // available memory.
        var memoryStream = new MemoryStream();
        using var result = _clientStreaming.RecevoirFichierAvecNom(new RecevoirFichierAvecNomRequest
        {
            NomDossier = message.NomDossier,
            NomFichier = message.NomFichier,
            Emplacement = ConverterMyPersistanceMySystemHelper.ToProto(message.Emplacement)
        });

        // Each server-streamed message appends its Chunk. An error in the stream is not caught and
        // propagates to the caller.
        await foreach (var response in result.ResponseStream.ReadAllAsync())
        {
            memoryStream.Write(response.Chunk.ToByteArray());
        }

        // The stream's position is left after the last byte written, and it is not disposed here;
        // it passes to the returned MyStreamAvecErreur.
        return new MyStreamAvecErreur(memoryStream);
    }

    public RetourAvecErreur Fermer()
    {
        try
        {
            // Reports success without contacting the server.
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }
}
