/*
 * Reads and writes an account's users for identity-provider migration. It loads users together
 * with a flag saying whether the account's provider is configured, writes migrated users back by
 * id, loads the account's users and groups for import into a new provider, and saves users read
 * from a file. Every method does its database work under syncLock on the context from
 * GetCurrentContext. Each method logs any exception and returns it as a RetourAvecErreur instead
 * of throwing.
 */
using Microsoft.EntityFrameworkCore;
using MyException.FW.Classe;
using GalroVik.FW.Converter;
using GalroVik.FW.Helper;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.Server.EntityFramework;
using MyIdentityProvider.Abstraction.MyEnum;
using MyTranslation.FW;
using System.Linq.Expressions;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public static partial class SQLiteLicenceHelper
    {
        /// <summary>
        /// Les utilisateurs sont-ils accessibles via IdP
        /// </summary>
        internal static RetourAvecErreur<(List<UtilisateurLicenceMigration> listUser, bool isAccesIdpActif)> LoadMigrationUsers(int idAccount)
        {
            try
            {
                lock (syncLock)
                {
                    // Only the listed columns are projected, so the migration objects are new
                    // instances rather than tracked user entities.
                    List<UtilisateurLicenceMigration> listUser = GetCurrentContext().Users
                        .Where(x => x.IdCompte == idAccount)
                        .Select(x => new UtilisateurLicenceMigration(
                            x.Id,
                            x.Sid,
                            x.IsAD,
                            x.Login,
                            x.Email,
                            x.MotDePasseCrypted
                        ))
                        .ToList();

                    // First throws when the account id does not exist, and the catch below returns
                    // that exception, so an unknown id gives an error rather than an empty list.
                    var account = GetCurrentContext().Comptes
                        .Include(x => x.IdentityProvider)
                        .ThenInclude(x => x.Parametres)
                        .First(x => x.Id == idAccount);

                    // Aucun marks a provider that exists but is not configured, so any other type
                    // counts as active access.
                    bool isAccesIdpActif = account.IdentityProvider.IdentityProviderType != EnumIdentityProviderType.Aucun;

                    // The tuple is converted implicitly into a successful result.
                    return (listUser, isAccesIdpActif);
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur<(List<UtilisateurLicenceMigration> listUser, bool isAccesIdpActif)>(e, true);
            }
        }

        internal static RetourAvecErreur ImportMigratedUsers(IEnumerable<UtilisateurLicenceMigration> listUser)
        {
            try
            {
                lock (syncLock)
                {
                    foreach (var user in listUser)
                    {
                        // Users are matched by stored id. If one id is unknown, First throws and
                        // the loop stops before SaveChanges, so this call saves nothing.
                        var userEF = GetCurrentContext().Users.First(x => x.Id == user.Id);

                        userEF.IsAD = user.IsAd;
                        userEF.Sid = user.Sid;
                        userEF.Email = user.Email;
                        userEF.Login = user.Login;
                        userEF.MotDePasseCrypted = user.PasswordCrypted;
                    }
                    // All updated users are written by one SaveChanges after the loop.
                    GetCurrentContext().SaveChanges();
                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur(e, true);
            }
        }
        /// <summary>
        /// Prendre les utilisateurs et les groupes pour être importés dans le nouveau IdP
        /// </summary>
        internal static RetourAvecErreur<(List<UserEF> listUser, List<GroupEF> listGroup)> LoadCompteUsersAndGroups(
           int idAccount)
        {
            try
            {
                lock (syncLock)
                {
                    var account = GetCurrentContext().Comptes
                        .Include(x => x.IdentityProvider)
                        .ThenInclude(x => x.Parametres)
                        .Include(x => x.UsersEF)
                        .ThenInclude(x => x.UserGroups)
                        .ThenInclude(x => x.Group)
                        .First(x => x.Id == idAccount);

                    // A second query loads the same account with its groups and their users. The
                    // provider check reads the first query, while the returned lists come from
                    // this one.
                    var accountExistant = GetCurrentContext().Comptes
                        .Include(x => x.IdentityProvider)
                        .ThenInclude(x => x.Parametres)
                        .Include(x => x.GroupesEF)
                        .ThenInclude(x => x.UserGroups)
                        .ThenInclude(x => x.User)
                        .First(x => x.Id == idAccount);

                    // None c'est le IdP créé mais pas configuré
                    if (account.IdentityProvider.IdentityProviderType == EnumIdentityProviderType.Aucun)
                    {
                        // An unconfigured provider returns a translated error message instead of
                        // the lists.
                        return new RetourAvecErreur<(List<UserEF> listUser, List<GroupEF> listGroup)>(
                            Traduction.rs_LeComptePasConnecteIdP);

                    }
                    return (accountExistant.UsersEF, accountExistant.GroupesEF);
                }
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur<(List<UserEF> listUser, List<GroupEF> listGroup)>(e, true);
            }
        }

        internal static async Task<RetourAvecErreur<string>> SaveUsersAsync(
           List<UserDTO> users, bool isFullSync)
        {
            try
            {
                // A user read from a file carries no id: it stands for the account's user of its login, whose id it
                // takes, or for a new user.
                lock (syncLock)
                {
                    // Example: a user with Id 0, login jdoe and IdCompte 5 takes id 12 if account
                    // 5 stores jdoe under id 12. Without a match its id stays 0, and the loop
                    // below treats it as new.
                    foreach (UserDTO userDto in users.Where(u => u.Id == 0))
                        userDto.Id = GetCurrentContext().Users.FirstOrDefault(x => x.IdCompte == userDto.IdCompte && x.Login == userDto.Login)?.Id ?? 0;
                }

                var dictPassword = await CreatePasswordCrypted(users, isFullSync);
                if (dictPassword.HasErreur)
                {
                    // The error is passed on with an empty text as the result value.
                    return new RetourAvecErreur<string>(dictPassword.Erreur, true, string.Empty);
                }

                // The lock is taken twice because C# forbids await inside a lock. The ids are
                // resolved first so that CreatePasswordCrypted, whose result is keyed by user id,
                // sees them.
                lock (syncLock)
                {
                    foreach (UserDTO userDto in users)
                    {
                        // A user with no row of its id, including one still at 0 when no row has
                        // id 0, is converted and added.
                        var dbUser = GetCurrentContext().Users.FirstOrDefault(x => x.Id == userDto.Id);
                        if (dbUser is null)
                        {
                            GetCurrentContext().Users.Add(userDto.ConvertToUserEF());
                            continue;
                        }

                        // The account's existing users are updated only when asked.
                        if (!isFullSync)
                        {
                            continue;
                        }

                        // Only users found in the password dictionary get a new password; the
                        // others keep the stored one.
                        if (dictPassword.Item.TryGetValue(userDto.Id, out var password))
                        {
                            dbUser.MotDePasseCrypted = password;
                        }
                        // A null IsAD keeps the stored flag, while Sid, Email and Login are copied
                        // as given, nulls included.
                        dbUser.IsAD = userDto.IsAD ?? dbUser.IsAD;
                        dbUser.Sid = userDto.Sid;
                        dbUser.Email = userDto.Email;
                        dbUser.Login = userDto.Login;
                    }
                    // New and updated users are written together by one SaveChanges.
                    GetCurrentContext().SaveChanges();
                    // An empty text, not none: the service hands the text on as is.
                    return RetourAvecErreurHelper.Create(string.Empty);
                }
            }
            catch (Exception e)
            {
                // Exceptions from either locked block or from CreatePasswordCrypted end up here.
                Journal.EcrireException(e);
                return new(e, true);
            }
        }
    }
}
