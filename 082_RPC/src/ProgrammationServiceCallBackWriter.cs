/*
 * Turns scheduler events into protobuf messages and writes them to one client's server stream
 * through the base class's WriteCallback. Each IServiceProgrammationCallBack method builds one
 * message. Programming, task-table and command events fill a field of
 * CallBackResponseProgrammation directly. ETL events are first built as CallBackResponseETL and
 * distribution events as CallBackResponseExpedition, and WriteEtl or WriteExpedition then wraps
 * them. Tokens, progress states and error details go through shared converters, and every DateTime
 * is converted to UTC before it becomes a Timestamp.
 */
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using GalroVik.RPC.Server.Helper;
using MyKernel.BI.Service.Interface;
using TelbeZa.RPC;

internal sealed class ProgrammationServiceCallBackWriter : CallBackWriter<CallBackResponseProgrammation>, IServiceProgrammationCallBack
{
    /// <summary>
    /// The stream is handed to the base class, and this writer keeps no fields of its own.
    /// </summary>
    public ProgrammationServiceCallBackWriter(IServerStreamWriter<CallBackResponseProgrammation> responseStream) : base(responseStream)
    { }

    /// <summary>
    /// Reports that a programming has started. lancement is converted with ToUniversalTime first
    /// because Timestamp conversion from DateTime rejects any Kind other than Utc, and
    /// ToUniversalTime treats an Unspecified value as local time. For example, a local 10:00 in a
    /// UTC+2 zone is sent as 08:00 UTC.
    /// </summary>
    public void CallBack_LancerProgrammation(string idProgrammation, MyKernel.BI.Classe.Jeton jetonUti, DateTime lancement, string nomProgrammation)
    {
        // The reply is built in full before it is written, so if a converter throws, nothing is
        // written for this event.
        CallBackResponseProgrammation result = new()
            {
                CallBackLancerProgrammation = new CallBack_LancerProgrammationProto
                {
                    IdProgrammation = idProgrammation,
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jetonUti),
                    Lancement = lancement.ToUniversalTime().ToTimestamp(),
                    NomProgrammation = nomProgrammation
                }
            };

