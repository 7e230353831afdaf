/*
 * Decides whether the user may use the freemium edition. It loads the freemium record from the
 * product's configuration file. If the record's code is not OK, it shows
 * FreemiumRegistrationWindow, and closing that window with false denies access. After a successful
 * load it reports usage in the background and refuses access past a fixed expiration date.
 * CheckFreemiumAccess and OpenDistributorPortal share ObtenirEnregistrementFreemium and open URL
 * with the same Base64 id built from the user's mail and distributor id. PrevenirFreemium warns
 * about a restricted feature and can open the shop site, and SaveFreemiumRecord writes a record
 * back through a given persistence object.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using App.Views;
using Newtonsoft.Json;
using MyBuilder.RUI.ServiceFreemium;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.PersistanceConfiguration.Classe;
using MyKernel.RUI.Commun;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace MyBuilder.RUI
{
    public static partial class FreemiumHelper
    {
        /// <summary>
        /// Cut-off compared with DateTime.Today in CheckFreemiumAccess. Only later days are
        /// rejected, so the expiration day itself still grants access.
        /// </summary>
        internal static readonly DateTime ExpirationDate = new DateTime(2022, 9, 30);

        /// <summary>
        ///     Retourne <code>true</code> si l'utilisateur dispose d'un code freemium OK. <code>false</code> sinon
        /// </summary>
        internal static bool CheckFreemiumAccess()
        {
            // A failed load or a cancelled registration window ends here with false, before any
            // tracking is sent.
            RetourAvecErreur<EnregistrementFreemium> retourFreemium = ObtenirEnregistrementFreemium();
            if (!retourFreemium.IsOperationReussie)
            {
                return false;
            }

            EnregistrementFreemium enregistrementFreemium = retourFreemium.Retour;

            // Tracking runs before the expiry test, so an expired user is still reported.
            // EnvoyerTracking returns at once and does not delay the check.
            EnvoyerTracking(new EntreeTracking
            {
                CodeFreemium = enregistrementFreemium.CodeFreemium,
                Solution = Editeur.Solution,
                Range = Editeur.GammeCourt,
                Product = EditeurRUI.GetNomProduit(false, EnumGamme.ULTIMATE),
                Machine = Environment.MachineName,
                Session = Environment.UserName,
                IsFreemium = true
            });

            // The comparison is strictly greater: Today equal to ExpirationDate falls through to
            // true.
            if (DateTime.Today > ExpirationDate)
            {
                // The date is shown in the current culture's short format. Only OK opens the
                // browser, and both answers return false afterwards.
                if (Prompt.ShowMessage(string.Format(Traduction.rs_VotreDroitUtilisationApplicationExpire, ExpirationDate.ToShortDateString()), EnumCustomDialogIcons.Exclamation, EnumBoutonsDialog.OkCancel, okText: Traduction.rs_TelechargerLaNouvelleVersion) == EnumDialogResult.Ok)
                {
                    // Mail and distributor id are serialized to JSON, then to UTF-8 bytes and
                    // Base64, and sent as the id query parameter.
                    string dataBase64 = Convert(JsonConvert.SerializeObject(new EmailDistribKey<string, string>(enregistrementFreemium.Mail, enregistrementFreemium.IdDistributeur)));

                    ProcessHelper.Start($"{URL}?id={dataBase64}", string.Empty);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens URL with the same id payload as the expiry path, but without tracking or an expiry
        /// check. Nothing happens if no record is obtained.
        /// </summary>
        internal static void OpenDistributorPortal()
        {
            RetourAvecErreur<EnregistrementFreemium> retourFreemium = ObtenirEnregistrementFreemium();
            if (!retourFreemium.IsOperationReussie)
            {
                return;
            }

            EnregistrementFreemium enregistrementFreemium = retourFreemium.Retour;
            string dataBase64 = Convert(JsonConvert.SerializeObject(new EmailDistribKey<string, string>(enregistrementFreemium.Mail, enregistrementFreemium.IdDistributeur)));

            ProcessHelper.Start($"{URL}?id={dataBase64}", string.Empty);
        }

        /// <summary>
        /// A load error is shown to the user and wrapped with the original error. Otherwise the
        /// record is filled from the stored group, or left new when nothing was stored. A record
        /// whose IsCodeOK is false must pass through the window, and a false result from ShowWindow
        /// yields an error with an empty message. Otherwise the same instance given to the window
        /// is returned through the explicit conversion.
        /// </summary>
        private static RetourAvecErreur<EnregistrementFreemium> ObtenirEnregistrementFreemium()
        {
            PersistanceConfigurationFichier persistanceFreemium = new PersistanceConfigurationFichier(EditeurRUI.Produit);

            RetourAvecErreur<GroupePersistantDico> retourFreemium = persistanceFreemium.ChargerEnregistrementFreemium();
            if (!retourFreemium.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourFreemium);
                return new RetourAvecErreur<EnregistrementFreemium>(retourFreemium);
            }

            EnregistrementFreemium enregistrementFreemium = new EnregistrementFreemium();
            // A null group means nothing is stored yet, so the record keeps its constructor
            // defaults and goes on to the IsCodeOK test.
            if (retourFreemium.Retour != null)
            {
                enregistrementFreemium.Charger(retourFreemium.Retour, EnumEnregistrerArgs.ChargerInterfaceUtilisateur, false);
            }

            if (!enregistrementFreemium.IsCodeOK())
            {
                FreemiumRegistrationWindow frm = new FreemiumRegistrationWindow(enregistrementFreemium, persistanceFreemium);
                // AfficherAPropos is called from the window's ContentRendered event, so it appears
                // once the registration window has rendered.
                frm.ContentRendered += (sender, e) => AppHelper.AfficherAPropos(null);
                if (!WindowManager.ShowWindow(frm, frm))
                {
                    // The empty message signals failure without a second prompt, because the
                    // window already handled the interaction.
                    return new RetourAvecErreur<EnregistrementFreemium>(string.Empty);
                }
            }

            return (RetourAvecErreur<EnregistrementFreemium>)enregistrementFreemium;
        }

        /// <summary>
        /// UTF-8 bytes of the input as Base64; for example "ab" becomes bytes 0x61 0x62 and then
        /// "YWI=".
        /// </summary>
        private static string Convert(string input)
        {
            // The full System.Convert name is required because this method's own name, Convert,
            // would otherwise be resolved first.
            return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(input));
        }

        /// <summary>
        /// Maps a feature constant of EnregistrementFreemium to its translated label for the
        /// message. Any other value throws ArgumentOutOfRangeException before a dialog is shown.
        /// </summary>
        public static void PrevenirFreemium(string fonctionnalite)
        {
            string stFonctionnaliteFr;

            switch (fonctionnalite)
            {
                case EnregistrementFreemium.FREEMIUM_DIFFUSION:
                    stFonctionnaliteFr = Traduction.rs_Diffusion;
                    break;

                case EnregistrementFreemium.FREEMIUM_COPIER_POWERPOINT:
                    stFonctionnaliteFr = Traduction.rs_CopierPourPowerpoint;
                    break;

                case EnregistrementFreemium.FREEMIUM_COPIER_WORD:
                    stFonctionnaliteFr = Traduction.rs_CopierPourWord;
                    break;

                case EnregistrementFreemium.FREEMIUM_ACTUALISER_SOURCE:
                    stFonctionnaliteFr = Traduction.rs_ActualiserSources;
                    break;

                case EnregistrementFreemium.FREEMIUM_SOURCE_PROJET:
                    stFonctionnaliteFr = Traduction.rs_SourceProjet;
                    break;

                case EnregistrementFreemium.FREEMIUM_SOURCE_WEBSERVICE:
                    stFonctionnaliteFr = Traduction.rs_SourceWebService;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(fonctionnalite),
                        fonctionnalite,
                        null);
            }

            // OK is relabelled with the translated purchase text; Cancel just closes the message.
            EnumDialogResult res = Prompt.ShowMessage(string.Format(Traduction.rs_MessageFreemium, stFonctionnaliteFr), EnumCustomDialogIcons.Exclamation, EnumBoutonsDialog.OkCancel, okText: Traduction.rs_AcheterVersionComplete);
            if (res == EnumDialogResult.Ok)
            {
                Process myProc = new Process();
                myProc.StartInfo.FileName = BuilderSettings.URL_VERS_SITE_BOUTIQUE;
                // Shell execution lets the shop URL open in its associated handler instead of
                // being started as an executable.
                myProc.StartInfo.UseShellExecute = true;
                myProc.Start();
            }
        }

        /// <summary>
        /// Builds a fresh group keyed by the record's Cle, fills it from the record, and returns
        /// the persistence result without prompting, unlike the load path.
        /// </summary>
        internal static RetourAvecErreur SaveFreemiumRecord(EnregistrementFreemium enregistrementFreemium, PersistanceConfigurationFichier persistance)
        {
            GroupePersistantDico gp = new GroupePersistantDico(enregistrementFreemium.Cle);
            enregistrementFreemium.Enregistrer(gp, EnumEnregistrerArgs.ChargerInterfaceUtilisateur);

            return persistance.EnregistrerEnregistrementFreemium(gp);
        }

        /// <summary>
        /// Fire-and-forget: the work runs on the thread pool, and the caller neither waits for nor
        /// sees its outcome.
        /// </summary>
        private static void EnvoyerTracking(EntreeTracking data)
        {
            Task.Run(async () =>
            {
                // The entry is written as JSON with JsonHelper, encrypted with MyRijndael.Crypter,
                // and sent with Editeur.Version as text.
                string dataBase64 = MyRijndael.Crypter(JsonHelper.EcrireJSon(data));
                FreemiumTrackingResponse res = await ServiceProxyFactory.GetService().FreemiumTrackingAsync(dataBase64, Editeur.Version.ToString());
            });
        }
    }
}
