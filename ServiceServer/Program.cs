using Microsoft.AspNetCore.Server.Kestrel.Core;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentityProvider.Server.Classe;
using MyKernel.BI.Service.Log;
using MyKernel.Server.Log.Service;

// Start of the back end (the "TelbeZa_Analytical_Service" that MyServiceHelper installs):
// hosts the gRPC services over HTTP/2 on the server preferences' port (PreferenceServer, 9089 by default, the clients'
// default; TLS with the certificate that ConfigurationsServerSSL names), plus any port given with --urls.
var builder = WebApplication.CreateBuilder(args);
// The clients lift the receive limit (MyGrpcClientHelper); the server takes messages of any size too.
builder.Services.AddGrpc(options => options.MaxReceiveMessageSize = null);

// The server's data folder (AppDataHelper's machine folder), unless the DataFolder setting (--DataFolder or
// environment variable DataFolder) points it elsewhere; then the journal, as 082's ProgramHelper starts it (for the server product).
var dossierDonnees = builder.Configuration["DataFolder"];
if (!string.IsNullOrEmpty(dossierDonnees))
    GalroVik.FW.Helper.AppDataHelper.DossierServeur = Directory.CreateDirectory(dossierDonnees).FullName;
MyKernel.BI.BI.Classe.MyApplication.IsServeur = true;
GalroVik.FW.Helper.Journal.Initialiser(Editeur.GetLibelle(EnumProduit.Server), GalroVik.FW.Helper.AppDataHelper.GetCheminAppData(true), Editeur.VersionComplete, Editeur.GitRevision, Editeur.CompileDateTime);

// The licence store and the activity log behind the factories that the services use, as ProgramHelper registers
// them, each opened (created or migrated by its own migrations) in the data folder before the server serves.
FabriquePersistanceLicence.Initialiser(() => new PersistanceLicence());
FabriquePersistanceLog.Initialiser(() => new PersistanceLog());
using (var persistanceLicence = FabriquePersistanceLicence.Fabriquer())
    OuvrirOuArreter(persistanceLicence.VerifierEtatBase());
OuvrirOuArreter(FabriquePersistanceLog.Fabriquer().VerifierEtatBase(GalroVik.FW.Helper.AppDataHelper.GetCheminAppData(true)));

// The server's project manager on the data folder: its preferences, projects and secondary servers, as the server's own
// start creates it before it serves (MyServiceHelper.Initialiser).
var manager = new MyKernel.Server.ManagerProjetServer(EnumProduit.Server);
var ssl = manager.ConfigurationServer.ConfigurationsSSL;
builder.WebHost.ConfigureKestrel((context, kestrel) =>
{
    kestrel.ListenAnyIP(manager.ConfigurationServer.Port, listen =>
    {
        listen.Protocols = HttpProtocols.Http2;
        if (ssl.IsSSL)
            listen.UseHttps(MyKernel.BI.Helper.MyStoreCertificateReader.GetSafeCertificate(System.Security.Cryptography.X509Certificates.X509FindType.FindBySubjectDistinguishedName, () => ssl.SujetCertificat, ssl.Magasin, System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine, false).Retour);
    });
    foreach (var url in (context.Configuration["urls"] ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries))
    {
        var uri = new Uri(url.Replace("*", "0.0.0.0").Replace("+", "0.0.0.0"));
        kestrel.Listen(System.Net.IPAddress.Parse(uri.Host == "localhost" ? "127.0.0.1" : uri.Host), uri.Port, listen => listen.Protocols = HttpProtocols.Http2);
    }
});

// The sign-in journals its activity with the server's projects and takes a licence that no other connection holds, as
// 082's ProgramHelper initialises it.
MyIdentity.Server.Authentification.Initialiser(MyServer.Service.ServiceProjetsServeur.JournaliserActivite, SessionRegistry.GetUtilisateurAutorise);