        // Every method ends in exactly one WriteCallback call, made directly or through WriteEtl
        // or WriteExpedition, so each event becomes one stream message.
        WriteCallback(result);
    }

    /// <summary>
    /// Signals the end of a programming and carries only its id and the converted token, with no
    /// time stamp.
    /// </summary>
    public void CallBack_ProgrammationTermined(string idProgrammation, MyKernel.BI.Classe.Jeton jetonUti)
    {
        CallBackResponseProgrammation result = new()
            {
                CallBackProgrammationTermined = new CallBack_ProgrammationTerminedProto
                {
                    IdProgrammation = idProgrammation,
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jetonUti)
                }
            };

        WriteCallback(result);
    }

    /// <summary>
    /// Announces the creation of a task table for a token, and sends the launch date as a UTC
    /// Timestamp like the other start events.
    /// </summary>
    public void CallBack_CreerTableau(MyKernel.BI.Classe.Jeton jeton, DateTime dateLancement)
    {
        CallBackResponseProgrammation result = new()
            {
                CallBackCreerTableau = new CallBack_CreerTableauProto
                {
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton),
                    Lancement = dateLancement.ToUniversalTime().ToTimestamp()
                }
            };

        WriteCallback(result);
    }

    /// <summary>
    /// The cancellation and completion of a table creation carry only the token, so they can be
    /// matched to the earlier CallBack_CreerTableau by token alone.
    /// </summary>
    public void CallBack_AnnulationCreation(MyKernel.BI.Classe.Jeton jeton)
    {
        CallBackResponseProgrammation result = new()
           {
               CallBackAnnulationCreation = new CallBack_AnnulationCreationProto
               {
                   Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton)
               }
           };

        WriteCallback(result);
    }

    /// <summary>
    /// Has the same shape as the cancellation message; the two differ only in which field of the
    /// reply is set.
    /// </summary>
    public void CallBack_TableauTermined(MyKernel.BI.Classe.Jeton jeton)
    {
        CallBackResponseProgrammation result = new()
           {
               CallBackTableauTermined = new CallBack_TableauTerminedProto
               {
                   Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton)
               }
           };

        WriteCallback(result);
    }

    /// <summary>
    /// Builds the ETL progress message field by field. The three model counts are passed through as
    /// given and are not checked against each other, so total 5, finished 2 and running 1 are sent
    /// exactly as they are.
    /// </summary>
    public void CallBack_EtatETL(int idETL, string programId, string idModele, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression etat, int nbModeleTotal, int nbModeleFini, int nbModeleEnCours, MyKernel.BI.Classe.Jeton jeton, string idProgrammation, MyKernel.BI.BI.Classe.LogDetailErreur? logDetailErreur)
    {
        CallBackEtatETLResponse etatETL = new()
            {
                IdETL = idETL,
                ProgramId = programId,
                IdModele = idModele,
                Etat = MyKernel.RPC.Client.Converters.OperationEnCoursHelper.ToProto(etat),
                NbModeleTotal = nbModeleTotal,
                NbModeleFini = nbModeleFini,
                NbModeleEnCours = nbModeleEnCours,
                Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton),
                IdProgrammation = idProgrammation
            };
        // The error detail is a nullable value, so the proto field is filled only when one exists;
        // otherwise clients see no error detail rather than an empty one.
        if (logDetailErreur.HasValue)
            etatETL.LogDetailErreurProto = MyETL.Service.RPC.Client.Converters.ConverterETLHelper.ToProto(logDetailErreur);

        WriteEtl(new CallBackResponseETL { EtatETL = etatETL });
    }

    /// <summary>
    /// Row counts for a model run are copied one to one, and the resource message goes through the
    /// ETL message converter instead of being sent as text.
    /// </summary>
    public void CallBack_MettreAJourNombreLigne(int idETL, string programId, string idModele, MyKernel.BI.BI.Classe.MessageRessource message, int nbAjouted, int nbModified, int nbSupprimed, int nbtErreur, int nbWarning, string idProgrammation, MyKernel.BI.Classe.Jeton jeton)
    {
        WriteEtl(new CallBackResponseETL
            {
                MettreAJourNombreLigne = new CallBackMettreAJourNombreLigneResponse
                {
                    IdETL = idETL,
                    ProgramId = programId,
                    IdModele = idModele,
                    Message = MyETL.Service.RPC.Client.Converters.ConverterMessageRessourceHelper.ToProto(message),
                    NbAjouted = nbAjouted,
                    NbModified = nbModified,
                    NbSupprimed = nbSupprimed,
                    NbtErreur = nbtErreur,
                    NbWarning = nbWarning,
                    IdProgrammation = idProgrammation,
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton)
                }
            });
    }

    /// <summary>
    /// The start and end of an ETL run are keyed by idETL, programId and idProgrammation. The end
    /// message carries the final progress state instead of a time.
    /// </summary>
    public void CallBack_LancerETL(int idETL, string programId, MyKernel.BI.Classe.Jeton jeton, string idProgrammation, DateTime lancement, string nomETL)
    {
        WriteEtl(new CallBackResponseETL
            {
                LancerETL = new CallBackLancerETLResponse
                {
                    IdETL = idETL,
                    ProgramId = programId,
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton),
                    IdProgrammation = idProgrammation,
                    Lancement = lancement.ToUniversalTime().ToTimestamp(),
                    NomETL = nomETL
                }
            });
    }

    /// <summary>
    /// The final state uses the same progress converter as the intermediate states, so clients read
    /// both with one mapping.
    /// </summary>
    public void CallBack_ETLTermined(int idETL, string programId, MyKernel.BI.Classe.Jeton jeton, string idProgrammation, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression etatProgressionEtl)
    {
        WriteEtl(new CallBackResponseETL
            {
                ETLTermined = new CallBackETLTerminedResponse
                {
                    IdETL = idETL,
                    ProgramId = programId,
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton),
                    IdProgrammation = idProgrammation,
                    EtatProgressionEtl = MyKernel.RPC.Client.Converters.OperationEnCoursHelper.ToProto(etatProgressionEtl)
                }
            });
    }

    /// <summary>
    /// Model start and end messages add idModele to the ETL keys, so each model of one ETL run is
    /// reported separately.
    /// </summary>
    public void CallBack_LancerModele(int idETL, string programId, string idModele, DateTime lancement, string idProgrammation, string nomModele, MyKernel.BI.Classe.Jeton jeton)
    {
        WriteEtl(new CallBackResponseETL
            {
                LancerModele = new CallBackLancerModeleResponse
                {
                    IdETL = idETL,
                    ProgramId = programId,
                    IdModele = idModele,
                    Lancement = lancement.ToUniversalTime().ToTimestamp(),
                    IdProgrammation = idProgrammation,
                    NomModele = nomModele,
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton)
                }
            });
    }

    public void CallBack_ModeleTermined(int idETL, string programId, string idModele, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression etat, string idProgrammation, MyKernel.BI.Classe.Jeton jeton)
    {
        WriteEtl(new CallBackResponseETL
            {
                ModeleTermined = new CallBackModeleTerminedResponse
                {
                    IdETL = idETL,
                    ProgramId = programId,
                    IdModele = idModele,
                    Etat = MyKernel.RPC.Client.Converters.OperationEnCoursHelper.ToProto(etat),
                    IdProgrammation = idProgrammation,
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton)
                }
            });
    }

    /// <summary>
    /// Unlike the other ETL events, index update messages carry no token, so they can be matched
    /// only by their ETL, program, model and programming ids.
    /// </summary>
    public void CallBack_LancerMiseAJourIndex(int idETL, string programId, string idModele, string idProgrammation)
    {
        WriteEtl(new CallBackResponseETL
            {
                LancerMiseAJourIndex = new CallBackLancerMiseAJourIndexResponse
                {
                    IdETL = idETL,
                    ProgramId = programId,
                    IdModele = idModele,
                    IdProgrammation = idProgrammation
                }
            });
    }

    /// <summary>
    /// message and detail are plain strings copied as given, not resource messages passed through a
    /// converter.
    /// </summary>
    public void CallBack_MiseAJourIndexTermined(int idETL, string programId, string idModele, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression etat, string idProgrammation, string message, string detail)
    {
        WriteEtl(new CallBackResponseETL
            {
                MiseAJourIndexTermined = new CallBackMiseAJourIndexTerminedResponse
                {
                    IdETL = idETL,
                    ProgramId = programId,
                    IdModele = idModele,
                    Etat = MyKernel.RPC.Client.Converters.OperationEnCoursHelper.ToProto(etat),
                    IdProgrammation = idProgrammation,
                    Message = message,
                    Detail = detail
                }
            });
    }

    /// <summary>
    /// Distribution progress mirrors the ETL progress message. The nullable progression is assigned
    /// as it is, and destinataires and erreur are sent as single strings.
    /// </summary>
    public void CallBack_EtatExpedition(int idExpedition, string idDiffusion, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression etat, int nbDiffusionTotal, int nbDiffusionFini, int nbDiffusionEnCours, string destinataires, string erreur, int? progression, string idProgrammation, MyKernel.BI.Classe.Jeton jeton)
    {
        WriteExpedition(new CallBackResponseExpedition
            {
                EtatExpedition = new EtatExpeditionProto
                {
                    IdExpedition = idExpedition,
                    IdDiffusion = idDiffusion,
                    NbDiffusionTotal = nbDiffusionTotal,
                    NbDiffusionFini = nbDiffusionFini,
                    NbDiffusionEnCours = nbDiffusionEnCours,
                    Progression = progression,
                    Etat = MyKernel.RPC.Client.Converters.OperationEnCoursHelper.ToProto(etat),
                    Destinataires = destinataires,
                    Erreur = erreur,
                    IdProgrammation = idProgrammation,
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton)
                }
            });
    }

    /// <summary>
    /// The start of a distribution batch and the start of each diffusion within it both send a UTC
    /// launch time and a name.
    /// </summary>
    public void CallBack_LancerExpedition(int idExpedition, string idProgrammation, MyKernel.BI.Classe.Jeton jeton, DateTime lancement, string nomExpedition)
    {
        WriteExpedition(new CallBackResponseExpedition
            {
                LancerExpedition = new LancerExpeditionProto
                {
                    IdExpedition = idExpedition,
                    IdProgrammation = idProgrammation,
                    NomExpedition = nomExpedition,
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton),
                    Lancement = lancement.ToUniversalTime().ToTimestamp()
                }
            });
    }

    /// <summary>
    /// A batch end carries no state, unlike DiffusionTermined, which reports how each diffusion
    /// ended.
    /// </summary>
    public void CallBack_ExpeditionTermined(int idExpedition, string idProgrammation, MyKernel.BI.Classe.Jeton jeton)
    {
        WriteExpedition(new CallBackResponseExpedition
            {
                ExpeditionTermined = new ExpeditionTerminedProto
                {
                    IdExpedition = idExpedition,
                    IdProgrammation = idProgrammation,
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton)
                }
            });
    }

    public void CallBack_LancerDiffusion(int idExpedition, string idDiffusion, DateTime lancement, string idProgrammation, MyKernel.BI.Classe.Jeton jeton, string nomDiffusion)
    {
        WriteExpedition(new CallBackResponseExpedition
            {
                LancerDiffusion = new LancerDiffusionProto
                {
                    IdExpedition = idExpedition,
                    IdDiffusion = idDiffusion,
                    IdProgrammation = idProgrammation,
                    NomDiffusion = nomDiffusion,
                    Lancement = lancement.ToUniversalTime().ToTimestamp(),
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton)
                }
            });
    }

    /// <summary>
    /// A diffusion end is keyed on both idExpedition and idDiffusion and reports its final state
    /// through the progress converter.
    /// </summary>
    public void CallBack_DiffusionTermined(int idExpedition, string idDiffusion, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression etat, string idProgrammation, MyKernel.BI.Classe.Jeton jeton)
    {
        WriteExpedition(new CallBackResponseExpedition
            {
                DiffusionTermined = new DiffusionTerminedProto
                {
                    IdExpedition = idExpedition,
                    IdDiffusion = idDiffusion,
                    IdProgrammation = idProgrammation,
                    Etat = MyKernel.RPC.Client.Converters.OperationEnCoursHelper.ToProto(etat),
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton)
                }
            });
    }

    /// <summary>
    /// Command events are written straight into the programming message and are not wrapped like
    /// ETL or distribution events.
    /// </summary>
    public void CallBack_LancerCommande(string programId, string idProgrammation, MyKernel.BI.Classe.Jeton jeton, DateTime lancement, string nomCommande)
    {
        WriteCallback(new CallBackResponseProgrammation
            {
                CallBackLancerCommande = new CallBack_LancerCommandeProto
                {
                    ProgramId = programId,
                    IdProgrammation = idProgrammation,
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton),
                    Lancement = lancement.ToUniversalTime().ToTimestamp(),
                    NomCommande = nomCommande
                }
            });
    }

    /// <summary>
    /// A command end reports its final state through the shared progress converter and is keyed by
    /// programId and idProgrammation.
    /// </summary>
    public void CallBack_CommandeTermined(string programId, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression etat, string idProgrammation, MyKernel.BI.Classe.Jeton jeton)
    {
        WriteCallback(new CallBackResponseProgrammation
            {
                CallBackCommandeTermined = new CallBack_CommandeTerminedProto
                {
                    ProgramId = programId,
                    Etat = MyKernel.RPC.Client.Converters.OperationEnCoursHelper.ToProto(etat),
                    IdProgrammation = idProgrammation,
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton)
                }
            });
    }

    // The ETL and distribution callbacks travel in the programmation stream, each in its own field.
    private void WriteEtl(CallBackResponseETL message)
    {
        // Each message built here sets exactly one field of the outer reply, so clients tell the
        // event kind by which field is filled.
        WriteCallback(new CallBackResponseProgrammation { CallBackResponseMyETL = message });
    }

    private void WriteExpedition(CallBackResponseExpedition message)
    {
        WriteCallback(new CallBackResponseProgrammation { CallBackResponseMyExpedition = message });
    }
}
