using MyException.FW.Classe;
using VelmeRex.BI.Classe.DTO;

namespace VelmeRex.BI.Service.Interface
{
    /// <summary>
    /// The Center API service that FabriqueServiceCenterApi hands out (its gRPC client is 038's ServiceCenterApiGrpc);
    /// no caller in the build calls a member through it.
    /// </summary>
    public interface IVelmeRexApi
    {
    }

    /// <summary>The product authorisations of a project and of a dashboard (038's ServiceAutorisationProjetGrpc answers it).</summary>
    public interface IVelmeRexAutorisationProjet
    {
        RetourAvecErreur<List<AutorisationProduitDTO>> GetAutorisationProduitsParProjetID(string projectId, string login);

        RetourAvecErreur<(List<AutorisationProduitDTO> autorisations, bool isAuthorisationModification)> GetAutorisationModificationParDashboardID(string projectId, string dashboardId, string login);
    }
}

namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>Whether a product is authorised (read from the AutorisationProduit message).</summary>
    public sealed class AutorisationProduitDTO
    {
        public string Produit { get; set; }

        public bool IsAutorise { get; set; }
    }
}