// Identity providers, as 082's ProgramHelper registers them.
MyActiveDirectory.FW.Classe.IdentityProviderActiveDirectory.InitialiserActiveDirectory();
MyAzureActiveDirectory.FW.Classe.IdentityProviderAzureActiveDirectory.InitialiserAzureActiveDirectory();
MyAzureActiveDirectory.FW.Classe.IdentityProviderAzureB2C.InitialiserAzureB2C();
MyIdentityProvider.FW.Classe.IdentityProviderAucun.InitialiserAucun();
// The sign-in reaches the providers in process, through 061's proxy.
MyIdentityProvider.Service.Fabrique.FabriqueServiceIdentityProvider.Initialiser((_, _, rechargement) => new ServiceIdentityProviderProxy(rechargement));
// The served jobs sign in and read the licence users in process, with the server's own classes, where 082's ProgramHelper
// registers these factories: the ETL run's start (ServiceAuthentificationClient) and the project users loaded from their
// licence (SimpleLicenseSession).
MyKernel.BI.Service.Authentification.FabriqueAuthentificationSimple.Initialiser((_, _) => new MyIdentity.Server.Authentification());
MyKernel.BI.Fabrique.FabriqueUtilisateurLicenceSimple.Initialiser(_ => new MyIdentity.Server.UtilisateurLicenceSimple());

// The list of the projects that the server serves (the manager's sources), for the services that name one, and the
// Center store of each project, as 082's MyServiceHelper and ProgramHelper set them up.
MyServer.Service.ServiceProjetsServeur.InitialiserSingleton(manager.ConfigurationServer.Port, manager.ConfigurationServer, manager.Sources.Select(x => x.Configuration));
MyPersistanceCenter.Interface.FabriquePersistanceCenter.InitialiserServeur(c => new MyPersistanceCenter.Server.PersistanceCenter(c));
// The daily actions over the served projects, as 082's MyServiceHelper starts them: when the server runs as the service
// (not a development run, such as the tests' host, which keeps the on-demand refreshes), the five-minute schedule of the
// projects' drive and web-service tokens and of the identity providers' caches, these caches loaded once at start.
var isService = !builder.Environment.IsDevelopment();
MyServer.Service.ControleurActionsQuotidiennes.Initialiser(isService, ProjectServerCache.GetProjets, MyServer.Service.ControleurActionsQuotidiennes.ActualiserLesActionsQuotidiennes);
if (isService)
    _ = Task.Run(MyServer.Service.ControleurActionsQuotidiennes.ActualiserLesActionsQuotidiennes);

// The database connectors of the query services and of table creation, the builder's report factory and the kernel's
// persistence callback of the served projects, as 082's MyServiceHelper and ProgramHelper register them.
MyDatabase.Data.FabriqueConnecteurCoreInitialiseur.Initialiser(false);
MyBuilder.BI.BI.Classe.ReportBuilder.InitialiserFabrique();
// The Center's reports and the cache of its dashboard engines, as 082's MyServiceHelper registers and turns them on.
VelmeRex.BI.Classe.ReportCenter.InitialiserFabriqueReportCenterEtDerivees();
VelmeRex.Server.Helper.MemoryCacheMoteurDashboardHelper.Activer();
// The in-memory spreadsheet engine that opens the diffused workbooks, as 082's MyServiceHelper registers it.
IxteTroExpressDS.FW.FW.Classe.TableurDEDS.Initialiser(false);
MyKernel.BI.InjecteurDependanceMyKernel.Initialiser();
// The persistence of the served projects: the server's own persistence client, as 082's ProgramHelper registers it.
MyKernel.BI.Persistance.Fabrique.FabriquePersistanceMySystemClient.Add(EnumProduit.Server, MyServer.Service.Classe.PersistanceMySystemClientServeur.InstancierServeur);
// The projects that the console adds and the start loads carry the product MySystem_4_0 (SourceProjetServeur).
MyKernel.BI.Persistance.Fabrique.FabriquePersistanceMySystemClient.Add(EnumProduit.MySystem_4_0, MyServer.Service.Classe.PersistanceMySystemClientServeur.InstancierServeur);
// A project that the sign-in service creates (CreerProjetDistant) is built for that product as the server serves it.
MyCore.FW.Classe.Fabrique<EnumProduit, MyKernel.BI.BI.Classe.Projet>.Add(EnumProduit.MySystem_4_0, produit => new MyServer.Service.Classe.ProjetServeur(produit));
// The sign-in's project list opens each of the account's projects with the asking product's persistence, in process: the
// Center's (CenterAPI.GetProjects) is the Center's client, as ProgramHelper registers it for that edition.
MyKernel.BI.Persistance.Fabrique.FabriquePersistanceMySystemClient.Add(EnumProduit.Center, VelmeRex.BI.Persistance.Classe.PersistanceMySystemCenterClient.InstancierLectureEcriture);

