/*
 * Reads and writes account, licence, category and project rows through an Entity Framework Core
 * SerialContext, and reaches an identity-provider endpoint for user profiles. Nearly every method
 * first checks that the data file at SerialContext.GetDataPath() exists, queries under the shared
 * syncLock through the shared GetCurrentContext() instance, and wraps either the result or a
 * translated error in a RetourAvecErreur. Exceptions are logged with Journal and returned inside
 * the result instead of being thrown. LoadCompteAsync retries the profile request, then inserts or
 * updates the account by login, with GetOrCreateIdentityProvider supplying the provider entity it
 * links to. GetCategoriesByCompte opens its own short-lived SerialContext instead of the shared
 * one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using MyCipher.Database.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Http.MyException;
using GalroVik.FW.Http.MyIdentity;
using GalroVik.FW.Http.MyLicence;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Entree;
using MyIdentity.BI.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Abstraction.MyEnum;
using MyIdentityProvider.Service.Abstraction.Http.MyIdentity.BI.Entree;
using MyIdentityProvider.Service.Abstraction.Http.MyIdentity.BI.Sortie;
using MyIdentityProvider.Service.Abstraction.Http.MyIdentity.BI.Sortie.BI;
using MyIdentityProvider.Service.Abstraction.Http.MyIdentity.BI.Sortie.BI.DTO;
using MyTranslation.FW.Web.Interface;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public static partial class SQLiteLicenceHelper
    {
        /// <summary>
        /// Permet de récupérer la clé de licence du compte.
        /// </summary>
        /// <param name="id">L'id du compte de l'utilisateur</param>
        /// <returns>La cle de licence</returns>
        internal static RetourAvecErreur<string?> GetLicenceKeyByCompteId(int id)
        {
            // Any exception, including a database failure, is caught below, logged and handed back
            // in the result, so callers must check it instead of catching.
            try
            {
                lock (syncLock)
                {
                    // A missing data file is reported as the translated "database not found"
                    // message with no result, instead of letting the query fail.
                    if (!MyFile.Data.Helper.FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur<string?>(null, MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);
                    }

                    DbSet<CompteEF> users = GetCurrentContext().Comptes;
                    // FirstOrDefault yields null for an unknown id, which leads to the "account
                    // not found" message rather than an exception.
                    CompteEF? user = users.FirstOrDefault(x => x.Id == id);

                    if (user != null)
                    {
                        // The stored key is returned as it is, so an account that has no key
                        // yields a null value here.
                        return RetourAvecErreurHelper.Create(user.CleLicence);
                    }

                    return new RetourAvecErreur<string?>(MyTranslation.FW.Traduction.rs_LeComptePasRetrouve, (string)null);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<string?>(ex, true, null);
            }
        }

        /// <summary>
        /// Returns the user's evaluation end date, setting it on the first call to ten days after
        /// the current local time and persisting it.
        /// </summary>
        internal static RetourAvecErreur<DateTime?> GetEvaluationEndDate(int id)
        {
            try
            {
                lock (syncLock)
                {
                    if (!MyFile.Data.Helper.FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        return new RetourAvecErreur<DateTime?>((Exception?)null, false, MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);
                    }

                    DbSet<UserEF> users = GetCurrentContext().Users;
                    // First throws when no user has this id; that exception ends up in the catch
                    // block and is returned as an error, not as a not-found message.
                    UserEF user = users.First(x => x.Id == id);
                    if (user.EndEvaluationDate == null)
                    {
                        // Example: a first call made at noon on a given day stores noon ten days
                        // later, and later calls return that same stored value unchanged.
                        user.EndEvaluationDate = DateTime.Now.AddDays(10);
                    }
                    // Saving here persists a newly set date, so every later call reads the value
                    // fixed by the first one.
                    GetCurrentContext().SaveChanges();
                    return new RetourAvecErreur<DateTime?>(user.EndEvaluationDate, true);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<DateTime?>(ex, true, null);
            }
        }

        /// <summary>
        /// Returns the licences whose IdUser equals the given id; the result is an empty list when
        /// none match.
        /// </summary>
        internal static RetourAvecErreur<List<LicenceEF>> GetLicencesByUser(int idCompte)
        {
            try
            {
                lock (syncLock)
                {
                    if (!MyFile.Data.Helper.FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur<List<LicenceEF>>(null, MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);
                    }

                    DbSet<LicenceEF> licences = GetCurrentContext().Licences;
                    // The Include calls load User and Category with each licence, so callers can
                    // read them without another query.
                    return RetourAvecErreurHelper.Create(licences.Include(licence => licence.User)
                                                          .Include(licence => licence.Category)
                                                          .Where(x => x.IdUser == idCompte).ToList());
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<LicenceEF>>(ex, true, null);
            }
        }

        internal static RetourAvecErreur<List<LicenceEF>> GetListeLicenceByCleLicences(List<string> cleLicences)
        {
            try
            {
                lock (syncLock)
                {
                    if (!MyFile.Data.Helper.FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        return new RetourAvecErreur<List<LicenceEF>>((Exception?)null, false, MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);
                    }

                    DbSet<LicenceEF> licences = GetCurrentContext().Licences;
                    return RetourAvecErreurHelper.Create(licences.Include(licence => licence.User)
                                                          .Include(licence => licence.Category).Where(x => cleLicences.Contains(x.IdLicence)).OrderBy(x => x.User.LastName).ToList());
                }
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur<List<LicenceEF>>(exception, true, null);
            }
        }

        /// <summary>
        /// Récupère le profil de l'utilisateur auprès du fournisseur d'identité et enregistre le compte
        /// </summary>
        /// <param name="cleLicence">La clé de licence à tester</param>
        /// <returns>l'etat de l'operation</returns>
        internal static async Task<RetourAvecErreur<CompteEF?>> LoadCompteAsync(string cleLicence, string cleCompte, EnumEditionProduit enumEditionProduit, IConfigurationIdentityProvider configurationIdentityProvider, bool attendImportServeur = false)
        {
            // Starting from a non-success result makes the loop send at least one request.
            RetourAvecErreur<ProfilDTO?> retourAvecErreurProfilUtilisateur = new RetourAvecErreur<ProfilDTO?>((ProfilDTO?)null, false);
            int timeout = 10; // Dans le cas où on attend l'import en BDD, le timeout peut s'allonger jusqu'a 5 mins durant la premiere connexion du client web et la saisie de la clé de licence
            if (attendImportServeur)
            {
                timeout = 300;
            }

            // remainingTime counts attempts, not seconds: each failure takes one away. Without
            // attendImportServeur there are up to 10 immediate retries; with it, up to 300 retries
            // spaced one second apart.
            int remainingTime = timeout;

            while (!retourAvecErreurProfilUtilisateur.Succes && remainingTime > 0)
            {
                // Posts the licence key, account key and product edition, and takes ProfilDTO out
                // of the response.
                retourAvecErreurProfilUtilisateur = await MyIdentityProvider.Abstraction.MyRequestHelper.GetResultRequestAsync<MyIdentityProvider.Abstraction.Interface.Http.BI.Entree.PostResultatConnexionUtilisateurEntree, MyIdentityProvider.Abstraction.Interface.Http.BI.Sortie.BI.PostResultatConnexionUtilisateurSortie, ProfilDTO?>(HttpMyIdentityHelper.PostResultatConnexionUtilisateurUrl, new MyIdentityProvider.Abstraction.Interface.Http.BI.Entree.PostResultatConnexionUtilisateurEntree(cleLicence, cleCompte, enumEditionProduit), MyCipher.Server.CipherHelper.v, MyCipher.Server.CipherHelper.k, configurationIdentityProvider, t => t.ProfilDTO!);

                if (!retourAvecErreurProfilUtilisateur.Succes)
                {
                    if (attendImportServeur)
                    {
                        // The pause happens only while waiting for the server import; otherwise
                        // the retries run back to back.
                        await Task.Delay(1000);
                    }

                    remainingTime -= 1;
                }
            }

            if (!retourAvecErreurProfilUtilisateur.Succes)
            {
                // Once every attempt has failed, only the message from the last failure is
                // returned.
                return new RetourAvecErreur<CompteEF?>(retourAvecErreurProfilUtilisateur.MessageException);
            }

            ProfilDTO profilUtilisateur = retourAvecErreurProfilUtilisateur.Resultat!;
            MyIdentity.Server.EntityFramework.CompteEF compte = new MyIdentity.Server.EntityFramework.CompteEF(profilUtilisateur);
            // The account built from the profile receives the licence key supplied by the caller.
            compte.CleLicence = cleLicence;
            SerialContext context = GetCurrentContext();

            lock (syncLock)
            {
                // The data file is checked only after the remote profile has been fetched.
                if (!MyFile.Data.Helper.FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                {
                    return new RetourAvecErreur<CompteEF?>(MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);
                }

                // Mettre à jour le user
                var idProvider = compte.IdIdentityProviderInitial;
                // Reuses the stored provider whose settings match the configuration, or builds a
                // new one. Its Id is then set to the initial provider id taken from the profile.
                var identityProvider = GetOrCreateIdentityProvider(configurationIdentityProvider);
                identityProvider.Id = idProvider;
                compte.IdIdentityProviderInitial = identityProvider.Id;
                compte.IdentityProvider = identityProvider;
                // Accounts are matched on Login, so an existing row with the same login is updated
                // instead of a second row being added.
                CompteEF? existingUserFromDB = context.Comptes.Where(temp => temp.Login == compte.Login).FirstOrDefault();
                if (existingUserFromDB == null)
                {
                    context.Comptes.Add(compte);
                    context.SaveChangesAsync(CancellationToken.None);
                }
                else
                {
                    // Copying the existing Id into compte keeps the key the same when SetValues
                    // copies every value of compte onto the tracked row.
                    compte.Id = existingUserFromDB.Id;
                    compte.CleLicence = cleLicence;
                    compte.IdIdentityProviderInitial = identityProvider.Id;
                    context.Entry(existingUserFromDB).CurrentValues.SetValues(compte);
                    // With the state set to Modified, SaveChanges writes every column of the row,
                    // not only the values that changed.
                    context.Entry(existingUserFromDB).State = EntityState.Modified;
                    context.SaveChanges();
                }

                // The object returned is the compte built from the profile, not the tracked row;
                // in the update branch it carries the existing Id.
                return new RetourAvecErreur<CompteEF?>(compte);
            }
        }

        private static IdentityProviderEF GetOrCreateIdentityProvider(IConfigurationIdentityProvider identityProvider)
        {
            // AsEnumerable loads every provider into memory so that FromClientSerial and
            // IsParametrageEgale run in C#; the first provider whose settings match is used.
            IdentityProviderEF? identityProviderEF = GetCurrentContext().IdentityProviders.AsEnumerable().Select(x => (identityProviderEF: x, configurationIdentityProvider: ConfigurationIdentityProviderHelper.FromClientSerial(x))).Where(c => c.configurationIdentityProvider.IsParametrageEgale(identityProvider)).Select(x => x.identityProviderEF).FirstOrDefault();
            if (identityProviderEF == null)
            {
                // The new provider is not added to the context here; it only reaches the database
                // through the account that references it in LoadCompteAsync.
                identityProviderEF = new IdentityProviderEF();
                identityProviderEF.IdentityProviderType = identityProvider.Type;
                identityProviderEF.Nom = EnumIdentityProviderTypeHelper.GetLibelle(identityProvider.Type);
            }

            return identityProviderEF;
        }

        internal static RetourAvecErreur SaveProduitProject(List<ProjectDTO> lstProject)
        {
            try
            {
                lock (syncLock)
                {
                    if (!MyFile.Data.Helper.FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        return new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);
                    }

                    // Each DTO becomes a ProjectEF through its explicit conversion, and every
                    // project is added as a new row, none updated.
                    foreach (ProjectEF project in lstProject.Select(x => (ProjectEF)x))
                    {
                        GetCurrentContext().Projects.Add(project);
                    }

                    // A single SaveChanges writes all added projects, which EF Core runs in one
                    // transaction by default; an empty list saves nothing and still reports
                    // success.
                    GetCurrentContext().SaveChanges();
                    return RetourAvecErreur.OperationReussie;
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true, null);
            }
        }

        internal static RetourAvecErreur<List<CategoryEF>> GetCategoriesByCompte(int idCompte)
        {
            try
            {
                if (!MyFile.Data.Helper.FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                {
                    return RetourAvecErreurHelper.CreateAvecErreur<List<CategoryEF>>(null, MyTranslation.FW.Traduction.rs_BDDLicencesIntrouvable);
                }

                // This query uses its own SerialContext, which is disposed once the list has been
                // built.
                using (SerialContext db = new SerialContext())
                {
                    DbSet<CategoryEF> categories = db.Categories;
                    // Returns the categories whose IdCompte equals the given id, as an empty list
                    // when there are none.
                    return RetourAvecErreurHelper.Create(categories.Where(categorie => categorie.IdCompte == idCompte).ToList());
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<CategoryEF>>(ex, true, null);
            }
        }
    }
}
