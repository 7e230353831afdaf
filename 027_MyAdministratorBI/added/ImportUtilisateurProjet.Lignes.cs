using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Securite.Classe;

namespace MyAdministrator.BI.Classe;

/// <summary>
/// The rows of a project users' import in ImportUtilisateurProjet: a row with a login is
/// matched by login (against the project's users and the account's licences), one without by e-mail; the row's
/// user is the project's user when one matches, else a user made from the row.
/// </summary>
public sealed partial class ImportUtilisateurProjet
{
    internal abstract partial record ImportRowBase
    {
        public string? Login => Row.GetLogin();

        // UserProjectImport is built from (login, nom, prénom, e-mail, ...): its third and fourth values are the
        // first name and the e-mail.
        public string? Email => Row.GetIdentifiant();

        public bool IsUserInGestion(Utilisateur utilisateur) => !string.IsNullOrWhiteSpace(Login) && string.Equals(utilisateur.Login, Login, StringComparison.OrdinalIgnoreCase);

        public bool IsUserLicence(Utilisateur utilisateur) => !string.IsNullOrWhiteSpace(Email) && string.Equals(utilisateur.Email, Email, StringComparison.OrdinalIgnoreCase);

        public bool IsUserLicence(UserLicenceDTO licence) => !string.IsNullOrWhiteSpace(Login) && string.Equals(licence.Login, Login, StringComparison.OrdinalIgnoreCase);

        /// <summary>The project's user of the row, else a new one from the row (and its directory account).</summary>
        public Utilisateur GetUtilisateur(IFournisseurModele fournisseurModele, GestionUtilisateurs gestionUtilisateurs)
        {
            if (User != null)
                return User;
            var utilisateur = new Utilisateur(fournisseurModele, gestionUtilisateurs, Login ?? string.Empty)
            {
                NomUtilisateur = Row.GetNomProjet(),
                Prenom = Row.GetCodeProjet(),
                Email = Email ?? string.Empty,
                IsActif = Row.GetIsActif() ?? true,
            };
            if (IdentityProviderUser != null)
                utilisateur.ChargerFromLdap(IdentityProviderUser, true);
            return utilisateur;
        }

        /// <summary>The row's user found in the project (success), else a failed result carrying the user made from the row.</summary>
        protected RetourAvecErreur<Utilisateur> TrouverUtilisateur(IFournisseurModele fournisseurModele, GestionUtilisateurs gestionUtilisateurs)
            => User != null ? new RetourAvecErreur<Utilisateur>(User) : RetourAvecErreurHelper.CreateAvecErreur(GetUtilisateur(fournisseurModele, gestionUtilisateurs));
    }

    internal sealed partial record LicensedImportRow
    {
        public void SetLicence(UserLicenceDTO? licence) => _Licence = licence;

        public override RetourAvecErreur<Utilisateur> FindUser(IFournisseurModele fournisseurModele, GestionUtilisateurs gestionUtilisateurs)
        {
            RetourAvecErreur<Utilisateur> retour = TrouverUtilisateur(fournisseurModele, gestionUtilisateurs);
            if (!retour.IsOperationReussie && _Licence != null)
                retour.Retour.IdUtilisateurLicence = _Licence.Id;
            return retour;
        }
    }

    internal sealed partial record PlainImportRow
    {
        public override RetourAvecErreur<Utilisateur> FindUser(IFournisseurModele fournisseurModele, GestionUtilisateurs gestionUtilisateurs)
            => TrouverUtilisateur(fournisseurModele, gestionUtilisateurs);
    }
}
