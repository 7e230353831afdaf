/*
 * Defines the "export" subcommand, which writes the project's users and their attributes to a CSV
 * file named by the required --file option. The handler first checks the project sign-in and
 * returns the auth-required code if it fails. It then passes the account and credentials to
 * Exporter. Exporter opens the project persistence, loads the project and its full user
 * management, builds a CSV export from the attributes other than LOGIN, and streams it to the
 * file. Once initialisation has succeeded, Deconnecter runs in a finally block on every path that
 * follows.
 */
using MyAdministrator.BI.Classe;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyData.BI.Persistance.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Persistance;
using TelbeZa.BI.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;
using System.CommandLine;
using System.CommandLine.Invocation;

namespace TelbeZa.Commandes.Rooted.Project.Users.Attributs.Commands
{
    internal static class ExportCommand
    {
        /// <summary>
        /// Static and shared by every invocation; because of IsRequired, the parser rejects the
        /// command before the handler runs if --file is absent.
        /// </summary>
        private static readonly Option<string> _OptFile = new("--file", Traduction.rs_FichierCSV) { IsRequired = true };
        public static void Generer(Command parent)
        {
            Command commande = new("export", Traduction.rs_ExporterAttributsDansFichierCsv);

            commande.AddOption(_OptFile);

            commande.SetHandler(Appliquer);

            parent.AddCommand(commande);
        }

        private static async Task<int> Appliquer(InvocationContext context)
        {
            // Falls back to an empty string only if the parse result yields null.
            string file = context.ParseResult.GetValueForOption(_OptFile) ?? "";

            // Without a valid project sign-in there is no account or credentials to connect with,
            // so this check comes before any persistence work.
            RetourAvecErreur<(Authentification auth, InfoCompte infoCompte)> retourAvecErreurAuth = Helper.VerifierAuthentificationProjet();
            if (!retourAvecErreurAuth.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur((IRetourAvecErreur)retourAvecErreurAuth);
                return Constantes.CODE_RETOUR_REQUERT_AUTH;
            }
            (Authentification auth, InfoCompte infoCompte) = retourAvecErreurAuth.Retour;
            return await Exporter(auth, infoCompte, file);
        }

        /// <summary>
        /// The export behind the project sign-in.
        /// </summary>
        internal static async Task<int> Exporter(Authentification auth, InfoCompte infoCompte, string file)
        {
            ConfigurationServeur configurationServeur = Helper.CreerConfigurationServeur(auth);

            PersistanceProjetClient persistanceProjet = FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, configurationServeur, auth.Projet, infoCompte);
            // If initialisation fails, the method returns before the try block, so Deconnecter is
            // only called after a successful initialisation.
            RetourAvecErreur retourAvecErreurInit = persistanceProjet.InitialiserPersistance(new ServicePersistanceCallBackBouchon(false), auth.LoginProjet);
            if (!retourAvecErreurInit.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourAvecErreurInit);
                return Constantes.CODE_RETOUR_ERREUR;
            }

            try
            {
                // A fresh project object is assigned before loading, so the loads below fill this
                // instance and the export reads from it.
                persistanceProjet.Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);

                // The result of this load is discarded; only the user-management load below
                // decides whether the export goes ahead.
                _ = persistanceProjet.GetPersistance().ChargerProjet(persistanceProjet.Projet, false);

                IRetourAvecErreur retourAvecErreurCharge = persistanceProjet.ChargerGestionUtilisateursComplete(persistanceProjet.Projet.GestionUtilisateurs, null, true);
                if (!retourAvecErreurCharge.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourAvecErreurCharge);
                    return Constantes.CODE_RETOUR_ERREUR;
                }

                // The LOGIN attribute is matched case-insensitively under the current culture, so
                // names such as "login" or "Login" are also left out of the CSV columns.
                List<Attribut> attributsAExporter = [.. persistanceProjet.Projet.Attributs.Where(a => !a.Nom.Equals("LOGIN", StringComparison.CurrentCultureIgnoreCase))];

                List<Utilisateur> ListeUtilisateurs = persistanceProjet.Projet.GestionUtilisateurs.Utilisateurs;

                // The columns come from the filtered attributes and one row is produced per loaded
                // user.
                ExportCsv<StructureAttributProjet, Utilisateur> export = new(new StructureAttributProjet(attributsAExporter), ListeUtilisateurs);
                try
                {
                    // The await using declaration disposes the stream when the block ends, after
                    // Exporter has written to it, and also when writing throws.
                    await using Stream stream = FileHelper.OuvrirFichierPourEnregistrer(file);

                    export.Exporter(stream);
                }
                catch (Exception ex)
                {
                    // Failures while opening or writing the file are shown and turned into the
                    // error code; the outer finally still disconnects.
                    Prompt.ShowException(ex, false);
                    return Constantes.CODE_RETOUR_ERREUR;
                }

                Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
                // Zero signals success to the command-line host.
                return 0;
            }
            finally
            {
                persistanceProjet.Deconnecter(true);
            }
        }
    }
}
