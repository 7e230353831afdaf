using GalroVik.FW.Classe;
using Grpc.Net.Client;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.RPC.Client;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The sign-in service (Authentification) through 065's client, each channel with its session key as the clients' channels carry it.
/// No password can be checked, right or wrong: Authentification compares the passwords that MyDES decrypts, and its cipher is hidden.
/// </summary>
[Collection(nameof(FabriqueGrpcChannel))]
public class ServiceAuthentificationServeurTests
{
    [Fact]
    public void Une_session_ouverte_refuse_un_login_inconnu_et_un_projet_inconnu_et_une_session_inconnue_est_refusee()
    {
        using var factory = ServeurDeTest.Creer();
        var handler = factory.Server.CreateHandler();
        FabriqueGrpcChannel.Initialiser(() =>
        {
            var http = new HttpClient(handler, false);
            http.DefaultRequestHeaders.Add(CleSession.SESSION_KEY, CleSession.Creer().Cle);
            return GrpcChannel.ForAddress("http://localhost", new GrpcChannelOptions { HttpClient = http });
        });

        // Behind the licence-key check: the account through the store's context, its user through the store's own code.
        using var contexte = new SerialContext();
        var compte = new CompteEF { CleLicence = "CLE-A", NomCompte = "Societe A", Edition = EnumEditionProduit.BusinessEvolution, Login = "societe.a" };
        contexte.Comptes.Add(compte);
        contexte.SaveChanges();
        try
        {
            Assert.True(new PersistanceLicence().AjouterUtilisateur(new UserDTO(compte.Id, "Durand", "Paul", "paul@a.fr", "pdurand", "mot-de-passe-crypte", false, false, null, true, [])).IsOperationReussie);
            var service = new ServiceAuthentificationGRPC(new ConfigurationServeur("localhost"), null);

            // Before Initialiser the session is unknown to the server.
            Assert.False(service.Ping().IsOperationReussie);

            Assert.True(service.Initialiser(CancellationToken.None).IsOperationReussie);
            Assert.True(service.Ping().IsOperationReussie);
            // A login that the account doesn't hold is refused before any password is read.
            var refus = service.Authentifier("Societe A", "inconnu", "mot-de-passe-crypte", false, new Jeton("Ventes", "inconnu", EnumProduit.Data), true, false, true, false);
            Assert.False(refus.IsOperationReussie);
            Assert.Equal(EnumErreurLicence.CompteIncorrect, refus.Retour.Item1);
            // A project that the store doesn't hold gets no administrators: the error comes back in the reply.
            Assert.False(service.DefinirAdminsProjet("Inconnu", [], compte.Id).IsOperationReussie);
            // Closes the listener stream, which ends the session on the server.
            service.Deconnecter();
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
            contexte.Comptes.Remove(compte);
            contexte.SaveChanges();
        }
    }
}
