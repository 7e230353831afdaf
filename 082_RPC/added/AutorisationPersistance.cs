using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyServer.Service.Classe;
using MyTranslation.FW;
using TelbeZa.RPC;

namespace MyServer.RPC.Helper;

/// <summary>
/// A user's right on each product option that the Center can launch, as the project's users and groups give it.
/// </summary>
public sealed class AutorisationPersistance : List<(EnumProduit Produit, EnumProduitsOptions Option, bool IsAutorise)>
{
}

public static class AutorisationPersistanceHelper
{
    public static (bool IsOperationReussie, AutorisationPersistance retour) GetAutorisationsPersistance(ProjetServeur projet, Utilisateur utilisateur)
    {
        var autorisations = new AutorisationPersistance();
        foreach (var (produit, option) in EnumProduitsOptionsHelper.GetFonctionnalitesLancablesDepuisCenter())
            autorisations.Add((produit, option, AutorisationProjetHelper.CheckProductRights(projet, option, utilisateur).Retour));
        return (true, autorisations);
    }
}

public static class AutorisationPersistanceHelper2
{
    /// <summary>
    /// A product is allowed when the project's rights give it, or the second list (when there is one) does.
    /// </summary>
    public static IEnumerable<AutorisationProduit> ConvertToProto(AutorisationPersistance listA, AutorisationPersistance listB)
    {
        return listA.Select(a => new AutorisationProduit
        {
            Produit = CodeProduit(a.Produit),
            IsAutorise = a.IsAutorise || (listB?.Any(b => b.Produit == a.Produit && b.Option == a.Option && b.IsAutorise) ?? false)
        });
    }

    /// <summary>
    /// The product's code; a product that Editeur names no code for goes by its enum name, as Editeur's GetLibelle does.
    /// </summary>
    private static string CodeProduit(EnumProduit produit)
    {
        try
        {
            return Editeur.GetCode(produit);
        }
        catch (KeyNotFoundException)
        {
            return produit.ToString();
        }
    }
}

public static partial class AutorisationProjetHelper
{
    public static RetourAvecErreur<bool> CheckProductRights(string projetId, EnumProduitsOptions option, IUtilisateurLicence user)
    {
        if (!RetrouverProjetEtUtilisateur(projetId, user.Login).TryGetRetour(out var projetEtUtilisateur))
            return new RetourAvecErreur<bool>(false, false, messageErreur: string.Format(Traduction.rs_ProblemeChargementUtilisateurX, user.Login));
        return CheckProductRights(projetEtUtilisateur.Item1, option, projetEtUtilisateur.Item2);
    }

    /// <summary>
    /// The project's administrators may use every product option, as they may every diffusion.
    /// </summary>
    public static RetourAvecErreur<AutorisationPersistance> CheckAutorisationPointProchaine(ProjetServeur projet, Utilisateur utilisateur)
    {
        bool isAdmin = projet.GestionUtilisateurs.IsUtilisateurAdmin(utilisateur);
        var autorisations = new AutorisationPersistance();
        autorisations.AddRange(EnumProduitsOptionsHelper.GetFonctionnalitesLancablesDepuisCenter().Select(x => (x.produit, x.option, isAdmin)));
        return new RetourAvecErreur<AutorisationPersistance>(autorisations);
    }

    private static RetourAvecErreur<(ProjetServeur, Utilisateur)> RetrouverProjetEtUtilisateur(string projetId, string login)
    {
        var (retour, projet) = ProjectHelper.GetProjectFromCache(projetId);
        Utilisateur utilisateur = retour.IsOperationReussie ? projet?.GestionUtilisateurs.GetUtilisateurByLogin(login) : null;
        return utilisateur == null ? new RetourAvecErreur<(ProjetServeur, Utilisateur)>(login) : (projet, utilisateur);
    }

    /// <summary>
    /// A login that the Center sends is the project's own user's, else a directory user's.
    /// </summary>
    public static Utilisateur GetUtilisateurByLogin(this GestionUtilisateurs gestion, string login) =>
        gestion.GetUtilisateurByLogin(login, false) ?? gestion.GetUtilisateurByLogin(login, true);
}
