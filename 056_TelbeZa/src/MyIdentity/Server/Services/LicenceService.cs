/*
 * Serves four licence RPC calls. Each call turns protobuf request fields into domain values with
 * the Get_ helpers, awaits the matching IBLicence operation, and converts what it returns back
 * into a protobuf reply. Every IBLicence call yields a tuple of error info and result.
 * GetCheminDuProjet copies both parts into its reply, while the three account calls keep only the
 * result.
 */
namespace MyIdentity.Server.Services
{
    using Grpc.Core;
    using MyIdentity.BI;
    using TelbeZa.RPC;

    public partial class LicenceService
    {
        public override async Task<CompteProto> GenererEtGetClientSecret(GenererEtGetClientSecretEmbeddedRequest request, ServerCallContext context)
        {
            CompteId compteId = this.Get_CompteId<CompteId, CompteIdProto>(request.CompteId);
            NomProjet nomProjet = this.Get_NomProjet<NomProjet, NomProjetProto>(request.NomProjet);
            (_, Compte? result) = await this.IBLicence.GenererEtGetClientSecret(compteId, nomProjet, request.IsReinitialiser);
            return result.ToProto<Compte, CompteProto>();
        }

        public override async Task<CompteProto> GetAccount(GetAccountEmbeddedRequest request, ServerCallContext context)
        {
            (_, Compte? result) = await this.IBLicence.GetCompte(request.ClientId);
            return result.ToProto<Compte, CompteProto>();
        }

        public override async Task<GetCheminDuProjetResultProto> GetCheminDuProjet(GetCheminDuProjetRequest request, ServerCallContext context)
        {
            NomProjet projet = this.Get_NomProjet<NomProjet, NomProjetProto>(request.NomProjet);
            (Kernel.BI.ErrorInfo erreurModel, CheminDuProjet? cheminDuProjet) = await this.IBLicence.GetCheminDuProjet(projet);

            // The reply carries the error info beside the path, each built by an explicit cast
            // from the domain type to its protobuf counterpart.
            GetCheminDuProjetResultProto result = new()
            {
                ResultError = (Kernel.RPC.ErrorInfoProto)erreurModel,  
                CheminDuProjet = (CheminDuProjetProto) cheminDuProjet
            };

            return result;
        }

        public override async Task<CompteProto> GetCompteByLogin(GetCompteByLoginRequest request, ServerCallContext context)
        {
            // The local is named projet but holds an account name; it is passed with the login to
            // the lookup.
            NomCompte projet = this.Get_NomCompte<NomCompte, NomCompteProto>(request.NomCompte);
            (_, Compte? compte) = await this.IBLicence.GetCompteByLogin(projet, request.Login);
            return compte.ToProto<Compte, CompteProto>();
        }
    }
}
