// Pieces of the licence store (SerialContext and SQLiteLicenceHelper) that its files use and no part holds, written
// from their callers.
global using SQLiteTranspositionContext = MyIdentity.Server.ServicePersistanceLicence.SerialContext;
global using CommunityToolkit.Diagnostics;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using GalroVik.FW.Helper;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using MyIdentity.Server.EntityFramework;

namespace MyIdentity.Server
{
    /// <summary>
    /// Folders of the licence server: the user data folder holds the licence store (Licences.db).
    /// </summary>
    internal static class AppParameters
    {
        internal static string PathDataUser => AppDataHelper.GetCheminAppDataUserRacine();
    }
}

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public partial class SerialContext
    {
        /// <summary>The store's password, as the constructor passes it; it also keys MyCryptoHelper.</summary>
        internal const string MotDePasse = "DATABASE_PASSWORD_PLACEHOLDER";

        /// <summary>The account and password of the client that works on the store (CloseSessionsAsync checks them).</summary>
        internal int IdClient { get; set; }

        internal string Password { get; set; }

        /// <summary>
        /// The configuration shared by the store's entities: the key Id and the table that the entity's Table
        /// attribute names.
        /// </summary>
        private static void ConfigureEntity<T>(EntityTypeBuilder<T> entity) where T : class
        {
            entity.HasKey("Id");
            entity.ToTable(typeof(T).GetCustomAttribute<TableAttribute>().Name);
        }
    }

    /// <summary>State of a stored session (SessionEF.EtatSession holds its name).</summary>
    internal enum EtatSessionEF
    {
        Inactive,
        Active,
    }

    internal static class MyEnumHelper
    {
        /// <summary>The state that a stored session's EtatSession names; an empty or unknown name is Inactive.</summary>
        internal static EtatSessionEF DsPersistanceToEnumEtatSessionEF(string etatSession)
            => Enum.TryParse(etatSession, out EtatSessionEF etat) ? etat : EtatSessionEF.Inactive;
    }

    /// <summary>Values that the store keeps in its protected session columns.</summary>
    internal static class MyIdentityBddTag
    {
        internal static readonly string BoolVrai = bool.TrueString;
    }

    /// <summary>
    /// Protection of the session flags in the licence store (NoUpdate, NoUpdateProject, CorrectNomProjet): AES over
    /// a key drawn from the store's password, the IV ahead of the cipher text, in Base64.
    /// </summary>
    internal static class MyCryptoHelper
    {
        private static readonly byte[] Cle = SHA256.HashData(Encoding.UTF8.GetBytes(SerialContext.MotDePasse));

        internal static string EncryptData(string valeur)
        {
            using var aes = Aes.Create();
            aes.Key = Cle;
            var chiffre = aes.EncryptCbc(Encoding.UTF8.GetBytes(valeur ?? string.Empty), aes.IV);
            return Convert.ToBase64String([.. aes.IV, .. chiffre]);
        }

        /// <summary>An empty value reads as empty; a value that was not written by EncryptData throws.</summary>
        internal static string DecryptData(string valeur)
        {
            if (string.IsNullOrEmpty(valeur))
                return string.Empty;

            var octets = Convert.FromBase64String(valeur);
            using var aes = Aes.Create();
            aes.Key = Cle;
            return Encoding.UTF8.GetString(aes.DecryptCbc(octets.AsSpan(16), octets.AsSpan(0, 16)));
        }
    }

    public static partial class SQLiteLicenceHelper
    {
        /// <summary>
        /// Whether the user of this id exists and the password is the one stored for it (MyDES over the login),
        /// whether or not the user is active.
        /// </summary>
        private static async Task<bool> IsUtilisateurValideWithignoreUserActif(int idUser, string password)
        {
            await Task.CompletedTask;
            lock (syncLock)
            {
                var user = GetCurrentContext().Users.FirstOrDefault(u => u.Id == idUser);
                return user is not null && IsMotDePasseValide(user, password);
            }
        }

        /// <summary>
        /// The same check by login; a user that Windows has already authenticated needs no password.
        /// </summary>
        private static async Task<bool> IsUtilisateurValideWithignoreUserActif(string login, string password, bool isPasseAuthentificationWindows)
        {
            await Task.CompletedTask;
            lock (syncLock)
            {
                var user = GetCurrentContext().Users.FirstOrDefault(u => u.Login == login);
                return user is not null && (isPasseAuthentificationWindows || IsMotDePasseValide(user, password));
            }
        }

        private static bool IsMotDePasseValide(UserEF user, string password)
            => !string.IsNullOrEmpty(user.MotDePasseCrypted) && GalroVik.FW.Cryptage.MyDES.DeCrypter(user.MotDePasseCrypted, user.Login) == password;
    }
}

