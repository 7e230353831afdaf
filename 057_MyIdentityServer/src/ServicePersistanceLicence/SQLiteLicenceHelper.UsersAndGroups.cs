/*
 * Reads and writes users, groups, accounts and categories in the licence database that
 * SerialContext holds. Each entry point follows the same pattern: it takes syncLock so only one
 * thread uses the shared context at a time, checks that the data file exists, gets the context
 * from GetCurrentContext, changes tracked entities, calls SaveChanges and reports through a
 * RetourAvecErreur. Exceptions are written to Journal and turned into an error result instead of
 * being thrown on. The async methods await a completed task and then run synchronously, because C#
 * does not allow an await inside a lock body.
 */
using Microsoft.EntityFrameworkCore;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.Server.EntityFramework;

using MyIdentityProvider.Abstraction.Helper;
using MyIdentityProvider.Abstraction.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyIdentity.Server.ServicePersistanceLicence;

public static partial class SQLiteLicenceHelper
{
    #region extension

    /// <summary>
    /// Merges a UserDTO onto a user entity as a partial update. Null names and email, an empty
    /// password and null flags keep the entity's current values, while Login is always overwritten,
    /// even with null.
    /// </summary>
    private static void CopyUserFields(UserEF target, UserDTO source)
    {
        // A null IsAD counts as false here. For example, IsAD = null with a Sid given leaves both
        // IsAD and Sid unchanged on the target.
        bool isAD = source.IsAD.HasValue && source.IsAD.Value;
        if (source.Prenom != null) target.FirstName = source.Prenom;
        if (source.Nom != null) target.LastName = source.Nom;
        if (source.Email != null) target.Email = source.Email;
        target.Login = source.Login;
        if (!string.IsNullOrEmpty(source.MotDePasseCrypted)) target.MotDePasseCrypted = source.MotDePasseCrypted;
        if (source.IsAD.HasValue) target.IsAD = isAD;
        // Sid is taken only for AD users, so a non-AD source never clears or replaces a stored
        // Sid.
        if (isAD && !string.IsNullOrEmpty(source.Sid)) target.Sid = source.Sid;
        if (source.IsProjectCreator is not null) target.IsProjectCreator = source.IsProjectCreator.Value;
        if (source.IsActif is not null) target.IsActive = source.IsActif.Value;
    }

    /// <summary>
    /// Copies only the name, edition, auto-sync flag and identity provider. The Id and CleLicence
    /// of the tracked target stay as stored.
    /// </summary>
    private static void CopyAccountFields(CompteEF target, CompteEF compteEF)
    {
        target.NomCompte = compteEF.NomCompte;
        target.Edition = compteEF.Edition;
        target.IsSynchroAuto = compteEF.IsSynchroAuto;
        target.IdentityProvider = compteEF.IdentityProvider;
    }

    /// <summary>
    /// Builds a detached account entity from the DTO. It serves as the value source for
    /// CopyAccountFields and is not added to the context here.
    /// </summary>
    private static CompteEF MapAccount(CompteDTO compteDTO)
    {
        var compteEF = new CompteEF()
        {
            Id = compteDTO.Id,
            CleLicence = compteDTO.CleLicence,
            Edition = compteDTO.Edition,
            NomCompte = compteDTO.NomCompte,
            IsSynchroAuto = compteDTO.IsSynchroAuto,
        };
        compteEF.SetIdentityProvider(compteDTO.ConfigurationIdentityProvider);
        return compteEF;
    }

    /// <summary>
    /// An extension used by MapAccount. The provider object comes from GetOrCreateIdentityProvider
    /// for the given configuration, and IdentityProviderHelper.MapProperty then applies that
    /// configuration to the account.
    /// </summary>
    private static void SetIdentityProvider(this CompteEF compteEF, IConfigurationIdentityProvider configurationIdentityProvider)
    {
        compteEF.IdentityProvider = GetOrCreateIdentityProvider(configurationIdentityProvider);
        IdentityProviderHelper.MapProperty(compteEF, configurationIdentityProvider);
    }

    #endregion extension

    #region User

    /// <summary>
    /// Upserts a user and returns OperationReussie on success. A missing data file yields an error
    /// result, and the context is never fetched.
    /// </summary>
    internal static async Task<RetourAvecErreur> UpdateUserAsync(int id, UserDTO user)
    {
        await Task.CompletedTask;
        RetourAvecErreur retour = null!;
        try
        {
            lock (syncLock)
            {
                if (FileHelper.IsFichierExiste(SerialContext.GetDataPath()) == false)
                {
                    retour = new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);
                    return retour;
                }
                var context = GetCurrentContext();
                // The lookup uses the id given with the user. An unknown id inserts a new user; a known
                // one is updated in place.
                var userExist = context.Users.FirstOrDefault(u => u.Id == id);
                if (userExist is null)
                {
                    // A new user is converted whole from the DTO, while an existing one receives
                    // the partial merge of CopyUserFields.
                    context.Users.Add(user.ConvertToUserEF());
                }
                else
                {
                    CopyUserFields(userExist, user);
                }
                context.SaveChanges();
                retour = RetourAvecErreur.OperationReussie;
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            retour = new RetourAvecErreur(ex);
        }
        return retour;
    }


