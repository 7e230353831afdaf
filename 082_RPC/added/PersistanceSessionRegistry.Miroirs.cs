using System.Collections.Generic;
using GalroVik.FW.Classe;
using GalroVik.RPC.Server.Helper;
using Grpc.Core;
using TelbeZa.RPC;

/// <summary>
/// The Web console's mirror of a session: the callbacks that the session receives are written to the console's stream too.
/// </summary>
internal static partial class PersistanceSessionRegistry
{
    private static readonly Dictionary<CleSession, CallBackMiroir> miroirs = new Dictionary<CleSession, CallBackMiroir>();

    internal static void AjouteCleSessionMirroir(CleSession cleSession, IServerStreamWriter<CallBackResponsePersistanceMySystem> flux)
    {
        lock (miroirs)
            miroirs[cleSession] = new CallBackMiroir(flux);
    }

    internal static void SupprimeCleSessionMirroir(CleSession cleSession)
    {
        lock (miroirs)
            miroirs.Remove(cleSession);
    }

    private static CallBackMiroir GetMiroir(CleSession cleSession)
    {
        lock (miroirs)
            return miroirs.GetValueOrDefault(cleSession);
    }

    private sealed class CallBackMiroir(IServerStreamWriter<CallBackResponsePersistanceMySystem> flux) : CallBackWriter<CallBackResponsePersistanceMySystem>(flux);
}

internal static partial class PersistanceSessionRegistry
{
    /// <summary>
    /// A served project changed on the server's side: its cache is emptied and the sessions of the modifier's project, but the modifier's own, are told where the change comes from.
    /// </summary>
    internal static void ViderCacheProjet(string nomProjet, MyKernel.BI.Classe.Jeton jeton, MyKernel.BI.BI.MyEnum.EnumProjetOrigineModification origine)
    {
        ProjectServerCache.ViderCacheProjet(nomProjet);
        Notifier(jeton, new CallBackResponsePersistanceMySystem
        {
            ProjetModified = new CallBack_ProjetModifiedProto { NomProjet = nomProjet ?? string.Empty, OrigineModification = MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(origine), JetonModificateur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton) }
        });
    }
}
