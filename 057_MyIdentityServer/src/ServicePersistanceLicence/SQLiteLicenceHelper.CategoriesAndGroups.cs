/*
 * Keeps an account's licence groups and categories in line with incoming category data, and reads,
 * imports or deletes users in the licence database. The sync routine and the two user lookups
 * first check that the data file exists and return a missing-database error if it does not.
 * Lookups and deletion run under syncLock on the shared context from GetCurrentContext, while the
 * sync and the user import each open their own SerialContext. Most failures are logged and
 * returned as RetourAvecErreur, but the user import lets exceptions reach its caller.
 */
using Microsoft.EntityFrameworkCore;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.ServicePersistanceTable;
using Group = System.Collections.Generic.List<MyIdentity.BI.DTO.UserDTO>;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public static partial class SQLiteLicenceHelper
    {
        #region Privées

        /// <summary>
        /// Returns true as its value only when something was added or changed, and writes to the
        /// database only in that case.
        /// </summary>
        internal static RetourAvecErreur<bool> SyncCategoryLicences(int idCompte, List<CategorieDTO> dynamicDatas)
        {
            try
            {
                if (FileHelper.IsFichierExiste(SerialContext.GetDataPath()) == false)
                    return new RetourAvecErreur<bool>(false, false, MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);

                bool bError = false;
                using var db = new SerialContext();
                // First throws if the account is missing; the catch below turns that into a logged
                // error result.
                CompteEF compte = db.Comptes.First(x => x.Id == idCompte);
                // Categories with an empty key are skipped, and each key is handled once, so a key
                // repeated in the input cannot create its groups twice.
                foreach (var categoryData in dynamicDatas.Where(x => !string.IsNullOrEmpty(x.CleEditeurInside)).Distinct(x => x.CleEditeurInside))
                {
                    // This check reads the database, not the groups added earlier in the loop, so
                    // it depends on the key deduplication above.
                    if (db.Categories.Where(x => x.IdCompte == idCompte).Any(x => x.CleEditeurInside == categoryData.CleEditeurInside) == false)
                    {
                        // Despite its name, bError marks a pending change, not a failure.
                        bError = true;

                        // A new key gets eight groups: each of the four licence levels, once with
                        // isLocation false and once with isLocation true.
                        db.Groupes.Add(BuildLicenceGroup(compte, categoryData, isLocation: false, EnumLicence.Developpement));
                        db.Groupes.Add(BuildLicenceGroup(compte, categoryData, isLocation: false, EnumLicence.Test));
                        db.Groupes.Add(BuildLicenceGroup(compte, categoryData, isLocation: false, EnumLicence.Preproduction));
                        db.Groupes.Add(BuildLicenceGroup(compte, categoryData, isLocation: false, EnumLicence.Production));

                        db.Groupes.Add(BuildLicenceGroup(compte, categoryData, isLocation: true, EnumLicence.Developpement)); //Look Only
                        db.Groupes.Add(BuildLicenceGroup(compte, categoryData, isLocation: true, EnumLicence.Test)); //Look Only
                        db.Groupes.Add(BuildLicenceGroup(compte, categoryData, isLocation: true, EnumLicence.Preproduction)); //Look Only
                        db.Groupes.Add(BuildLicenceGroup(compte, categoryData, isLocation: true, EnumLicence.Production)); //Look Only
                    }
                    else
                    {
                        // For a known key, only non-AD groups are scanned, and only name and
                        // Inside are refreshed. Groups whose values already match are left alone,
                        // so an unchanged key triggers no save.
                        foreach (var groupEF in db.Groupes.Where(x => x.IdCompteGroup == idCompte && x.IsAD == false).Include(x => x.GroupCategories).ThenInclude(x => x.Category))
                            foreach (var categoryEF in groupEF.Categories.Where(x => x.CleEditeurInside == categoryData.CleEditeurInside))
                                if (categoryEF.Inside != categoryData.Inside || categoryEF.NomEditeurInside != categoryData.NomEditeurInside)
                                {
                                    bError = true;

                                    categoryEF.Inside = categoryData.Inside;
                                    categoryEF.NomEditeurInside = categoryData.NomEditeurInside;
                                }
                    }
                }
                if (bError)
                    db.SaveChanges();

                return new RetourAvecErreur<bool>(bError, true);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex, true);
            }
        }

        /// <summary>
        /// Returns the first group of the account that has a category with the given key, or null
        /// if none does. The licence level, read-only flag and Inside value are not used when
        /// searching.
        /// </summary>
        internal static GroupEF? FindOrCreateGroup(EnumLicence enumLicence, int idCompte, SerialContext db, bool isReadOnly, EnumInside enumInside, string cleEditeurInside)
        {
            lock (syncLock)
            {
                // Categories are loaded eagerly so the Categories check below can see them.
                var groups = db.Groupes.Where(x => x.IdCompteGroup == idCompte)
                                       .Include(x => x.GroupCategories).ThenInclude(x => x.Category);

                foreach (var group in groups)
                    if (group.Categories.Any(x => x.CleEditeurInside == cleEditeurInside))
                        return group;

                return null;
            }
        }
        #endregion
        #region Internal

        /// <summary>
        /// Returns the user's groups with their categories loaded, copied into a new list. An
        /// unknown user id makes First throw, which comes back as a logged error.
        /// </summary>
        internal static RetourAvecErreur<List<GroupEF>> GetUserGroups(int idUser)
        {
            try
            {
                lock (syncLock)
                {
                    if (FileHelper.IsFichierExiste(SerialContext.GetDataPath()) == false)
                        return RetourAvecErreurHelper.CreateAvecErreur<List<GroupEF>>(null, MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);

                    var user = GetCurrentContext().Users.Include(x => x.UserGroups).ThenInclude(x => x.Group).ThenInclude(x => x.GroupCategories).ThenInclude(x => x.Category).First(x => x.Id == idUser);

                    List<GroupEF> groups = new List<GroupEF>();
                    foreach (var groupEF in user.GroupsEF)
                        groups.Add(groupEF);

                    return RetourAvecErreurHelper.Create(groups);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<GroupEF>>(ex, true);
            }
        }

        internal static RetourAvecErreur<bool> UserHasGroups(int idUser)
        {
            try
            {
                lock (syncLock)
                {
                    if (FileHelper.IsFichierExiste(SerialContext.GetDataPath()) == false)
                        return RetourAvecErreurHelper.CreateAvecErreur(false, MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);

                    // Only the link rows are loaded, which is enough to test whether any exist.
                    var user = GetCurrentContext().Users.Include(x => x.UserGroups).First(x => x.Id == idUser);
                    return RetourAvecErreurHelper.Create(user.UserGroups.Any());
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex, true);
            }
        }

        /// <summary>
        /// Users are added or updated one after another on a single context, and the result list
        /// has one entry per input, in input order. EnsureCreated creates the database and its
        /// schema first if they are missing.
        /// </summary>
        internal static async Task<List<RetourAvecErreur<UserEF>>> ImportMigratedUsers(IEnumerable<UserDTO> users)
        {
            var result = new List<RetourAvecErreur<UserEF>>();

            using var context = new SerialContext();
            context.Database.EnsureCreated();
            foreach (UserDTO userDTO in users)
                result.Add(await context.AddOrUpdate(userDTO));

            return result;
        }

        /// <summary>
        /// Deletes every user whose id is in the list. Ids with no matching user are ignored, and
        /// an empty list saves nothing.
        /// </summary>
        internal static async Task<RetourAvecErreur> ImportMigratedUsers(IEnumerable<int> ids)
        {
            try
            {
                // On the shared context, so that the accounts it has loaded lose the removed users too.
                lock (syncLock)
                {
                    var db = GetCurrentContext();
                    // ToList loads the matches before any removal, so the query is not being read
                    // while entities are removed.
                    foreach (var userEF in db.Users.Where(x => ids.Contains(x.Id)).ToList())
                        db.Users.Remove(userEF);

                    db.SaveChanges();
                    return RetourAvecErreurHelper.Create();
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex, "Log");
                return new RetourAvecErreur(ex, true);
            }
        }
        #endregion
    }
}