    /// <summary>
    /// Removes the user with the given id. The list in the result is empty on success and on both
    /// error paths, and an unknown id gives an error whose message is formatted with that id.
    /// </summary>
    internal static async Task<RetourAvecErreur<List<int>>> LoadLicenceIdsAsync(int id)
    {
        await Task.CompletedTask;
        var retour = new RetourAvecErreur<List<int>>([])!;
        try
        {
            lock (syncLock)
            {
                if (FileHelper.IsFichierExiste(SerialContext.GetDataPath()) == false)
                {
                    retour = RetourAvecErreurHelper.CreateAvecErreur(new List<int>(), MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);
                    return retour;
                }
                var context = GetCurrentContext();
                var user = context.Users.FirstOrDefault(u => u.Id == id);
                if (user is null)
                {
                    retour = RetourAvecErreurHelper.CreateAvecErreur(new List<int>(), string.Format(MyTranslation.FW.Traduction.rs_ElementIntrouvable, id));
                    return retour;
                }
                context.Users.Remove(user);
                context.SaveChanges();
                retour = new RetourAvecErreur<List<int>>([]);
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            retour = new RetourAvecErreur<List<int>>(ex);
        }
        return retour;
    }

    #endregion User

    #region group

    /// <summary>
    /// Returns the AD groups of one account, with their category links and categories loaded
    /// eagerly so that callers can walk GroupCategories to Category. An account with no AD groups
    /// yields a successful result with an empty list.
    /// </summary>
    internal static RetourAvecErreur<List<GroupEF>> GetAdGroupsByAccount(int idCompte)
    {
        var retour = new RetourAvecErreur<List<GroupEF>>((List<GroupEF>)null);
        try
        {
            lock (syncLock)
            {
                if (FileHelper.IsFichierExiste(SerialContext.GetDataPath()) == false)
                {
                    retour = RetourAvecErreurHelper.CreateAvecErreur<List<GroupEF>>(null, MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);
                    return retour;
                }
                var context = GetCurrentContext();
                var liste = context.Groupes
                    .Where(g => g.IdCompteGroup == idCompte && g.IsAD == true)
                    .Include(g=>g.GroupCategories)
                    .ThenInclude(gc=>gc.Category)
                    .ToList();
                retour = RetourAvecErreurHelper.Create(liste);
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            retour = new RetourAvecErreur<List<GroupEF>>(ex);
        }
        return retour;
    }

    #endregion group

    #region compte

    /// <summary>
    /// Updates an existing account from the DTO. The account is queried before the guards run. If
    /// the guards fail because the file is missing or the Id is unknown, the failure happens inside
    /// the try and the catch reports it as an error result.
    /// </summary>
    internal static async Task<RetourAvecErreur> SaveAccountAsync2(CompteDTO compte)
    {
        await Task.CompletedTask;
        RetourAvecErreur retour = null!;
        try
        {
            lock (syncLock)
            {
                var context = GetCurrentContext();
                var item = context.Comptes.FirstOrDefault(i => i.Id == compte.Id);

                Guard.IsTrue(FileHelper.IsFichierExiste(SerialContext.GetDataPath()));
                Guard.IsNotNull(item);

                // MapAccount builds a throwaway entity so the identity provider is resolved from
                // the DTO's configuration before the four fields are copied onto the tracked item.
                CopyAccountFields(item, MapAccount(compte));
                context.SaveChanges();
                retour = RetourAvecErreur.OperationReussie;
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            retour = new RetourAvecErreur(ex);
        }
        return retour;
    }

    #endregion compte

    #region AddOrAssociatedUserToGroup

    /// <summary>
    /// Adds the user to the group when IsCheck is true and removes the user otherwise. First throws
    /// when the user id or group id is unknown, so that case reaches the catch and becomes an error
    /// result; success returns the preset OperationReussie.
    /// </summary>
    internal static async Task<RetourAvecErreur> ActivateLicenceAsync(AuthLicenceDTO authLicence)
    {
        await Task.CompletedTask;
        var retour = RetourAvecErreur.OperationReussie;
        try
        {
            lock (syncLock)
            {
                var context = GetCurrentContext();
                var user = context.Users
                    .Include(user => user.UserGroups)
                    .ThenInclude(userGroup => userGroup.Group)
                    .First(u => u.Id == authLicence.IdUser);

                var group = context.Groupes.First(g => g.Id == authLicence.IdGroup);

                Guard.IsTrue(FileHelper.IsFichierExiste(SerialContext.GetDataPath()));
                Guard.IsNotNull(user);
                Guard.IsNotNull(group);


                ApplyGroupMembership(user, group, authLicence.IsCheck);

                context.SaveChanges();
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            retour = new RetourAvecErreur(ex);
        }
        return retour;
    }

    /// <summary>
    /// Makes the same membership change as ActivateLicenceAsync from plain ids. A missing file is
    /// handled by an explicit check that returns an error result instead of a guard, while unknown
    /// ids still throw from First and are caught.
    /// </summary>
    internal static RetourAvecErreur SetUserGroupLink(int idUser, int idGroup, bool isCheck)
    {
        RetourAvecErreur retour;
        try
        {
            lock (syncLock)
            {
                if (FileHelper.IsFichierExiste(SerialContext.GetDataPath()) == false)
                {
                    retour = new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);
                    return retour;
                }
                var context = GetCurrentContext();
                var user = context.Users
                    .Include(u => u.UserGroups)
                    .ThenInclude(userGroup => userGroup.Group)
                    .First(u => u.Id == idUser);

                var group = context.Groupes.First(g => g.Id == idGroup);

                ApplyGroupMembership(user, group, isCheck);

                context.SaveChanges();
                retour = RetourAvecErreur.OperationReussie;
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            retour = new RetourAvecErreur(ex);
        }
        return retour;
    }

    /// <summary>
    /// Checking is idempotent, because the Contains test keeps a group from being added twice.
    /// Unchecking removes the group from the user's collection, and the caller's SaveChanges
    /// persists either change.
    /// </summary>
    private static void ApplyGroupMembership(UserEF user, GroupEF group, bool isCheck)
    {
        if (isCheck)
        {
            if (user.GroupsEF.Contains(group) is false)
            {
                user.GroupsEF.Add(group);
            }
        }
        else
        {
            user.GroupsEF.Remove(group);
        }
    }

    #endregion AddOrAssociatedUserToGroup

    #region GroupAD

    /// <summary>
    /// Inserts an AD group for the account and returns its database id. The result starts at 0 and
    /// keeps that value on the missing-file path.
    /// </summary>
    internal static RetourAvecErreur<int> CreateGroup(string name, string sid, int idCompte)
    {
        var retour = new RetourAvecErreur<int>(0)!;
        try
        {
            lock (syncLock)
            {
                if (FileHelper.IsFichierExiste(SerialContext.GetDataPath()) == false)
                {
                    retour = RetourAvecErreurHelper.CreateAvecErreur(0, MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);
                    return retour;
                }
                var context = GetCurrentContext();
                var groupEF = new GroupEF() { IdCompteGroup = idCompte, IsAD = true, SID = sid, Name = name };
                context.Groupes.Add(groupEF);
                context.SaveChanges();

                // The new id is read back with a query on the SID, so the value returned is the id
                // of the first stored group with this SID.
                retour = new RetourAvecErreur<int>(context.Groupes.First(g => g.SID == sid).Id);
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            retour = new RetourAvecErreur<int>(ex);
        }
        return retour;
    }

    /// <summary>
    /// Deletes a group by id. An unknown id returns a not-found error before SaveChanges is
    /// reached, so nothing is written.
    /// </summary>
    internal static RetourAvecErreur DeleteGroup(int id)
    {
        var retour = RetourAvecErreur.OperationReussie;
        try
        {
            lock (syncLock)
            {
                if (FileHelper.IsFichierExiste(SerialContext.GetDataPath()) == false)
                {
                    retour = new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);
                    return retour;
                }
                var context = GetCurrentContext();
                var groupEF = context.Groupes.FirstOrDefault(g => g.Id == id);

                if (groupEF is not null)
                {
                    context.Groupes.Remove(groupEF);
                }
                else
                {
                    retour = new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_ElementIntrouvable);
                    return retour;
                }

                context.SaveChanges();
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            retour = new RetourAvecErreur(ex);
        }
        return retour;
    }

    #endregion GroupAD

    #region Category

    /// <summary>
    /// Finds an account's category by licence type, rent flag and editor key; the account id and
    /// all three keys must match together. No match gives an error result carrying the not-found
    /// message, otherwise the category is the result value. The caller supplies the context, so
    /// this helper takes no lock and checks no file.
    /// </summary>
    private static RetourAvecErreur<CategoryEF?> FindCategory(SerialContext context, int idCompte, EnumLicence enumLicence, bool isRent, string cleEditeurInside)
    {
        var item = context.Categories.FirstOrDefault(c => c.IdCompte == idCompte && c.TypeLicence == enumLicence && c.IsRent == isRent && c.CleEditeurInside == cleEditeurInside);
        return item is null
            ? new RetourAvecErreur<CategoryEF?>(MyTranslation.FW.Traduction.rs_ElementIntrouvable, string.Empty)
            : new RetourAvecErreur<CategoryEF?>(item);
    }
    #endregion
}
