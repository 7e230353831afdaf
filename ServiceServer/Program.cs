using Microsoft.AspNetCore.Server.Kestrel.Core;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentityProvider.Server.Classe;
using MyKernel.BI.Service.Log;
using MyKernel.Server.Log.Service;

// Start of the back end (the "TelbeZa_Analytical_Service" that MyServiceHelper installs):
// hosts the gRPC services over HTTP/2 on the server preferences' port (PreferenceServer, 9089 by default, the clients'
// default), plus any port given with --urls.
var builder = WebApplication.CreateBuilder(args);
var preferences = new MyKernel.Server.PreferenceServer();
builder.WebHost.ConfigureKestrel((context, kestrel) =>
{
    kestrel.ListenAnyIP(preferences.Port, listen => listen.Protocols = HttpProtocols.Http2);
    foreach (var url in (context.Configuration["urls"] ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries))
    {
        var uri = new Uri(url.Replace("*", "0.0.0.0").Replace("+", "0.0.0.0"));
        kestrel.Listen(System.Net.IPAddress.Parse(uri.Host == "localhost" ? "127.0.0.1" : uri.Host), uri.Port, listen => listen.Protocols = HttpProtocols.Http2);
    }
});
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

// Identity providers, as 082's ProgramHelper registers them.
MyActiveDirectory.FW.Classe.IdentityProviderActiveDirectory.InitialiserActiveDirectory();
MyAzureActiveDirectory.FW.Classe.IdentityProviderAzureActiveDirectory.InitialiserAzureActiveDirectory();
MyAzureActiveDirectory.FW.Classe.IdentityProviderAzureB2C.InitialiserAzureB2C();
MyIdentityProvider.FW.Classe.IdentityProviderAucun.InitialiserAucun();

var app = builder.Build();
app.MapGrpcService<ServiceIdentityProviderServeur>();
app.MapGrpcService<MyServer.RPC.ServiceCompte.ServiceCompteServeur>();
app.MapGrpcService<MyServer.RPC.ServiceUtilisateurLicenceServeur>();
app.MapGrpcService<MyServer.RPC.ServiceTokenGraphRecuperation.ServiceTokenGraphRecuperationServeur>();
app.MapGrpcService<MyServer.RPC.ServicePersistanceLicence.ServicePersistanceLicenceServeur>();
app.Run();

// A store that can't be opened stops the start: journaled, then thrown.
static void OuvrirOuArreter(MyException.FW.Classe.RetourAvecErreur retour)
{
    if (retour.IsOperationReussie)
        return;
    GalroVik.FW.Helper.Journal.EcrireErreur(retour.MessageErreur);
    throw new InvalidOperationException(retour.MessageErreur);
}