namespace MyIdentity.Server.ServicePersistanceLicence
{
    internal static class ChaineBoolHelper
    {
        /// <summary>A stored flag's text as a bool: bool.TrueString (any case) is true, anything else false.</summary>
        internal static bool ToBool(this string valeur) => bool.TryParse(valeur, out var b) && b;
    }
}

namespace MyIdentity.Server.EntityFramework
{
    internal static class UserDTOHelper
    {
        /// <summary>A new user row from its DTO; unset flags read as false.</summary>
        internal static UserEF ConvertToUserEF(this MyIdentity.BI.DTO.UserDTO user) => new()
        {
            IdCompte = user.IdCompte,
            Login = user.Login,
            LastName = user.Nom,
            FirstName = user.Prenom,
            Email = user.Email,
            MotDePasseCrypted = user.MotDePasseCrypted,
            IsProjectCreator = user.IsProjectCreator ?? false,
            IsAD = user.IsAD ?? false,
            Sid = user.Sid,
            IsActive = user.IsActif ?? false,
        };
    }
}

namespace MyIdentity.Server.ServicePersistanceLicence
{
    internal static class LicenceStoreLinqHelper
    {
        /// <summary>The first item of each key, in order (SyncCategoryLicences: one pass per editor key).</summary>
        internal static IEnumerable<T> Distinct<T, TCle>(this IEnumerable<T> source, Func<T, TCle> cle) => source.DistinctBy(cle);

        /// <summary>
        /// Adds the user of the DTO, or updates the stored one of its id (ImportMigratedUsers), and saves it.
        /// </summary>
        internal static async Task<MyException.FW.Classe.RetourAvecErreur<UserEF>> AddOrUpdate(this SerialContext context, MyIdentity.BI.DTO.UserDTO user)
        {
            try
            {
                var userEF = context.Users.FirstOrDefault(u => u.Id == user.Id);
                if (userEF is null)
                {
                    userEF = user.ConvertToUserEF();
                    context.Users.Add(userEF);
                }
                else
                {
                    userEF.IdCompte = user.IdCompte;
                    userEF.Login = user.Login;
                    userEF.LastName = user.Nom;
                    userEF.FirstName = user.Prenom;
                    userEF.Email = user.Email;
                    userEF.MotDePasseCrypted = user.MotDePasseCrypted;
                    userEF.IsProjectCreator = user.IsProjectCreator ?? userEF.IsProjectCreator;
                    userEF.IsAD = user.IsAD ?? userEF.IsAD;
                    userEF.Sid = user.Sid;
                    userEF.IsActive = user.IsActif ?? userEF.IsActive;
                }

                await context.SaveChangesAsync();
                return new MyException.FW.Classe.RetourAvecErreur<UserEF>(userEF);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new MyException.FW.Classe.RetourAvecErreur<UserEF>(ex, true);
            }
        }
    }

    /// <summary>Project rows from their DTO and back onto a tracked row (UpdateProject).</summary>
    internal static partial class ProjectEntityMapper
    {
        internal static ProjectEF Map(MyIdentity.BI.DTO.ProjectDTO projet) => (ProjectEF)projet;

        /// <summary>Copies the name, path and account; the target keeps its id.</summary>
        internal static void Map(ProjectEF target, ProjectEF source)
        {
            target.Name = source.Name;
            target.LocalPath = source.LocalPath;
            target.IdCompte = source.IdCompte;
        }
    }
}
