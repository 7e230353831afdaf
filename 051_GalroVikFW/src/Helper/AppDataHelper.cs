#region GalroVik

using System;
using MyFile.Data.Helper;
using GalroVik;
using GalroVik.FW.Helper;

#endregion

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Classe gérant la partie AppData dans l'assembly
    /// </summary>
    public static class AppDataHelper
    {
        #region Membres privées

        /// <summary>
        /// Témoin pour savoir si on a effectué le init du dossier 13.1
        /// </summary>
        private static bool _isInitDossierAppDataEffectue = false;

        /// <summary>
        /// Sert au lock
        /// </summary>
        private static readonly object _lockInit = new object();

        #endregion

        #region Méthodes publiques

        /// <summary>
        /// Dossier de données du serveur donné par son hôte, à la place du dossier machine
        /// </summary>
        public static string DossierServeur { get; set; }

        /// <summary>
        /// Méthode statique pour trouver le path de AppData
        /// </summary>
        public static string GetCheminAppDataUserRacine()
        {
            // A server host that points its data folder elsewhere keeps its user data there too.
            if (!string.IsNullOrEmpty(DossierServeur))
                return DossierServeur;

            // The lock makes sure only one thread runs the first setup. Monitor locks are
            // reentrant, so the nested lock in InitDossierAppData13_1 and its call back into this
            // method on the same thread do not deadlock.
            lock (_lockInit)
            {
                if (!_isInitDossierAppDataEffectue)
                {
                    InitDossierAppData13_1();
                }
            }

            string cheminAppDataVersion;
            // In shadow mode the user root comes from TelbeZaShadowGlobalHelper instead of the
            // roaming profile folder.
            if (TelbeZaShadowGlobalHelper.IsModeShadow)
            {
                cheminAppDataVersion = TelbeZaShadowGlobalHelper.GetCheminAppDataUser();
            }
            else
            {
                cheminAppDataVersion = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }

            // The result is the base folder plus "TelbeZa", under either the shadow path or
            // ApplicationData.
            return PathHelper.Combiner(new[] { cheminAppDataVersion, "TelbeZa" });
        }

        /// <summary>
        /// Avoir le chemin du dossier AppData du Rapport du serveur.
        /// </summary>
        /// <returns></returns>
        public static string GetCheminAppDataMachineRacine()
        {
            // A host may point the server's data folder elsewhere (ServiceServer's DataFolder setting).
            if (!string.IsNullOrEmpty(DossierServeur))
                return DossierServeur;

            // Unlike the user root, the machine root never triggers the one-time folder setup.
            string cheminAppDataVersion;
            if (TelbeZaShadowGlobalHelper.IsModeShadow)
            {
                cheminAppDataVersion = TelbeZaShadowGlobalHelper.GetCheminAppDataMachineRacine();
            }
            else
            {
                cheminAppDataVersion = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }

            return PathHelper.Combiner(new[] { cheminAppDataVersion, "TelbeZa" });
        }

        /// <summary>
        /// Avoir le chemin du dossier AppData du Rapport.
        /// </summary>
        /// <returns></returns>
        public static string GetCheminAppData(bool isServeur = false)
        {
            string cheminAppDataVersion;
            if (isServeur)
            {
                cheminAppDataVersion = GetCheminAppDataMachineRacine();
            }
            else
            {
                cheminAppDataVersion = GetCheminAppDataUserRacine();
            }

            return cheminAppDataVersion;
        }

        /// <summary>
        /// Méthode statique pour trouver le path de AppData
        /// </summary>
        public static string GetCheminTelbeZaApp()
        {
            // Always under the machine root, whatever the caller's context.
            return PathHelper.Combiner(new[] { GetCheminAppData(true), "TelbeZaApp" });
        }

        #endregion

        /// <summary>
        /// Créer le dossier AppData\Roaming\TelbeZa
        /// </summary>
        /// <remarks>
        /// Si le dossier n'existe pas encore, on recopie celui présent dans AppData\Local
        /// </remarks>
        private static void InitDossierAppData13_1()
        {
            lock (_lockInit)
            {
                if (!_isInitDossierAppDataEffectue)
                {
                    // The flag must be set before the call below. GetCheminAppDataUserRacine calls
                    // back into this method, and without the flag this would recurse forever. The
                    // flag also means the setup runs only once per process, even if the copy
                    // throws.
                    _isInitDossierAppDataEffectue = true;

                    var cheminAppData121 = GetCheminAppDataUserRacine();

                    /// Cas déjà initialisé
                    if (DirectoryHelper.IsDossierExiste(cheminAppData121))
                    {
                        return;
                    }

                    var cheminAppBackWardVersion12 = PathHelper.Combiner(new[] { Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TelbeZa" });

                    if (DirectoryHelper.IsDossierExiste(cheminAppBackWardVersion12))
                    {
                        // The older LocalApplicationData\TelbeZa folder is copied only when the
                        // roaming folder does not exist yet.
                        DirectoryHelper.CopieDossierRecursif(cheminAppBackWardVersion12, cheminAppData121);
                    }
                }
            }
        }
    }
}
