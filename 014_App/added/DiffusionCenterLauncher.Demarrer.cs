using System.IO;
using System.Linq;
using System.Windows;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Diagnostics;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyMessenger.BI.Persistance.Classe;
using MyMessenger.RUI.Vue.Fenetres;
using MyMessenger.RUI.VueModele;

/// <summary>
/// The Messenger's start: the product's factories, the project manager, then the main window on
/// the project servers' sources, or the Center diffusion wizard when a verb asks for it.
/// </summary>
internal static partial class DiffusionCenterLauncher
{
    internal static void Demarrer(Application application, EnumProduit produit, StartupEventArgs e)
    {
        InitialiseAppHelper.InitialiserWPF(produit, application, e.Args);
        Diagnostics.Initialiser(e.Args);

        FabriquePersistanceMySystemClient.Add(EditeurRUI.Produit, PersistanceMySystemClientLectureMessenger.InstancierMessenger);
        MyPersistanceCenter.Interface.FabriquePersistanceCenter.InitialiserClient((config, contexteProjet) => new MyPersistanceCenter.RPC.Client.PersistanceCenterClientGRPC(config, contexteProjet));
        FabriquePreference.Initialiser(() => new MyMessenger.RUI.Helper.PreferenceMessenger());
        MyCore.FW.Classe.Fabrique<EnumProduit, Projet>.Add(EditeurRUI.Produit, p => new Projet(p));
        FabriqueSourceProjet.Initialiser(serveur => new SourceProjetClient(EditeurRUI.Produit, serveur), (serveur, nom) => new SourceProjetClient(EditeurRUI.Produit, serveur, nom));
        MyMessenger.RPC.Client.InjecteurDependanceMyMessengerGRPC.Initialiser();

        var managerProjetClient = new ManagerProjetClient(true, EditeurRUI.Produit);
        GalroVik.RUI.Traductions.TraductionManager.ChangerLangue(MyTranslation.FW.MyEnum.EnumLangueHelper.GetCultureInfo(managerProjetClient.ManagerLangue.LangueEnCours));

        _ManagerProjetClient = managerProjetClient;
        _MessengerDC = new MessengerDC(managerProjetClient);
        if (OuvrirAssistantDiffusionCenter(e.Args))
        {
            application.MainWindow = _FormAssistantDiffusionCenter;
            return;
        }
        var formMessenger = new FormMessenger(_MessengerDC);
        application.MainWindow = formMessenger;
        formMessenger.Show();
    }

    /// <summary>
    /// With the add-in's verb (a new or an existing Center diffusion, on its workbook), opens the Center
    /// diffusion wizard, whose project is opened once the window exists: at the start, or when a later
    /// start hands its arguments to this one. Other arguments open nothing.
    /// </summary>
    internal static bool OuvrirAssistantDiffusionCenter(string[] arguments)
    {
        var options = MyMessenger.RUI.CommandLineHelperMessengerRUI.Parse(arguments);
        if (!options.IsParsedAjouterDiffusionCenter && !options.IsParsedModifierDiffusionCenter)
        {
            return false;
        }
        var chemin = options.AutresArguments?.FirstOrDefault();
        ConfigurationJsonFolder = Path.GetDirectoryName(chemin);
        ConfigurationJsonName = Path.GetFileName(chemin);
        var vueModele = new AssistantDiffusionCenterDC(_MessengerDC!, options.IsParsedAjouterDiffusionCenter, true);
        _FormAssistantDiffusionCenter = new FormAssistantDiffusionCenter(vueModele);
        _FormAssistantDiffusionCenter.Loaded += (sender, _) => _InitialiserDatabase(_ManagerProjetClient!, vueModele, sender!);
        _FormAssistantDiffusionCenter.Show();
        return true;
    }

    /// <summary>
    /// Opens the chosen source's project in the Messenger as its configuration screen does, then
    /// sets the wizard on it and on the workbook.
    /// </summary>
    private static IRetourAvecErreur _ChargerProjet(AssistantDiffusionCenterDC vueModele, SourceBase source)
    {
        var manager = _MessengerDC!.ManagerConfigurationVM;
        if (source is not SourceProjetClient sourceProjet || !manager.SelectionnerSourceProjet(manager.FabriquerSourceProjetClientVM(sourceProjet), false))
        {
            return new RetourAvecErreur(false, true, null);
        }
        vueModele.Initialiser(ConfigurationJsonName is null ? null : Path.Combine(ConfigurationJsonFolder ?? string.Empty, ConfigurationJsonName), ConfigurationJsonName ?? string.Empty);
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// The project choice comes to the front over the wizard.
    /// </summary>
    private static void _FormAssistantDiffusionCenterChoixProjetLoaded(object sender, RoutedEventArgs e) => ((Window)sender).Activate();
}
