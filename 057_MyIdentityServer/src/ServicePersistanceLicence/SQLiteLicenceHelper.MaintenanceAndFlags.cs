/*
 * Reads and maintains the licence SQLite database through the Entity Framework context returned by
 * GetCurrentContext(), which the methods here share with the rest of the partial class. Every
 * method takes syncLock before touching the context, so these calls run one at a time. Each method
 * also catches any exception, writes it to Journal and returns it inside a RetourAvecErreur rather
 * than throwing. Reads cover users by account and licence type, the Azure AD tenant and client
 * ids, AD users by Sid, and two boolean settings. Writes delete projects without an account,
 * compact the file with VACUUM and store the IS_NFR setting in the Parametres key/value table.
 */
using Microsoft.EntityFrameworkCore;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.Helper;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Linq;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    #region SQLiteLicenceHelper
    public static partial class SQLiteLicenceHelper
    {
        internal static RetourAvecErreur<List<UserEF>> GetContext(int idCompte, EnumLicence licence)
        {
            try
            {
                lock (syncLock)
                {
                    // The query first keeps the users of the account, then keeps only those
                    // holding at least one licence whose category has the requested type. The
                    // includes load licences with their categories and groups with their group
                    // categories in the same query. When nothing matches, the result is a
                    // successful empty list.
                    List<UserEF> listUser = GetCurrentContext().Users
                        .Where(x => x.IdCompte == idCompte)
                        .Include(o => o.Licences).ThenInclude(i => i.Category)
                        .Include(o => o.UserGroups).ThenInclude(i => i.Group).ThenInclude(i => i.GroupCategories)
                        .Where(user => user.Licences.Any(x => x.Category.TypeLicence == licence)).ToList();

                    return new RetourAvecErreur<List<UserEF>>(listUser);
                }
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<UserEF>>(ex);
            }
        }

        internal static RetourAvecErreur<MyOpenId> GetLicenceOpenId()
        {
            try
            {
                lock (syncLock)
                {
                    // No ordering is applied, so if several accounts use Azure Active Directory,
                    // the first row the query returns is used.
                    var compte = GetCurrentContext().Comptes.Include(o => o.IdentityProvider).ThenInclude(i => i.Parametres)
                        .FirstOrDefault(x => x.IdentityProvider.IdentityProviderType == MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.AzureActiveDirectory);

                    // A missing account, a missing provider, or a configuration that is not a
                    // Graph configuration all lead to MyOpenId.Empty, returned as a success rather
                    // than an error.
                    if (compte?.IdentityProvider?.ToConfigurationIdentityProvider() is MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProviderGraph configuration)
                    {
                        return new MyOpenId(configuration.TenantId, configuration.ClientId);
                    }
                    else return new RetourAvecErreur<MyOpenId>(MyOpenId.Empty);
                }
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<MyOpenId>(ex);
            }
        }

        internal static RetourAvecErreur<UserEF> FindUserBySid(string idSid)
        {
            try
            {
                lock (syncLock)
                {
                    // Only AD users match, so a non-AD user with the same Sid is ignored.
                    UserEF? user = GetCurrentContext().Users.FirstOrDefault(x => x.Sid == idSid && x.IsAD);
                    // A found user is converted implicitly into a successful result. Otherwise a
                    // failure is returned whose message includes the Sid searched for.
                    return user ?? new RetourAvecErreur<UserEF>(string.Format(Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved, idSid));
                }
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<UserEF>(ex);
            }
        }

        internal static RetourAvecErreur RemoveOrphanProjects()
        {
            try
            {
                lock (syncLock)
                {
                    // The query is deferred: RemoveRange enumerates it to load the orphan
                    // projects, and SaveChanges then deletes them. When there are no orphans, the
                    // call still reports success.
                    var list = GetCurrentContext().Projects.Where(x => x.IdCompte == null);
                    GetCurrentContext().Projects.RemoveRange(list);
                    GetCurrentContext().SaveChanges();

                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        internal static RetourAvecErreur PurgeLicenceData()
        {
            try
            {
                lock (syncLock)
                {
                    // When the database file is absent, a translated failure is returned and the
                    // context is never used.
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath())) return new RetourAvecErreur(false, Traduction.rs_BDDLicencesIntrouvable);
                    // VACUUM rebuilds the SQLite file to reclaim free pages. The returned row
                    // count is discarded.
                    _ = GetCurrentContext().Database.ExecuteSqlRaw("VACUUM");
                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        internal static RetourAvecErreur<bool> GetLicenceFlag()
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath())) return RetourAvecErreurHelper.CreateAvecErreur<bool>(false, Traduction.rs_BDDLicencesIntrouvable);
                    // A missing row reads as false. bool.Parse accepts "True" or "false" in any
                    // case, while other text throws, and that exception is returned as an error by
                    // the catch below.
                    ParametreBaseLicenceEF? result = GetCurrentContext().Parametres.FirstOrDefault(x => x.Key == "PARAMETRE_VACCUM_ON_INIT");
                    return result == null ? false : bool.Parse(result.Value);
                }
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex);
            }
        }

        public static RetourAvecErreur SetIsNFR(bool value)
        {
            try
            {
                lock (syncLock)
                {
                    var retourAvecErreur = CountUsersWithLicences();
                    // The flag may only change while no user holds a licence. For example, with 3
                    // licensed users the call fails with a message formatted with 3. It also fails
                    // if the count itself could not be obtained.
                    if (!retourAvecErreur.IsOperationReussie || retourAvecErreur.Retour != 0)
                    {
                        return new RetourAvecErreur(
                            false,
                            string.Format(
                                Traduction.rs_MessageExplicatifIsNFR,
                                retourAvecErreur.Retour
                            )
                        );
                    }

                    // The value is stored as "True" or "False", which GetIsNFR parses back with
                    // bool.Parse.
                    string valeur = value ? bool.TrueString : bool.FalseString;
                    // This is an upsert: the row is created on first use and updated afterwards.
                    // The single SaveChanges below persists either case.
                    var resultat = GetCurrentContext().Parametres.FirstOrDefault(x => x.Key == "IS_NFR");
                    if (resultat == null)
                    {
                        _ = GetCurrentContext().Parametres.Add(new ParametreBaseLicenceEF
                        {
                            Key = "IS_NFR",
                            Value = valeur
                        });
                    }
                    else
                    {
                        resultat.Value = valeur;
                    }
                    _ = GetCurrentContext().SaveChanges();
                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        internal static RetourAvecErreur<bool> GetIsNFR()
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath())) return RetourAvecErreurHelper.CreateAvecErreur<bool>(false, Traduction.rs_BDDLicencesIntrouvable);
                    ParametreBaseLicenceEF? result = GetCurrentContext().Parametres.FirstOrDefault(x => x.Key == "IS_NFR");
                    // This follows the same rule as GetLicenceFlag: an absent IS_NFR row means
                    // false, and an unparsable value is returned as an error.
                    return result == null ? false : bool.Parse(result.Value);
                }
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex);
            }
        }
    }
    #endregion
}
