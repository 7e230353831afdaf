// The members of SQLiteLicenceHelper and ProjectEntityMapper that PersistanceLicence calls and no piece of the helper
// holds: each takes the store's lock and answers the store's own error when its file is missing.
using System.Security.Cryptography;
using GalroVik.FW.Helper;
using Microsoft.EntityFrameworkCore;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using MyIdentity.Server.EntityFramework;
using MyTranslation.FW;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public static partial class SQLiteLicenceHelper
    {
        private static RetourAvecErreur<T> Executer<T>(Func<SerialContext, RetourAvecErreur<T>> action)
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                        return RetourAvecErreurHelper.CreateAvecErreur<T>(default, Traduction.rs_BDDLicencesIntrouvable);

                    return action(GetCurrentContext());
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur<T>(e, true);
            }
        }

        private static RetourAvecErreur Executer(Action<SerialContext> action)
        {
            var retour = Executer(context =>
            {
                action(context);
                context.SaveChanges();
                return new RetourAvecErreur<bool>(true);
            });
            return retour.IsOperationReussie ? RetourAvecErreur.OperationReussie : retour.ToRetourAvecErreur();
        }

        private static IQueryable<UserEF> UsersAvecLicences(SerialContext context)
            => context.Users.Include(u => u.Licences).ThenInclude(l => l.Category).Include(u => u.Sessions);

        /// <summary>The user of this login in the account of this name, with its licences and sessions.</summary>
        internal static RetourAvecErreur<UserEF> GetUserByCompteLogin(string compte, string login)
            => Executer(context => UsersAvecLicences(context).FirstOrDefault(u => u.Compte.NomCompte == compte && u.Login == login) is { } user
                ? new RetourAvecErreur<UserEF>(user)
                : new RetourAvecErreur<UserEF>(string.Format(Traduction.rs_ElementIntrouvable, login)));

        /// <summary>A new user of the DTO's account, saved.</summary>
        internal static RetourAvecErreur<UserEF> AjouterUtilisateurAvecContext(UserDTO user)
            => Executer(context =>
            {
                var userEF = user.ConvertToUserEF();
                context.Users.Add(userEF);
                context.SaveChanges();
                return new RetourAvecErreur<UserEF>(userEF);
            });

        /// <summary>The licences of these licence ids, with their category and user.</summary>
        internal static RetourAvecErreur<List<LicenceEF>> GetLicencesByIds(List<string> ids)
            => Executer(context => new RetourAvecErreur<List<LicenceEF>>(context.Licences.Include(l => l.Category).Include(l => l.User).Where(l => ids.Contains(l.IdLicence)).ToList()));

        private static RetourAvecErreur<CompteEF> Compte(SerialContext context, Func<CompteEF, bool> filtre, string nom)
            => context.Comptes.Include(c => c.IdentityProvider).ThenInclude(i => i.Parametres).Include(c => c.UsersEF).AsEnumerable().FirstOrDefault(filtre) is { } compte
                ? new RetourAvecErreur<CompteEF>(compte)
                : new RetourAvecErreur<CompteEF>(string.Format(Traduction.rs_ElementIntrouvable, nom));

        internal static RetourAvecErreur<CompteEF> GetCompteByNom(string nomCompte)
            => Executer(context => Compte(context, c => c.NomCompte == nomCompte, nomCompte));

        /// <summary>The account of this name that holds a user of this login.</summary>
        internal static RetourAvecErreur<CompteEF> GetCompteByLogin(string nomCompte, string login)
            => Executer(context => Compte(context, c => c.NomCompte == nomCompte && c.UsersEF.Any(u => u.Login == login), login));

        /// <summary>The account that a project of this name belongs to.</summary>
        internal static RetourAvecErreur<CompteEF> GetCompteByProjet(string nomProjet)
            => Executer(context => context.Projects.FirstOrDefault(p => p.Name == nomProjet)?.IdCompte is int idCompte
                ? Compte(context, c => c.Id == idCompte, nomProjet)
                : new RetourAvecErreur<CompteEF>(string.Format(Traduction.rs_ElementIntrouvable, nomProjet)));

        /// <summary>Stores the password of the account's user of this login, encrypted over the login.</summary>
        internal static RetourAvecErreur ModifierMotDePasse(int idCompte, string login, string password)
            => Executer(context => context.Users.First(u => u.IdCompte == idCompte && u.Login == login).MotDePasseCrypted = GalroVik.FW.Cryptage.MyDES.Crypter(password, login));

        private static ProjectEF Projet(SerialContext context, int idCompte, string nomProjet)
            => context.Projects.First(p => p.IdCompte == idCompte && p.Name == nomProjet);

        /// <summary>The embedded client id of the account's project, made once.</summary>
        internal static RetourAvecErreur<string> GenererEtGetClientIdEmbedded(int idCompte, string nomProjet)
            => Executer(context =>
            {
                var projet = Projet(context, idCompte, nomProjet);
                if (string.IsNullOrEmpty(projet.EmbeddedClientId))
                {
                    projet.EmbeddedClientId = Guid.NewGuid().ToString();
                    context.SaveChanges();
                }

                return new RetourAvecErreur<string>(projet.EmbeddedClientId);
            });

        /// <summary>The embedded client secret of the account's project, made once or again when asked.</summary>
        internal static RetourAvecErreur<string> GenererEtGetClientSecretEmbedded(int idCompte, string nomProjet, bool isReinitialiser)
            => Executer(context =>
            {
                var projet = Projet(context, idCompte, nomProjet);
                if (isReinitialiser || string.IsNullOrEmpty(projet.EmbeddedClientSecret))
                {
                    projet.EmbeddedClientSecret = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
                    context.SaveChanges();
                }

                return new RetourAvecErreur<string>(projet.EmbeddedClientSecret);
            });

        internal static RetourAvecErreur<string> GetClientSecretEmbedded(int idCompte, string nomProjet)
            => Executer(context => new RetourAvecErreur<string>(Projet(context, idCompte, nomProjet).EmbeddedClientSecret));

        /// <summary>The manual publication of a licence key that waits for the account (its key and flag).</summary>
        internal static RetourAvecErreur SetPublicationManuelleEnAttente(string nomCompte, string cleActivation)
            => Executer(context =>
            {
                var compte = context.Comptes.First(c => c.NomCompte == nomCompte);
                compte.IsManualProcessPending = true;
                compte.ManualProcessKey = cleActivation;
            });

        internal static RetourAvecErreur<bool> GetIsPublicationManuelleEnAttente(string nomCompte)
            => Executer(context => new RetourAvecErreur<bool>(context.Comptes.First(c => c.NomCompte == nomCompte).IsManualProcessPending));

        internal static RetourAvecErreur<string> GetClePublicationManuelleEnAttente(string nomCompte)
            => Executer(context => new RetourAvecErreur<string>(context.Comptes.First(c => c.NomCompte == nomCompte).ManualProcessKey));

        internal static RetourAvecErreur UnsetPublicationManuelleEnAttente(string nomCompte)
            => Executer(context =>
            {
                var compte = context.Comptes.First(c => c.NomCompte == nomCompte);
                compte.IsManualProcessPending = false;
                compte.ManualProcessKey = null;
            });

        /// <summary>
        /// The licences' version is checked against the vendor's licensing service, which is not rebuilt here: the
        /// check is refused.
        /// </summary>
        internal static Task<RetourAvecErreur> LoadLicenceAsync(string versionComplete)
            => Task.FromResult(new RetourAvecErreur(false, Traduction.rs_ImpossibleDeCharger));

        /// <summary>Gives the project of this name to the account; answers the project's folder.</summary>
        internal static RetourAvecErreur<string> SetIdCompteAProjet(int idCompte, string nomProjet)
            => Executer(context =>
            {
                var projet = context.Projects.First(p => p.Name == nomProjet);
                projet.IdCompte = idCompte;
                context.SaveChanges();
                return new RetourAvecErreur<string>(projet.LocalPath);
            });

        internal static RetourAvecErreur<string> GetCheminDuProjet(string nomProjet)
            => Executer(context => new RetourAvecErreur<string>(context.Projects.First(p => p.Name == nomProjet).LocalPath));

        internal static RetourAvecErreur SupprimerSource(string nom)
            => Executer(context => context.Projects.RemoveRange(context.Projects.Where(p => p.Name == nom)));

        /// <summary>
        /// Brings the licences of the account of this key in line with the licensing service's answer: the licences of
        /// the ids to delete are removed, each attribution's licence is kept under its category and given to the user
        /// of its login (none when the login is empty).
        /// </summary>
        internal static RetourAvecErreur SynchroniserLicences(string cleLicence, List<string> idsLicenceToDelete, List<SortieAttributionLicence> affectation)
            => Executer(context =>
            {
                var compte = context.Comptes.First(c => c.CleLicence == cleLicence);
                context.Licences.RemoveRange(context.Licences.Where(l => idsLicenceToDelete.Contains(l.IdLicence)));
                foreach (var attribution in affectation)
                {
                    var idLicence = attribution.LicenceId.ToString();
                    var licence = context.Licences.FirstOrDefault(l => l.IdLicence == idLicence);
                    if (licence is null)
                    {
                        licence = new LicenceEF { IdLicence = idLicence, DateActivation = DateTime.Now };
                        context.Licences.Add(licence);
                    }

                    licence.Category = context.Categories.FirstOrDefault(c => c.IdCompte == compte.Id && c.TypeLicence == attribution.Type && c.IsRent == attribution.IsLocatif && c.CleEditeurInside == attribution.InsideEditorKey)
                        ?? new CategoryEF { Compte = compte, TypeLicence = attribution.Type, IsRent = attribution.IsLocatif, Inside = attribution.IsInside ? EnumInside.Inside : EnumInside.Non, CleEditeurInside = attribution.InsideEditorKey };
                    licence.DateFinLocation = DateTime.TryParse(attribution.DateFinLocation, out var fin) ? fin : null;
                    licence.User = string.IsNullOrEmpty(attribution.Login) ? null : context.Users.FirstOrDefault(u => u.IdCompte == compte.Id && u.Login == attribution.Login);
                }
            });
    }

    internal static partial class ProjectEntityMapper
    {
        internal static ProjectDTO Create(ProjectEF projet) => new(projet.Id, projet.IdCompte, projet.Name, projet.LocalPath, projet.Edition, projet.IdSain, projet.GerantLicence);

        internal static AuthLicenceDTO Create(LicenceEF licence) => LicenceHelper.ConvertToNewDTO(licence);

        internal static SessionDTO Create(SessionEF session) => new(session.Machine, session.Session, session.IsTSE);

        internal static GroupeLicenceDTO Create(GroupEF groupe) => PersistanceLicence.Create(groupe);

        internal static UserLicenceDTO Create(UserEF user) => PersistanceLicence.MapUser(user, false);
    }
}

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public static partial class SQLiteLicenceHelper
    {
        /// <summary>The encrypted passwords of a synchronisation, by user id, or the error that stopped them.</summary>
        private sealed record MotsDePasseCryptes(bool HasErreur, string Erreur, Dictionary<int, string> Item);

        /// <summary>
        /// The password to store for each user of a synchronisation: the encrypted one that its DTO carries. A user
        /// without one, in either kind of synchronisation, keeps the stored one (SaveUsersAsync).
        /// </summary>
        private static Task<MotsDePasseCryptes> CreatePasswordCrypted(List<UserDTO> users, bool isFullSync)
        {
            try
            {
                var motsDePasse = new Dictionary<int, string>();
                foreach (var user in users)
                {
                    if (!string.IsNullOrEmpty(user.MotDePasseCrypted))
                        motsDePasse[user.Id] = user.MotDePasseCrypted;
                }

                return Task.FromResult(new MotsDePasseCryptes(false, null, motsDePasse));
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return Task.FromResult(new MotsDePasseCryptes(true, e.Message, null));
            }
        }
    }
}
