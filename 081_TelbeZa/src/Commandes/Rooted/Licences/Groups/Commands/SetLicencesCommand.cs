/*
 * Adds a "set-license" subcommand that grants or withdraws a license category on a directory group
 * named by the user, then optionally republishes users. After the same authentication and client
 * setup as the publish command, it stops when the account has no identity provider and maps --type
 * to a license. It then resolves the group, possibly creating it on the server, and updates the
 * license on the server first. Afterwards it adjusts the local CompteSysteme so user licences
 * follow. Exit code 301 means authentication failed, 500 means any other failure, and 0 means
 * success.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEnum;
using MyIdentityProvider.Abstraction.Classe;
using MyKernel.BI.BI.Classe;
using TelbeZa.BI.MyEnum;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Licences.Groups.Commands;

/// <summary>
/// Commande <c>set-license</c> : attribue une licence à un groupe AD ou la lui retire.
/// </summary>
internal static class SetLicencesCommand
{
    private static readonly Option<string> _OptName = new("--name", Traduction.rs_NomDuGroupe) { IsRequired = true };
    private static readonly Option<EnumTypeLicence> _OptType =
        new("--type", Traduction.rs_ChoixDeLaLicence) { IsRequired = true };
    private static readonly Option<bool> _OptIsRent =
        new("--isRent", () => false, Traduction.rs_Locatif) { IsRequired = false };
    /// <summary>
    /// The default is true, so a command without --isActive grants the license, and only an
    /// explicit false withdraws it.
    /// </summary>
    private static readonly Option<bool> _OptIsActive =
        new("--isActive", () => true, Traduction.rs_Actif) { IsRequired = false };
    private static readonly Option<bool> _OptIsPublish =
        new("--publish", () => false, Traduction.rs_Publier) { IsRequired = false };

    public static void Generer(Command parent)
    {
        Command commande = new("set-license", Traduction.rs_ActivationLicences);
        commande.AddOption(_OptName);
        commande.AddOption(_OptType);
        commande.AddOption(_OptIsRent);
        commande.AddOption(_OptIsActive);
        commande.AddOption(_OptIsPublish);
        commande.SetHandler(Appliquer);
        parent.AddCommand(commande);
    }

    private static async Task<int> Appliquer(InvocationContext context)
    {
        // -------------------------------------------------------------------
        // Lecture des options
        // -------------------------------------------------------------------
        string? nomGroupe = context.ParseResult.GetValueForOption(_OptName);
        // Being required only guarantees that the option is present, so an empty value still gets
        // this far and is rejected here.
        if (string.IsNullOrEmpty(nomGroupe))
        {
            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_LeLoginNePeutPasEtreVide));
            return 500;
        }

        // -------------------------------------------------------------------
        // Récupération de l'authentification et des infos compte
        // -------------------------------------------------------------------
        RetourAvecErreur<(TelbeZa.BI.Classe.Authentification auth, ComptePresentation compte)> retourAutpentificationServer = Helper.VerifierAuthentificationServerCompte();
        if (!retourAutpentificationServer.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retourAutpentificationServer);
            return 301;
        }

        (TelbeZa.BI.Classe.Authentification auth, ComptePresentation compte) = retourAutpentificationServer.Retour;

        ConfigurationServeur config = Helper.CreerConfigurationServeur(auth);
        using ServiceSerialisationClient serialClient = new(config, new MyIdentity.Service.Classe.ServiceSerialisationCallBackBouchon());

        RetourAvecErreur retourInitialiser = serialClient.Initialiser(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa, true);
        if (!retourInitialiser.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retourInitialiser);
            return 500;
        }

        RetourAvecErreur<CompteSysteme> retourGetCompteSysteme = serialClient.GetCompteSysteme(compte.Id);
        if (!retourGetCompteSysteme.TryGetRetour(out CompteSysteme? compteSysteme))
        {
            Prompt.ShowRetourAvecErreur(retourGetCompteSysteme);
            return 500;
        }

        // Groups are resolved through the identity provider, so an account whose provider type is
        // Aucun cannot proceed; it gets an information message but still exits with 500.
        if (compteSysteme.ConfigurationIdentityProvider.Type == MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.Aucun)
        {
            Prompt.ShowInformation(Traduction.rs_UtilisationIdentityProviderPasActive);
            return 500;
        }

        // -------------------------------------------------------------------
        // Lecture des options
        // -------------------------------------------------------------------
        EnumTypeLicence type = context.ParseResult.GetValueForOption(_OptType);
        // Each EnumTypeLicence value maps to the EnumLicence of the same name, and any other value
        // throws ArgumentOutOfRangeException instead of producing an error result.
        EnumLicence licence = type switch
        {
            EnumTypeLicence.Manager  => EnumLicence.Manager,
            EnumTypeLicence.Viewer   => EnumLicence.Viewer,
            EnumTypeLicence.Center   => EnumLicence.Center,
            _                        => throw new ArgumentOutOfRangeException()
        };

        bool isRent   = context.ParseResult.GetValueForOption(_OptIsRent);
        bool isActive = context.ParseResult.GetValueForOption(_OptIsActive);

        // The category is built with EnumInside.Non. The same object feeds the server call and is
        // the key matched in the group's local Categories on withdrawal.
        CategorieSysteme categorie = new(isRent, licence, EnumInside.Non);

        // Resolving the group may register it on the server even if the license update that
        // follows fails.
        RetourAvecErreur<GroupeSysteme> retourGetGroupe = GetGroupe(nomGroupe, compteSysteme, config, serialClient);
        if (!retourGetGroupe.TryGetRetour(out GroupeSysteme? groupe))
        {
            Prompt.ShowRetourAvecErreur(retourGetGroupe);
            return 500;
        }

        // isActive is passed apart from the category, so this single call covers both granting and
        // withdrawing.
        RetourAvecErreur retourModifierLicenceGroupe = serialClient.ModifierLicenceGroupe(
            compteSysteme.Id,
            groupe.Id,
            categorie.Type,
            categorie.IsRent,
            isActive,
            categorie.Inside,
            categorie.InsideEditorKey);

        if (!retourModifierLicenceGroupe.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retourModifierLicenceGroupe);
            return 500;
        }

        // -------------------------------------------------------------------
        // Mise à jour de la structure locale pour calculer le delta
        // -------------------------------------------------------------------
        if (isActive)
        {
            // The category is added to the local group so that its state matches the server before
            // the group's members are imported.
            groupe.Categories.Add(new CategorieGroupeSysteme { Categorie = categorie });

            // Découverte des utilisateurs du groupe AD
            List<RetourAvecErreur> retourImport = await ImportGroupeLicenceHelper.RecupererUtilisateurs(
                new ImportGroupeLicence(config, serialClient, compteSysteme, MyAdministrator.BI.MyEnum.EnumTypeImport.AjoutEtMAJ),
                config,
                compteSysteme,
                serialClient,
                groupe);

            // Every failed result is collected into one error whose detail lists each message on
            // its own line prefixed with " * ", so two failures give two lines.
            if (retourImport.Any(r => !r.IsOperationReussie))
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false
                    , string.Format(Traduction.rs_CertainsUtilisateursGroupeXPasPuEtreAjouted, nomGroupe)
                        , string.Join(Environment.NewLine, retourImport.Where(r => !r.IsOperationReussie)
                            .Select(r => " * " + r.MessageErreur))));
                return 500;
            }
        }
        else
        {
            // Members are captured before the group's categories change, so their licences can be
            // recomputed after the removal; the collection expression builds a separate list.
            List<UtilisateurSysteme> utilisateurs = [.. compteSysteme.Utilisateurs.Where(u => u.Groupes.Contains(groupe))];

            // Matching relies on CategorieSysteme.Equals. When no category matches, nothing is
            // removed and the steps below still run.
            CategorieGroupeSysteme? c = groupe.Categories.FirstOrDefault(c => c.Categorie.Equals(categorie));
            if (c != null)
            {
                groupe.Categories.Remove(c);
            }

            // Once the group has no category left, it is removed from the account by its Sid, and
            // a failure here ends the handler with 500.
            if (!groupe.Categories.Any())
            {
                RetourAvecErreur<int> retourRemoveGroupeAD = compteSysteme.RemoveGroupeAD(groupe.Sid, serialClient);
                if (!retourRemoveGroupeAD.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourRemoveGroupeAD);
                    return 500;
                }
            }

            // Licences of the former members are recomputed only after the category or the group
            // is gone, so the recomputation sees the reduced state.
            utilisateurs.ForEach(u => u.UpdateLicences());
        }

        // -------------------------------------------------------------------
        // Publication optionnelle des utilisateurs impactés
        // -------------------------------------------------------------------
        bool isPublish = context.ParseResult.GetValueForOption(_OptIsPublish);
        if (isPublish)
        {
            // The account is reloaded from the server, so publication works from the state after
            // the changes rather than from the locally edited copy.
            RetourAvecErreur<CompteSysteme> local = serialClient.GetCompteSysteme(compte.Id);
            if (!local.TryGetRetour(out CompteSysteme? sc))
            {
                Prompt.ShowRetourAvecErreur(local);
                return 500;
            }

            RetourAvecErreur retourPublierUtilisateurs = await Helper.PublierUtilisateurs(serialClient, sc);
            if (!retourPublierUtilisateurs.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourPublierUtilisateurs);
                return 500;
            }
        }

        Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
        return 0;
    }

    // -----------------------------------------------------------------------
    /// <summary>Résout un <see cref="GroupeSysteme"/> depuis le cache local ou l'AD.</summary>
    private static RetourAvecErreur<GroupeSysteme> GetGroupe(
        string nomGroupe,
        CompteSysteme compteSysteme,
        ConfigurationServeur config,
        ServiceSerialisationClient serialClient)
    {
        // The lookup ignores case, so "Sales" finds a cached group named "SALES"; the identity
        // provider is contacted only when nothing matches.
        GroupeSysteme? groupe = compteSysteme.Groupes.FirstOrDefault(u => u.Nom.Equals(nomGroupe, StringComparison.OrdinalIgnoreCase));
        if (groupe is null)
        {
            using MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient clientIP = new(config
                , compteSysteme.ConfigurationIdentityProvider
                , new MyIdentityProvider.Service.Classe.ServiceIdentityProviderCallBackBouchon());

            // The connection is tested before groups are listed, and any failure is converted to
            // the generic return type with ToRetour.
            RetourAvecErreur retourTesterConnexion = clientIP.TesterConnexion();
            if (!retourTesterConnexion.IsOperationReussie)
            {
                return retourTesterConnexion.ToRetour<GroupeSysteme>();
            }

            RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> retourGetAllGroupes = clientIP.GetAllGroupes();
            if (!retourGetAllGroupes.TryGetRetour(out List<InfoGroupeIdentityProvider>? listeGroupes))
            {
                return retourGetAllGroupes.ToRetour<GroupeSysteme>();
            }

            // Only the first case-insensitive match is used, so among groups that differ only by
            // case the first one listed wins.
            InfoGroupeIdentityProvider? infoGroupe = listeGroupes.FirstOrDefault(u => u.Nom.Equals(nomGroupe, StringComparison.OrdinalIgnoreCase));
            if (infoGroupe == null)
            {
                return new RetourAvecErreur(false, string.Format(Traduction.rs_GroupeIntrouvable, nomGroupe)).ToRetour<GroupeSysteme>();
            }

            // The new group carries the provider's Sid and name and is flagged IsAD; its Id is
            // known only after the server accepts it.
            groupe = new GroupeSysteme
            {
                Sid = infoGroupe.Sid,
                IsAD = true,
                Nom = infoGroupe.Nom
            };

            RetourAvecErreur<int> retourAjouterGroupe = serialClient.AjouterGroupe(groupe, compteSysteme.Id);
            if (!retourAjouterGroupe.IsOperationReussie)
            {
                return retourAjouterGroupe.ToRetour<GroupeSysteme>();
            }

            // The server-assigned Id is stored and the group is added to the account's list, so
            // later lookups in the same run find it locally.
            groupe.Id = retourAjouterGroupe.Retour;
            compteSysteme.Groupes.Add(groupe);
        }

        // The group is returned as is, relying on an implicit conversion to
        // RetourAvecErreur<GroupeSysteme>.
        return groupe;
    }
}