var app = builder.Build();
app.MapGrpcService<ServiceIdentityProviderServeur>();
app.MapGrpcService<MyServer.RPC.ServiceCompte.ServiceCompteServeur>();
app.MapGrpcService<MyServer.RPC.ServiceUtilisateurLicenceServeur>();
app.MapGrpcService<MyServer.RPC.ServiceTokenGraphRecuperation.ServiceTokenGraphRecuperationServeur>();
app.MapGrpcService<MyServer.RPC.ServiceStreaming.ServiceStreamingServeur>();
app.MapGrpcService<MyServer.RPC.ServiceRepartition.ServiceRepartitionServeur>();
app.MapGrpcService<MyServer.RPC.CommentaireReportCache.ServiceCommentaireReportCacheServeur>();
app.MapGrpcService<MyServer.RPC.ServicePersistanceCenterServeur>();
app.MapGrpcService<MyServer.RPC.ServicePersistanceMySystemServeur>();
app.MapGrpcService<MyServer.RPC.ServicePersistanceLicence.ServicePersistanceLicenceServeur>();
app.MapGrpcService<MyServer.RPC.ServiceETL.ServiceETLServeur>();
app.MapGrpcService<MyServer.RPC.ServiceETL.ServiceETLEnCoursServeur>();
app.MapGrpcService<MyServer.RPC.ServiceProgrammation.ServiceProgrammationServeur>();
app.MapGrpcService<MyServer.RPC.ServiceExpedition.ServiceExpeditionServeur>();
app.MapGrpcService<MyServer.RPC.ServiceExtension.ServiceExtensionManagerACyviVan>();
app.MapGrpcService<MyServer.RPC.Requeteurs.ServiceRequeteurSQLServeur>();
app.MapGrpcService<MyServer.RPC.Requeteurs.ServiceRequeteurTextServeur>();
app.MapGrpcService<MyServer.RPC.Requeteurs.ServiceRequeteurExcelServeur>();
app.MapGrpcService<MyServer.RPC.Requeteurs.ServiceRequeteurWebServiceServeur>();
app.MapGrpcService<MyServer.RPC.ServiceCreationTableau.ServiceCreationTableauServeur>();
app.MapGrpcService<MyServer.RPC.ServiceSerialisation.ServiceSerialisationServeur>();
app.MapGrpcService<MyServer.RPC.ServiceAuthentificationServeur>();
app.MapGrpcService<MyServer.RPC.ServiceAutorisationLicence.ServiceAutorisationLicence>();
app.MapGrpcService<MyServer.RPC.ServiceConsole.ServiceConsoleServeur>();
app.MapGrpcService<MyServer.RPC.ServiceAutorisationProjet.ServiceAutorisationProjet>();
app.MapGrpcService<MyServer.RPC.ServiceCenterAPI.ServiceCenterACyviVan>();
app.MapGrpcService<MyServer.RPC.ServiceMaintenance.ServiceMaintenanceServeur>();
app.Run();

// A store that can't be opened stops the start: journaled, then thrown.
static void OuvrirOuArreter(MyException.FW.Classe.RetourAvecErreur retour)
{
    if (retour.IsOperationReussie)
        return;
    GalroVik.FW.Helper.Journal.EcrireErreur(retour.MessageErreur);
    throw new InvalidOperationException(retour.MessageErreur);
}
