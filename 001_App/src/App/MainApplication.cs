/*
 * Starts the administrator application. The startup handler applies the theme and initialises WPF
 * and diagnostics from the command-line arguments. It then registers factories for persistence,
 * preferences, projects and project sources, and only after that builds the project manager. The
 * manager's current language sets the UI culture, and the manager is wrapped in the data context
 * kept in ctx. The serialisation and messenger gRPC clients and the spreadsheet engine are set up
 * next, and control passes to AdminForms.RunMain with the arguments and that data context.
 */
using System.Windows;
using FW = MyCore.FW;
using FW_BI = MyKernel.BI.BI.Classe;
using BI = MyAdministrator.BI;
using RUI = MyAdministrator.RUI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.RUI.Helper;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Vue.Fenetres;
using GalroVik.FW.Diagnostics;
using MyIdentity.BI.MyEditeur.MyEnum;

namespace App
{
    internal sealed partial class MainApplication : Application
    {
        /// <summary>
        /// Application-wide data context, built from the project manager during startup and handed
        /// to the main form runner.
        /// </summary>
        private RUI.VueModele.AdministratorDC ctx;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Loads the markup-defined part of the application before any other setup runs.
            InitializeComponent();

            // Thème
            DevExpressHelper.InitialiserTheme();

            // Initialiser WPF + Prerequisites
            InitialiseAppHelper.InitialiserWPF(EnumProduit.Administrator, this, e.Args);
            // Diagnostics reads the same command-line arguments as the WPF initialisation above.
            Diagnostics.Initialiser(e.Args);

            //--------------------------------------------------------------------------
            // Fabrique de persistance
            FabriquePersistanceMySystemClient.Add(EditeurRUI.Produit, BI.Persistance.PersistanceMySystemClientAdministrator.InstancierAdministrator);
            // The persistence center client is built for each configuration and project context,
            // over gRPC.
            MyPersistanceCenter.Interface.FabriquePersistanceCenter.InitialiserClient((config, contexteProjet) => new MyPersistanceCenter.RPC.Client.PersistanceCenterClientGRPC(config, contexteProjet));

            FabriquePreference.Initialiser(() => new MyAdministrator.RUI.Helper.PreferenceAdministrator() );

            // Projects for this product are built as ProjetAdministrator instances through the
            // generic factory keyed by EnumProduit.
            FW.Classe.Fabrique<EnumProduit, FW_BI.Projet>.Add(EditeurRUI.Produit, (produit) => new BI.Classe.ProjetAdministrator(produit) );
            // Registers two source constructors, one taking a server only and one taking a server
            // and a directory, both bound to the current product.
            FW_BI.FabriqueSourceProjet.Initialiser(
                (serveur) => new MyKernel.BI.BI.Classe.SourceProjetClient(EditeurRUI.Produit, serveur),
                (serveur, repertoire) => new MyKernel.BI.BI.Classe.SourceProjetClient(EditeurRUI.Produit, serveur, repertoire)
            );
            MyBuilder.BI.BI.Classe.ChampReport.InitialiserFabrique();
            VelmeRex.BI.Helper.InjecteurDependanceVelmeRex.Initialiser();

            //--------------------------------------------------------------------------
            // Le MyManager = le gestionnaire de projet
            BI.Classe.ManagerProjetAdministrator manager = new BI.Classe.ManagerProjetAdministrator(true, EditeurRUI.Produit);

            //--------------------------------------------------------------------------
            // Langue image von den Einstellungen
            GalroVik.RUI.Traductions.TraductionManager.ChangerLangue(MyTranslation.FW.MyEnum.EnumLangueHelper.GetCultureInfo(manager.ManagerLangue.LangueEnCours));

            //--------------------------------------------------------------------------
            // Splash screen
            SplashScreenManager.InitialiserAsync(EnumProduit.Administrator);

            //-------------------------------------------------------------------------
            // DataContext de l'application
            ctx = new RUI.VueModele.AdministratorDC(manager);

            //-------------------------------------------------------------------------
            //On veut aussi la sérialisation pour les centre
            MyAdministrator.RPC.Client.InjecteurDependanceServiceSerialisationGRPC.Initialiser();
            MyMessenger.RPC.Client.InjecteurDependanceMyMessengerGRPC.Initialiser();

            //--------------------------------------------------------------------------
            // Initialisation du TableurDEDS
            IxteTroExpressDS.FW.FW.Classe.TableurDEDS.Initialiser(true, MyTableur.FW.FW.MyEnum.EnumTableur.DevExpress_Spreadsheet);

            //-------------------------------------------------------------------------
            // Start app
            AdminForms.RunMain(e.Args, ctx);
        }
    }
}
