/*
 * Builds the table-creation engine for a client session once that session's callback has been
 * registered. CreerTableauAsync polls the sessions map for the callback and picks a secondary
 * server through SecondaryServerPool. It then resolves a configuration and read persistence for
 * the audit. Next it creates either a local CreationTableau or one built for the chosen server,
 * initialises it, and stores it with the session's context.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Service;
using GalroVik.FW.Classe;
using GalroVik.FW.Events;
using MyIdentity.Server.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Persistance;
using MyKernel.RPC.Client;
using MyServer.Service;
using System.Collections.Concurrent;

/// <summary>
/// Gestionnaire des sessions de création de tableau.
/// </summary>
internal static partial class TableauSessionManager
{
    #region Fields

    private static EventHandler<MessageEventArgs>? messageHandler;

    /// <summary>
    /// Passed as the table id to each locally created CreationTableau.
    /// </summary>
    public static int lastTableauId = -1;

    private static readonly object verrou = new object();

    /// <summary>
    /// One creation context per session key; the callback must already be here before creation can
    /// start.
    /// </summary>
    private static readonly ConcurrentDictionary<CleSession, TableauCreationContext> sessions = new ConcurrentDictionary<CleSession, TableauCreationContext>();

    #endregion

    #region Methods

    /// <summary>
    /// Initialise la création de tableau associée à une session.
    /// </summary>
    /// <param name="session">Clé de la session concernée.</param>
    /// <param name="token">Jeton identifiant l'utilisateur.</param>
    /// <param name="audit">Audit associé à la création.</param>
    internal static async Task CreerTableauAsync(CleSession session, Jeton token, Audit? audit)
    {
        IServiceCreationTableauCallBack? callBack = null;
        // There are at most five lookups: one immediate, then after 50, 100, 150 and 200 ms (500
        // ms in all). If no callback turns up, the method returns without creating anything.
        int tentative = 0;
        while (callBack == null)
        {
            if (tentative == 5)
                return;
            if (tentative != 0)
                await Task.Delay(tentative * 50);
            if (sessions.TryGetValue(session, out TableauCreationContext? contexte))
                callBack = contexte.CallBack;
            tentative++;
        }

        (bool, ServiceRepartitionClient, ServeurSecondaire) disponibilite = SecondaryServerPool.ObtenirServeurDisponible();

        ConfigurationMySystemBase? configuration;
        // Without a principal server, the configuration comes from the token's project; otherwise
        // it is a clone of the principal server's configuration.
        if (ControleurServeurSecondaire.ServeurPrincipal == null)
            configuration = ConfigurationMySystemLocalHelper.GetByNomProjet(ServiceProjetsServeur.Singleton.Configurations, token.NomProjet);
        else
            configuration = Cloneur.Cloner(ControleurServeurSecondaire.ServeurPrincipal);

        PersistanceMySystemClientLecture? persistance = null;
        // Persistence is made only when a configuration exists; otherwise the audit receives null.
        if (configuration != null)
            persistance = PersistanceMySystemClientLecture.InstancierLecture(new ServicePersistanceCallBackBouchon(false), configuration, token, true);
        audit?.SetPersistanceMySystem(persistance);

        ServiceProjetsServeur.JournaliserActivite(EnumTypeActivite.ExecutionReport, token, string.Empty, disponibilite.Item3);

        ICreationTableauSimple creationTableau;
        // When Item1 is true, the creation runs locally with no sources. Otherwise the factory
        // builds it for the secondary server in Item3.
        if (disponibilite.Item1)
            creationTableau = new CreationTableau(callBack, (IReadOnlyList<SourceReportBase>?)null, lastTableauId, audit);
        else
            creationTableau = FabriqueCreationTableauSimple.Fabriquer(new ConfigurationServeur(disponibilite.Item3), callBack);

        DefinirDerniereActivite(token, DateTime.Now);
        creationTableau.Initialiser(token, audit);

        TableauCreationContext tableauSession = new TableauCreationContext
        {
            CreationTableau = creationTableau,
            Jeton = token,
            Disponibilite = disponibilite,
            CallBack = callBack
        };
        // The context found while polling is replaced by a new one that carries the same callback
        // and the created engine.
        sessions.AddOrUpdate(session, tableauSession, (_, _) => tableauSession);
    }

    #endregion
}
