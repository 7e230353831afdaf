/*
 * Entry point of the command-line tool, which returns the process exit code. It first sets up the
 * product, the culture from the saved language and the console prompt. If the first argument names
 * a deprecated command, it hands the whole argument list to the obsolete program and stops there.
 * Otherwise it maps --version and --info onto verbs, registers every service, persistence and
 * factory binding, and runs the command manager. Any exception from a command becomes exit code
 * 500.
 */
using CommandLine;
using CommandLine.Text;
using MyData.BI.Persistance.Classe;
using MyAdministrator.RPC.Client;
using Compte.RPC.Client;
using GalroVik.FW.Helper;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentityProvider.Service;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Persistance.Fabrique;
using MyKernel.RPC.Client;
using TelbeZa.Commandes;
using MyFile.Data.Helper;
using System.CommandLine.IO;
using System;
using System.CommandLine;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyTranslation.FW;
using MyTranslation.FW.Classe;
using MyTranslation.FW.MyEnum;
using GalroVik.FW.Interface;
using MyIdentity.RPC.Server;
using TelbeZa.Obsolete;
using MyCore.FW.Classe;
using System.Collections.Generic;
using System.Linq;

namespace TelbeZa
{    
    static class Program
    {
        /// <summary>
        /// Commandes dépréciées, redirigées vers l'ancien programme.
        /// </summary>
        private static readonly List<string> _CommandesDepreciees = new()
        {
            "add-project-server",
            "export-license-groups",
            "export-license-users",
            "export-project-users",
            "export-project-groups-users",
            "import-license-groups",
            "import-license-users",
            "import-project-users",
            "import-project-license-users",
            "import-project-groups-users",
            "import-project-attributes-users",
            "export-project-attributes-users",
            "import-project-attributes-groups",
            "export-project-attributes-groups",
            "add-project-user",
            "add-license-user",
            "modify-license-user",
            "remove-license-user",

            "refresh-connections-tokens",
            "verify-obsolescence",
            "create-account",
            "create-project",
            "configure-dw",
            "launch-service",
            "configure-webservers",
        };

        public static async Task<int> Main( string[] args )
        {
            IConsole console = new SystemConsole();

            // Culture and Prompt are set before the deprecation check because its message is
            // translated and shown through Prompt.
            InitialiserAppHelperBI.Initialiser( EnumProduit.TelbeZa, args );
            Traduction.ChangerCulture( EnumLangueHelper.GetCultureInfo( new ManagerLangue( AppDataHelper.GetCheminAppData( false ), true ).LangueEnCours ) );
            Prompt.Initialiser( new MyMessageBoxCommandLine(null, console) );

            if ( args.Length > 0 )
            {
                // Only the first argument is checked, ignoring case, so "Create-Project" matches
                // "create-project".
                if ( _CommandesDepreciees.Any( c => c.Equals( args[0], StringComparison.OrdinalIgnoreCase ) ) )
                {
                    string message = Traduction.rs_cli_CommandeObsolete;
                    Prompt.ShowInformation( message );
                    Journal.EcrireErreur( message );
                    // This returns early, so Initialiser never runs for deprecated commands; the
                    // obsolete program receives the arguments unchanged.
                    return await ProgramObsolete.Launch( args );
                }

                // Unlike the deprecation check, this comparison is case-sensitive, so "--Version"
                // is not rewritten.
                if ( args[0] == "--version" )
                    args[0] = "version";
                else if ( args[0] == "--info" )
                    args[0] = "info";
            }
            
            // Registrations must be in place before CommandeManager runs a command, since commands
            // resolve their services through these factories and injectors.
            Initialiser();

            return await LancerAsync( args, console );
        }

        private static void Initialiser()
        {
            MyKernel.BI.BI.Classe.MyApplication.IsLigneDeCommande = true;
            
            // Registers an empty delegate with AsyncHelper.
            AsyncHelper.Initialiser( () => { } );
            // File helper messages are routed through the console prompt set up in Main.
            FileHelper.Initialiser( Prompt.ShowInformation );

            InjecteurDependanceMyIdentityProviderService.Initialiser( null );
            InjecteurDependanceMyKernelServiceGRPC.Initialiser();
            InjecteurDependanceMyPersistanceLicenceGRPC.Initialiser();
            InjecteurDependanceServiceCompteGRPC.Initialiser();

            FabriqueServicePersistanceMySystemCallBack.Initialiser( () => new ServicePersistanceCallBackBouchon( false ) );
            FabriquePersistanceMySystemClient.Add( EnumProduit.TelbeZa, PersistanceMySystemClientLectureEcriture.InstancierLectureEcriture );
            Fabrique<EnumProduit, Projet>.Add( EnumProduit.TelbeZa, produit => new MyAdministrator.BI.Classe.ProjetAdministrator( produit ) );

            // The single-argument factory builds a client with an empty name; the two-argument
            // factory passes the given name through.
            FabriqueSourceProjet.Initialiser(
                c => new SourceProjetClient( EnumProduit.TelbeZa, c, "" ),
                ( c, n ) => new SourceProjetClient( EnumProduit.TelbeZa, c, n )
            );

            InjecteurDependanceServiceSerialisationGRPC.Initialiser();
            // Project and server configuration both use the same file-based persistence class;
            // each factory call creates a new instance.
            MyKernel.BI.PersistanceConfiguration.Fabrique.FabriquePersistanceConfigurationProjet.Initialiser( () => new MyKernel.BI.PersistanceConfiguration.Classe.PersistanceConfigurationFichier( EnumProduit.TelbeZa ) );
            MyKernel.BI.PersistanceConfiguration.Fabrique.FabriquePersistanceConfigurationServer.Initialiser( () => new MyKernel.BI.PersistanceConfiguration.Classe.PersistanceConfigurationFichier( EnumProduit.TelbeZa ) );
        }

        /// <summary>
        /// Runs the parsed command and turns any exception into a logged and displayed error.
        /// </summary>
        private static async Task<int> LancerAsync(string[] args, IConsole console)
        {
            try
            {
                return await CommandeManager.Lancer(args, console);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex, null);
                Prompt.ShowException(ex, true, null);
                // Failures return the fixed code 500; on success the command manager's own result
                // is returned unchanged.
                return 500;
            }
        }
    }
}
