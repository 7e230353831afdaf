/*
 * Implements "project connections test". It follows the same authentication, persistence and
 * connection-loading sequence as show, then picks one database of the connection. It asks
 * RequeteurClientSQL to test that database using the connection's type and timeout. The handler is
 * async because the test is awaited, and the finally around the main body disconnects the project
 * after the await completes or throws. Exit codes are 301 for failed authentication, 500 for any
 * other failure and 0 when the test succeeds.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Requeteur;
using TelbeZa.BI.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Project.Connections.Commands;

/// <summary>
/// Commande : telbeZa project Connections test --completeName DTW-MySys
/// </summary>
internal static class TestCommand
{
    /// <summary>
    /// Option : --completeName
    /// </summary>
    private static readonly Option<string> _OptNom = new Option<string>("--completeName",
                                     () => "Datawarehouse",
                                     Traduction.rs_cli_NomCompletConnexion)
    {
        IsRequired = false
    };

    /// <summary>
    /// Option : --database
    /// </summary>
    private static readonly Option<string?> _OptNomBDD = new Option<string?>("--database",
                                         ()=> null,
                                         Traduction.rs_cli_NomBddPourMultiBase)
    {
        IsRequired = false
    };

    /// <summary>
    /// Defini la commande
    /// </summary>
    /// <param name="parent"></param>
    public static void Generer(Command parent)
    {
        Command command = new Command("test", Traduction.rs_TestConnexionBDD);
        command.AddOption(_OptNom);
        command.AddOption(_OptNomBDD);

        command.SetHandler(Appliquer);

        parent.AddCommand(command);
    }

    /// <summary>
    /// Applique la commande
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    static async Task<int> Appliquer(InvocationContext context)
    {
        // --completeName falls back to "Datawarehouse" when omitted. --database defaults to null,
        // which later selects the connection's first database.
        string nomConnexion = context.ParseResult.GetValueForOption(_OptNom) ?? "";
        string? nomBDD = context.ParseResult.GetValueForOption(_OptNomBDD);

        var verification = Helper.VerifierAuthentificationProjet();
        if (!verification.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(verification);
            return 301;
        }
        var infoconnexion = verification.Retour.authent;
        var compte = verification.Retour.infoCompte;

        var configServeur = Helper.CreerConfigurationServeur(infoconnexion);
        var persistanceProjet = FabriquePersistanceProjet.Creer(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa, configServeur, infoconnexion.Projet, compte);
        var retourInit = persistanceProjet.InitialiserPersistance(new ServicePersistanceCallBackBouchon(false), infoconnexion.LoginProjet);
        // Returning here, before the try, means Deconnecter is not called for a persistence that
        // failed to initialise.
        if (!retourInit.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retourInit);
            return 500;
        }

        try
        {
            // As in show, the project instance is assigned before ChargerProjet loads into it. If
            // the persistence is not a PersistanceMySystemClientLectureEcriture, the cast throws,
            // and the finally still runs.
            persistanceProjet.Projet = MyCore.FW.Classe.Fabrique<MyIdentity.BI.MyEditeur.MyEnum.EnumProduit, Projet>.Fabriquer(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa);
            var persis = (MyData.BI.Persistance.Classe.PersistanceMySystemClientLectureEcriture)persistanceProjet.GetPersistance();
            //on charge le projet
            persis.ChargerProjet(persistanceProjet.Projet, true);

            //on selectionne la connexion a ouvrir
            var connexion = persistanceProjet.Projet.EnumererArbreConnexionBaseDeDonnee()
                                      .FirstOrDefault(c => c.NomComplet.Equals(nomConnexion, StringComparison.OrdinalIgnoreCase));

            // The complete-name lookup is case-insensitive and keeps the first match.
            if (connexion == null)
            {
                Prompt.ShowRetourAvecErreur(new MyException.FW.Classe.RetourAvecErreur(false, String.Format(Traduction.rs_LaConnexion0NonTrouved, nomConnexion)));
                return 500;
            }

            // The connection must load successfully before its BaseDeDonnees are searched below.
            var retourConnexion = persis.ChargerConnexion(connexion, false);
            if (!retourConnexion.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourConnexion);
                return 500;
            }

            BaseDeDonnee? bdd;
            // Without --database, the first database of the connection is tested, and a connection
            // with none ends with the zero-databases error. With --database, the name is matched
            // case-insensitively against Nom, so "--database sales" finds "Sales". When nothing
            // matches, the error reports both the database and connection names.
            if (nomBDD == null)
            {
                bdd = connexion.BaseDeDonnees.FirstOrDefault();
                if (bdd == null)
                {
                    Prompt.ShowRetourAvecErreur(new MyException.FW.Classe.RetourAvecErreur(false, String.Format(Traduction.rs_Connexion0PossedeZeroBDD, nomConnexion)));
                    return 500;
                }
            }
            else
            {
                bdd = connexion.BaseDeDonnees.FirstOrDefault(b => b.Nom.Equals(nomBDD, StringComparison.OrdinalIgnoreCase));
                if (bdd == null)
                {
                    Prompt.ShowRetourAvecErreur(new MyException.FW.Classe.RetourAvecErreur(false, String.Format(Traduction.rs_Bdd0Connexion1NonTrouved, nomBDD, nomConnexion)));
                    return 500;
                }
            }

            // The requester is built from the same server configuration as the persistence, and
            // the using block disposes it before the success message is printed.
            using (var requeteurClient = new RequeteurClientSQL(configServeur))
            {
                // ParametresConnexion carries the connection's type and timeout; only the chosen
                // database is tested, not the others in the connection.
                var retourTest = await requeteurClient.TesterConnexion(new MyDatabase.Interface.Struct.ParametresConnexion(connexion.ConnexionType, connexion.TimeOut), bdd);
                if (!retourTest.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourTest);
                    return 500;
                }
            }

            Prompt.ShowInformation(Traduction.rs_ConnexionRealiseeAvecSucces);
            return 0;
        }
        finally
        {
            //on se déconnecte du projet
            persistanceProjet.Deconnecter(true);
        }
    }
}
