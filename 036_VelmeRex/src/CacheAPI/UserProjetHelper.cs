/*
 * Keeps the list of projects for each user in the database opened by UserProjectContext.
 * VerifierEtatBase must run first: it creates the database folder hidden if it is missing and
 * notes whether the file existed. It then installs a new shared static context and migrates the
 * database, throwing InterneException on failure. The read, add and clear methods all use that one
 * shared context under a lock on _FilUnique, so only one thread uses it at a time. They log any
 * exception through Journal and return it inside a result object instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using VelmeRex.BI.Classe;
using VelmeRex.Server.Classe;
using MyCipher.Database;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyFile.Data.Helper;
using MyCipher.Database.Helper;
using MyCore.FW.Classe;

namespace VelmeRex.CacheAPI
{
    /// <summary>
    /// Helper de gestion de base de donnees
    /// </summary>
    public static class UserProjetHelper
    {
        #region Private Variables

        /// <summary>
        /// Variable static d'obtention d'un fil unique
        /// </summary>
        static readonly Object _FilUnique = new Object();

        #endregion

        #region Private Methods

        /// <summary>
        /// Methode d'obtention de l'unique variable de tras
        /// </summary>
        private static UserProjectContext Trace()
        {
            // Returns the static context, which stays null until ModifierContexte runs; a data
            // call made before that fails, and its catch returns the exception.
            return UserProjectContext.GetCurrent();
        }

        /// <summary>
        /// Methode de modification du contexte
        /// </summary>
        private static void ModifierContexte()
        {
            // Each call builds a fresh context that replaces the shared one, so the earlier
            // instance's tracked state is no longer reachable.
            UserProjectContext.InitializeCurrent();
        }
        #endregion

        #region Static

        #region Methodes d'acces

        /// <summary>
        /// Methode de verification d'etat de base de donnees
        /// </summary>
        public static void VerifierEtatBase()
        {
            string chemin = PathHelper.GetNomDossier(UserProjectContext.GetDatabasePath());

            // A null folder skips directory creation entirely.
            if (chemin != null)
            {
                if (!DirectoryHelper.IsDossierExiste(chemin))
                    DirectoryHelper.CreerDossierMasqued(chemin);
            }

            // Checked before migrating, because the migration creates the file; the flag tells the
            // migration helper whether the database is new.
            bool fichierexiste = FileHelper.IsFichierExiste(UserProjectContext.GetDatabasePath());

            ModifierContexte();

            // The lock object is passed along so that migration work can use the same lock as the
            // data methods.
            IRetourAvecErreur retour = EFMigrationDatabaseHelper.MigrerBaseDeDonnees(Trace().Database, UserProjectContext.GetDatabasePath(), _FilUnique, fichierexiste, "UserProject");

            if (!retour.IsOperationReussie)
                throw new InterneException(retour.MessageErreur);
        }

        /// <summary>
        /// Methode d'obtention des projets par un utilisateur
        /// </summary>
        /// <param name="userId"></param>
        public static RetourAvecErreur<List<string>> GetProjetsByUser(string userId)
        {
            try
            {
                // The lock serialises every use of the single shared context.
                lock (_FilUnique)
                {
                    // ToList runs the query inside the lock; an unknown user gives an empty list,
                    // still wrapped as a success.
                    return new RetourAvecErreur<List<string>>(Trace().UserProjet.Where(p => p.IdUser == userId).Select(p => p.Projet).ToList());
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);

                return new RetourAvecErreur<List<string>>(ex);
            }
        }

        /// <summary>
        /// Methode d'ajout d'un user project de maniere asynchrone
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="projets"></param>
        public static async Task<RetourAvecErreur> AjouterUserProjetAsync(string userId, IEnumerable<string> projets)
        {
            // The blocking database work runs on the thread pool, and the lock sits inside the
            // delegate, since a lock cannot span an await.
            return await Task.Run(() =>
            {
                RetourAvecErreur retour = new RetourAvecErreur();

                try
                {
                    lock (_FilUnique)
                    {
                        // For example, userId "u1" with ["A", "B"] queues two rows, which one
                        // SaveChanges writes together. A pair already stored in any case makes
                        // SaveChanges throw, and a null list throws on ToList; both are returned
                        // as errors.
                        projets.ToList().ForEach(p =>
                        {
                            _ = Trace().UserProjet.Add(new UserProject
                            {
                                IdUser = userId,
                                Projet = p
                            });
                        });

                        _ = Trace().SaveChanges();

                        // A result built with no error stands for success.
                        return retour;
                    }
                }
                catch (Exception ex)
                {
                    Journal.EcrireException(ex);

                    return new RetourAvecErreur(ex);
                }
            });
        }

        /// <summary>
        /// Methode de suppression d'un user project de maniere asynchrone
        /// </summary>
        /// <param name="userId"></param>
        public static async Task<RetourAvecErreur> NettoyerUserProjetAsync(string userId)
        {
            return await Task.Run(() =>
            {
                RetourAvecErreur retour = new RetourAvecErreur();

                try
                {
                    lock (_FilUnique)
                    {
                        // The matching rows are read and marked for deletion, then removed by
                        // SaveChanges; a user with no rows still returns success.
                        Trace().UserProjet.RemoveRange(Trace().UserProjet.Where(u => u.IdUser == userId));

                        _ = Trace().SaveChanges();

                        return retour;
                    }
                }
                catch (Exception ex)
                {
                    Journal.EcrireException(ex);

                    return new RetourAvecErreur(ex);
                }
            });
        }
        #endregion
        #endregion
    }
}
