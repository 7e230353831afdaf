/*
 * Adds a "csv" subcommand that imports project users from a semicolon-separated file, either
 * adding them or updating existing ones depending on --isUpdate. Generer registers the two static
 * options and the handler, and Appliquer reads those same option objects back from the parse
 * result. Appliquer checks project authentication, opens the project persistence and loads the
 * full user management. It then splits each file line into fields and hands them to
 * ImportUtilisateurProjet, which validates them before importing. Each failed step prints its
 * error and returns an exit code.
 */
using GalroVik.FW.Classe;
using MyAdministrator.BI.Classe;
using MyAdministrator.BI.MyEnum;
using MyCore.FW.Classe;
using MyData.BI.Persistance.Classe;
using MyFile.Data.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyIdentity.Service.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.Securite.Classe;
using TelbeZa.BI.Classe;
using TelbeZa.Helpers;
using MyException.FW.Classe;
using MyTranslation.FW;
using static MyAdministrator.BI.Classe.ImportUtilisateurProjet;
using System.CommandLine;
using System.Text;
namespace TelbeZa.Commandes.Rooted.Project.Users.Import.Commands;

static class CsvCommand
{
    /// <summary>
    /// Required, so the parser rejects a command line without --file before Appliquer runs.
    /// </summary>
    private static readonly Option<string> _OptFile = new Option<string>("--file", Traduction.rs_FichierCSV) { IsRequired = true };
    /// <summary>
    /// When absent this defaults to false, which selects EnumTypeImport.Ajout.
    /// </summary>
    private static readonly Option<bool> _OptIsUpdate = new Option<bool>("--isUpdate", () => false, Traduction.rs_MettreAJourUtilisateursExistants) { IsRequired = false };

    public static void Generer(Command parent)
    {
        Command commandeCsv = new Command("csv", Traduction.rs_AjouterUtilisateursDepuisFichierCsv);
        commandeCsv.AddOption(_OptFile);
        commandeCsv.AddOption(_OptIsUpdate);
        commandeCsv.SetHandler(Appliquer);
        parent.AddCommand(commandeCsv);
    }

    private static Task<int> Appliquer(System.CommandLine.Invocation.InvocationContext context)
    {
        string file = context.ParseResult.GetValueForOption(_OptFile) ?? "";
        bool isUpdate = context.ParseResult.GetValueForOption(_OptIsUpdate);
        // Authentication is checked before anything is opened, and its failure has its own exit
        // code, ErreurAuth.
        var authenticationResult = Helper.VerifierAuthentificationProjet();
        if (!(authenticationResult.IsOperationReussie))
        {
            Prompt.ShowRetourAvecErreur(authenticationResult);
            return Task.FromResult((int)EnumCodeRetourCommand.ErreurAuth);
        }

        var (authentificationProjet, compte) = authenticationResult.Retour;

        var config = Helper.CreerConfigurationServeur(authentificationProjet);

        var persistanceProjet = FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, config, authentificationProjet.Projet, compte);

        // The callback stub answers the server's requests by itself; false: no save-and-close message on a
        // disconnect request.
        var retourInitialisation = persistanceProjet.InitialiserPersistance(new ServicePersistanceCallBackBouchon(false), authentificationProjet.LoginProjet);

        // This return sits before the try, so a persistence that failed to initialise is never
        // passed to Deconnecter.
        if (!retourInitialisation.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retourInitialisation);
            return Task.FromResult((int)EnumCodeRetourCommand.ErreurAvecMessage);
        }

        try
        {
            // The project is replaced with a fresh factory instance, and its GestionUtilisateurs
            // is then filled by the full load below.
            persistanceProjet.Projet = Fabrique<MyIdentity.BI.MyEditeur.MyEnum.EnumProduit, MyKernel.BI.BI.Classe.Projet>.Fabriquer(EnumProduit.TelbeZa);

            var retourGestion = persistanceProjet.ChargerGestionUtilisateursComplete(gestion: persistanceProjet.Projet.GestionUtilisateurs);

            if (!retourGestion.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourGestion);
                return Task.FromResult((int)EnumCodeRetourCommand.ErreurAvecMessage);
            }

            // This cast throws InvalidCastException if the persistence is of another type, and the
            // finally still disconnects.
            var persistance = (PersistanceMySystemClientLectureEcriture)persistanceProjet.GetPersistance();

            List<List<string>> listLigneDecoupe = new List<List<string>>();

            var retourLigne = FileHelper.LireLigne(file, Encoding.Default);
            // A false flag and a null line list both get the same "file does not exist" message.
            if (!retourLigne.Item1 || retourLigne.Item2 == null)
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, string.Format(Traduction.rs_LeFichierXNExistePas, file)));
                return Task.FromResult((int)EnumCodeRetourCommand.ErreurAvecMessage);
            }

            foreach (var ligne in retourLigne.Item2)
            {
                // Plain splitting with no quoting, and empty fields are kept: "a;;c" gives ["a",
                // "", "c"]. Every line goes through, including a possible header line.
                var ligneDecoupe = ligne.Split(';').ToList();
                listLigneDecoupe.Add(ligneDecoupe);
            }

            var actionImport = isUpdate ? EnumTypeImport.Modification : EnumTypeImport.Ajout;

            ImportUtilisateurProjet import = new ImportUtilisateurProjet(persistance, compte, config, persistanceProjet.Projet, actionImport, serviceSerialisationCallBack: new ServiceSerialisationCallBackBouchon());

            // All lines are validated and transformed before any import starts, so a bad line
            // stops the run with nothing imported.
            RetourAvecListErreur retourRecuperationLigne = import.VerifierEtTransformerLignes(listLigneDecoupe);
            if (!retourRecuperationLigne.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourRecuperationLigne);
                return Task.FromResult((int)EnumCodeRetourCommand.ErreurAvecMessage);
            }
            
            var retour = import.Importer();
            // Only DonneeNonConforme counts as failure here, and every other Resultat falls
            // through to the success message.
            if (retour.Resultat == MyException.FW.Classe.EnumRetour.DonneeNonConforme)
            {
                Prompt.ShowRetourAvecErreur((MyException.FW.Interface.IRetourAvecErreur)RetourAvecErreurHelper.ToRetourAvecErreur(retour));
                return Task.FromResult((int)EnumCodeRetourCommand.ErreurAvecMessage);
            }

            Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
            return Task.FromResult((int)EnumCodeRetourCommand.Success);
        }
        finally
        {
            // Runs on every exit from the try, including the early error returns and exceptions.
            persistanceProjet.Deconnecter(true);
        }
    }
}
