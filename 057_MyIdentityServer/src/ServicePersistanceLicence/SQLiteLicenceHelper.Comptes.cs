/*
 * Reads account records from the licence database. Each method takes the syncLock lock, returns a
 * translated error if no file exists at SerialContext.GetDataPath(), and then queries the context
 * from GetCurrentContext(). Results come back in RetourAvecErreur: data on success, a message for
 * expected failures, or the caught exception once it has been written to Journal. CheckLicence
 * looks for pro-licence extensions on any of an account's projects. The other methods return the
 * sorted account list, the first account's name, or one account or its name by id.
 */
using Microsoft.EntityFrameworkCore;
using MyCipher.Database;
using MyCipher.Database.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using GalroVik.FW.Service;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.BI;
using MyTranslation.FW;
using System.Linq;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public static partial class SQLiteLicenceHelper
    {
        /// <summary>
        /// Vérifie qu'aucune extension n'est active sur les projets du compte avant sa suppression
        /// </summary>
        internal static RetourAvecErreur<bool> CheckLicence(int idCompte)
        {
            try
            {
                // The lock covers both the file check and the query, so no other caller of
                // syncLock can act on the data between them.
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur(false, Traduction.rs_BDDLicencesIntrouvable);
                    }

                    // First, not FirstOrDefault, so an unknown idCompte throws, and the catch
                    // turns that into an exception result rather than a not-found message.
                    var compte = GetCurrentContext().Comptes.First(e => e.Id == idCompte);
                    var projets = GetCurrentContext().Projects.Where(e => e.IdCompte == compte.Id).ToList();

                    if (projets.Count > 0)
                    {
                        foreach (var projet in projets)
                        {
                            // The extension query is rebuilt for each project, and the loop
                            // returns at the first match, so if projects A and B both have
                            // pro-licence extensions, only A is named in the message.
                            IQueryable<ExtensionEF> extensions = GetCurrentContext().Extensions.WhereHasProLicenseId();
                            if (extensions.Any(e => e.Project.Id == projet.Id))
                            {
                                return RetourAvecErreurHelper.CreateAvecErreur(false, string.Format(Traduction.rs_CompteExtensionActive, projet.Name, compte.NomCompte));
                            }
                        }
                    }

                    // Reached when the account has no projects or none of them has a pro-licence
                    // extension, so the check passes.
                    return RetourAvecErreurHelper.Create(true);
                }
            }
            catch (Exception ex)
            {
                // Logging before wrapping keeps a record of the failure while the caller still
                // gets a result instead of a thrown exception.
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex, true);
            }
        }

        /// <summary>
        /// Liste les comptes
        /// </summary>
        internal static RetourAvecErreur<List<CompteEF>?> ListComptes()
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur<List<CompteEF>?>(null, Traduction.rs_BDDLicencesIntrouvable);
                    }

                    // Include and ThenInclude load each account's identity provider and that
                    // provider's Parametres in the same query, and the accounts are sorted by
                    // NomCompte.
                    return RetourAvecErreurHelper.Create(GetCurrentContext().Comptes.Include(e => e.IdentityProvider).ThenInclude(e => e.Parametres).OrderBy(e => e.NomCompte).ToList());
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<CompteEF>?>(ex, true);
            }
        }

        /// <summary>
        /// Récupère le nom du premier compte
        /// </summary>
        internal static RetourAvecErreur<string?> GetFirstCompteName()
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        return new RetourAvecErreur<string?>(null, Traduction.rs_BDDLicencesIntrouvable);
                    }

                    // No ordering is applied, so the first account is whichever row the database
                    // returns first.
                    CompteEF? compte = GetCurrentContext().Comptes.FirstOrDefault();

                    // An empty Comptes table gives rs_PasDeCompte, which is distinct from the
                    // missing-file error.
                    if (compte == null) return new RetourAvecErreur<string?>(null, Traduction.rs_PasDeCompte);
                    // The plain string is converted implicitly to the RetourAvecErreur<string?>
                    // return type.
                    return compte.NomCompte;
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<string?>(ex, true);
            }
        }

        /// <summary>
        /// Récupère un compte à partir de son id
        /// </summary>
        internal static RetourAvecErreur<CompteEF?> GetCompteById(int idCompte)
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur<CompteEF?>(null, Traduction.rs_BDDLicencesIntrouvable);
                    }

                    // Loads the same related provider and parameters as ListComptes, so a single
                    // account holds the same data as an entry of the list.
                    CompteEF? compte = GetCurrentContext().Comptes.Include(e => e.IdentityProvider).ThenInclude(e => e.Parametres).FirstOrDefault(e => e.Id == idCompte);

                    // An unknown id gives the rs_LeComptePasRetrouve message instead of an
                    // exception, unlike the lookup in CheckLicence.
                    if (compte == null) return new RetourAvecErreur<CompteEF?>(Traduction.rs_LeComptePasRetrouve);
                    return RetourAvecErreurHelper.Create(compte);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<CompteEF?>(ex, true);
            }
        }

        /// <summary>
        /// Récupère le nom d'un compte à partir de son id
        /// </summary>
        internal static RetourAvecErreur<string?> GetCompteNameById(int idCompte)
        {
            try
            {
                lock (syncLock)
                {
                    if (!FileHelper.IsFichierExiste(SerialContext.GetDataPath()))
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur<string?>(null, Traduction.rs_BDDLicencesIntrouvable);
                    }

                    // Only the name is needed, so no related data is included.
                    CompteEF? compte = GetCurrentContext().Comptes.FirstOrDefault(e => e.Id == idCompte);

                    if (compte == null) return new RetourAvecErreur<string?>(Traduction.rs_LeComptePasRetrouve);
                    return RetourAvecErreurHelper.Create(compte.NomCompte);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<string?>(ex, true);
            }
        }
    }
}
