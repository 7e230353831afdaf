/*
 * Looks up projects, their owning accounts and users in the SQLite licence store through Entity
 * Framework, and each method wraps its result in a RetourAvecErreur. Every query runs while
 * holding syncLock, so these methods use the context returned by GetCurrentContext one thread at a
 * time. Exceptions are written to Journal and returned inside the result instead of being thrown,
 * so callers must inspect the result rather than catch.
 */
using Microsoft.EntityFrameworkCore;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.Classe;
using MyIdentity.Server.EntityFramework;
using MyTranslation.FW;

namespace MyIdentity.Server.ServicePersistanceLicence;

public static partial class SQLiteLicenceHelper
{
    #region Methodes internes

    /// <summary>
    /// Finds the project whose EmbeddedClientId equals p_clientId exactly and returns the name and
    /// Id of the account that owns it.
    /// </summary>
    internal static RetourAvecErreur<InfoAccountEmbedded?> GetAccountByClientId(string p_clientId)
    {
        try
        {
            lock (syncLock)
            {
                SQLiteTranspositionContext sqlite_context_local = GetCurrentContext();

                // Recherche du compte associé au ClientId fourni
                ProjectEF? projet_Ef_local = sqlite_context_local.Projects
                    .Include(p => p.Compte)
                    .ThenInclude(c => c!.IdentityProvider)
                    .ThenInclude(ip => ip!.Parametres)
                    .FirstOrDefault(p => p.EmbeddedClientId == p_clientId);

                // A missing project and a project with no account both fall through to the same
                // not-found message, which is formatted with the client id.
                if (projet_Ef_local?.Compte is not null)
                {
                    return new RetourAvecErreur<InfoAccountEmbedded?>(new InfoAccountEmbedded(projet_Ef_local.Compte.NomCompte!, projet_Ef_local.Compte.Id), true, null, null, false);
                }

                return new RetourAvecErreur<InfoAccountEmbedded?>(String.Format(Traduction.rs_ProjetAssocieClientIdXPasRetrouve, p_clientId));
            }
        }
        catch (Exception e_local)
        {
            // Logging happens here before the exception is wrapped, so the failure is recorded
            // even if the caller ignores the returned result.
            Journal.EcrireException(e_local);
            return new RetourAvecErreur<InfoAccountEmbedded?>(e_local);
        }
    }

    /// <summary>
    /// Uses the same client-id match as GetAccountByClientId but loads no related entities. It
    /// returns the project's name, Id, client id and client secret.
    /// </summary>
    internal static RetourAvecErreur<InfoProjetEmbedded?> GetProjectByClientId(string p_clientId)
    {
        try
        {
            lock (syncLock)
            {
                SQLiteTranspositionContext sqlite_context_local = GetCurrentContext();

                ProjectEF? projet_ef_local = sqlite_context_local.Projects.FirstOrDefault(p => p.EmbeddedClientId == p_clientId);
                if (projet_ef_local is not null)
                {
                    return new RetourAvecErreur<InfoProjetEmbedded?>(new InfoProjetEmbedded(projet_ef_local.Name, projet_ef_local.Id, projet_ef_local.EmbeddedClientId, projet_ef_local.EmbeddedClientSecret), true, null, null, false);
                }

                return new RetourAvecErreur<InfoProjetEmbedded?>(String.Format(Traduction.rs_ProjetAssocieClientIdXPasRetrouve, p_clientId));
            }
        }
        catch (Exception e_local)
        {
            Journal.EcrireException(e_local);
            return new RetourAvecErreur<InfoProjetEmbedded?>(e_local);
        }
    }

    internal static RetourAvecErreur<UserEF?> GetUserById(int p_userId)
    {
        System.Diagnostics.Stopwatch
            chrono = new();

        // The stopwatch starts before the try, so the measured time covers waiting for syncLock as
        // well as the query itself.
        chrono.Start();
        try
        {
            lock (syncLock)
            {
                SQLiteTranspositionContext sqlite_context_local = GetCurrentContext();

                UserEF? user_ef_local = sqlite_context_local.Users
                    .FirstOrDefault(u => u.Id == p_userId);

                if (user_ef_local is null)
                {
                    return new RetourAvecErreur<UserEF?>($"Utilisateur {p_userId} non trouvé");
                }

                return new RetourAvecErreur<UserEF?>(user_ef_local, true, null, null, false);
            }
        }
        catch (Exception e_local)
        {
            Journal.EcrireException(e_local);
            return new RetourAvecErreur<UserEF?>(e_local);
        }
        finally
        {
            // Runs on every exit path, including the not-found return and the exception branch, so
            // each call writes one timing entry under SQLiteClient_UserLogin.
            chrono.Stop();
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.SQLiteClient_UserLogin, () => $"ChargerUserEf lock sqlite_db{chrono.ElapsedMilliseconds}ms");
        }
    }

    /// <summary>
    /// Loads one user with their licences and licence categories, plus group memberships down to
    /// each group's categories, all in a single query.
    /// </summary>
    internal static RetourAvecErreur<UserEF?> GetUserWithLicences(int p_userId)
    {
        try
        {
            lock (syncLock)
            {
                SQLiteTranspositionContext sqlite_context_local = GetCurrentContext();

                // First throws when no user has this Id. The catch below then logs the exception
                // and returns it in the result, rather than the not-found message that GetUserById
                // gives.
                UserEF user_ef_local = sqlite_context_local.Users
                    .Where(u => u.Id == p_userId)
                    .Include(u => u.Licences)                                 // Include Licences
                    .ThenInclude(l => l!.Category)                              // Then include Category for Licences
                    .Include(u => u.UserGroups)
                    .ThenInclude(ug => ug!.Group)                               // Include the related Group
                    .ThenInclude(g => g!.GroupCategories)
                    .ThenInclude(gc => gc!.Category)
                    .First();
                return new RetourAvecErreur<UserEF?>(user_ef_local, true, null, null, false);
            }
        }
        catch (Exception e_local)
        {
            Journal.EcrireException(e_local);
            return new RetourAvecErreur<UserEF?>(e_local);
        }
    }

    /// <summary>
    /// Returns every user of the account with licences, licence categories, groups and
    /// group-category links. Unlike GetUserWithLicences, the Category of each group-category link
    /// is not included.
    /// </summary>
    internal static RetourAvecErreur<List<UserEF>?> GetUsersByAccountId(int p_compte_id)
    {
        try
        {
            lock (syncLock)
            {
                SQLiteTranspositionContext sqlite_context_local = GetCurrentContext();
                List<UserEF>? _GetUsers = sqlite_context_local.Users
                                        .Where(u => u.IdCompte == p_compte_id) // Filter users by IdCompte
                                        .Include(u => u.Licences)              // Include Licences
                                        .ThenInclude(l => l!.Category)       // Then include Category for Licences
                                        .Include(u => u.UserGroups)
                                        .ThenInclude(ug => ug!.Group)           // Include the related Group
                                        .ThenInclude(g => g!.GroupCategories)
                                        .ToList();
                // ToList yields an empty list, not null, when the account has no users.
                return new RetourAvecErreur<List<UserEF>?>(_GetUsers);
            }
        }
        catch (Exception e_local)
        {
            Journal.EcrireException(e_local);
            return new RetourAvecErreur<List<UserEF>?>(e_local);
        }
    }

    #endregion
}
