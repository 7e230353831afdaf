/*
 * Loads one account and its related users, groups, categories, embedded items, licences, sessions
 * and identity-provider settings from the licence database, returning it wrapped in a
 * result-or-error object. The work runs under the shared syncLock, first checks that the data file
 * exists, then issues several queries against the context returned by GetCurrentContext. Missing
 * files, unknown accounts and exceptions all come back as error results rather than thrown
 * exceptions.
 */
using System;
using System.Linq;

using Microsoft.EntityFrameworkCore;

using MyException.FW.Classe;

using MyIdentity.Server.EntityFramework;

using MyTranslation.FW;

using MyFile.Data.Helper;

using GalroVik.FW.Helper;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    /// <summary>
    /// Fournit des méthodes utilitaires pour l'accès aux données des licences et comptes utilisateurs via SQLite.
    /// </summary>
    public static partial class SQLiteLicenceHelper
    {
        /// <summary>
        /// Charge un compte avec ses relations (utilisateurs, groupes, catégories, embarqués, licences).
        /// </summary>
        /// <param name="pIdCompte">Identifiant du compte</param>
        /// <returns>
        /// Résultat contenant le compte complet ou une erreur
        /// </returns>
        /// <example>
        /// <code>
        /// var result = SQLiteLicenceHelper.LoadCompteWithRelations(idCompte);
        /// if (result.IsEnErreur) { /* handle */ }
        /// </code>
        /// </example>
        internal static RetourAvecErreur<CompteEF> LoadCompteWithRelations(int pIdCompte) {
            try {
                // All database access here happens inside syncLock, so calls that take the same
                // lock cannot interleave with these queries.
                lock (syncLock) {
                    // When the database file is absent, nothing is queried and the result carries
                    // a default account plus the "licence database not found" message.
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath())) {
                        return RetourAvecErreurHelper.CreateAvecErreur<CompteEF>(default(CompteEF), Traduction.rs_BDDLicencesIntrouvable);
                    }

                    // Only this query's result is kept; it brings users with their groups, and the
                    // identity provider with its parameters.
                    CompteEF compte = GetCurrentContext().Comptes.Include((CompteEF c) => c.UsersEF).ThenInclude(c => c.UserGroups).ThenInclude((UserGroupEF c) => c
                        .Group)
                        .Include(c => c.IdentityProvider)
                        .ThenInclude(c => c.Parametres)
                        .FirstOrDefault(c => c.Id == pIdCompte);
                    // The results of this and the following queries are discarded. Each loads one
                    // further branch of the graph through the context, which can attach those
                    // entities to the tracked account loaded above.
                    GetCurrentContext().Comptes.Include((CompteEF c) => c.UsersEF).ThenInclude(c => c.Sessions).FirstOrDefault(c => c
                        .Id == pIdCompte);
                    GetCurrentContext().Comptes.Include((CompteEF c) => c.UsersEF).ThenInclude(c => c.Licences).FirstOrDefault(c =>
                        c.Id == pIdCompte);
                    GetCurrentContext().Comptes.Include((CompteEF c) => c.GroupesEF).ThenInclude(c => c.UserGroups).ThenInclude((UserGroupEF c) => c
                        .User)
                        .FirstOrDefault((CompteEF c) => c.Id == pIdCompte);
                    GetCurrentContext().Comptes.Include((CompteEF c) => c.GroupesEF).ThenInclude(c => c.GroupCategories).ThenInclude((GroupCategoryEF c) => c
                        .Category)
                        .FirstOrDefault(c => c.Id == pIdCompte);
                    GetCurrentContext().Comptes.Include((CompteEF c) => c.CategoriesEF).ThenInclude(c => c.GroupCategories).ThenInclude((GroupCategoryEF c) => c
                        .Group)
                        .FirstOrDefault(c => c.Id == pIdCompte);
                    GetCurrentContext().Comptes.Include((CompteEF c) => c.EmbeddedsEF).ThenInclude((EmbeddedEF c) => c.Licence).FirstOrDefault(c =>
                        c.Id == pIdCompte);
                    GetCurrentContext().Comptes.Include((CompteEF c) => c.EmbeddedsEF).ThenInclude((EmbeddedEF c) => c.Group).ThenInclude((GroupEF c) => c
                        .GroupCategories).ThenInclude((GroupCategoryEF c) => c
                        .Category)
                        .FirstOrDefault(c => c.Id == pIdCompte);
                    // A null account, meaning no row with this id, becomes an error result with
                    // the "account not found" message.
                    return (compte == null) ? new RetourAvecErreur<CompteEF>(Traduction.rs_LeComptePasRetrouve) : RetourAvecErreurHelper.Create<CompteEF>(compte);
                }
            }
            catch (Exception ex) {
                // Any exception is logged before being wrapped in the returned error result.
                Journal.EcrireException(ex);
                return new RetourAvecErreur<CompteEF>(ex, true);
            }
        }
    }
}
