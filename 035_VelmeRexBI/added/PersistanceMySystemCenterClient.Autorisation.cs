using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyTranslation.FW;

namespace VelmeRex.BI.Persistance.Classe;

public sealed partial class PersistanceMySystemCenterClient
{
    /// <summary>
    /// The signed-in user, when it holds one of the roles on the project: the project's administrators hold them all,
    /// any other user through the Center option of the role (its own right or its groups'). Otherwise the user is refused.
    /// </summary>
    public Task<RetourAvecErreur<Utilisateur>> GetAuthorizationAsync(Utilisateur utilisateur, params EnumRole[] roles)
    {
        if (utilisateur == null)
        {
            return Task.FromResult(new RetourAvecErreur<Utilisateur>(messageErreur: Traduction.rs_UtilisateurInexistant));
        }

        if (utilisateur.IsUtilisateurAdmin || roles.Any(role => utilisateur.CanUtiliserProduitOption(GetOption(role))))
        {
            return Task.FromResult(new RetourAvecErreur<Utilisateur>(utilisateur));
        }

        return Task.FromResult(new RetourAvecErreur<Utilisateur>(messageErreur: string.Format(Traduction.rs_Utilisateur0APasAccesAuProduit1, utilisateur.NomUtilisateur, Editeur.GetNomProduit(Jeton.Produit, true))));
    }

    private static EnumProduitsOptions GetOption(EnumRole role) => role switch
    {
        EnumRole.LectureProjet => EnumProduitsOptions.CenterVisualisation,
        EnumRole.EcritureProjet => EnumProduitsOptions.CenterCreation,
        _ => throw new ArgumentOutOfRangeException(nameof(role), role, null)
    };
}
