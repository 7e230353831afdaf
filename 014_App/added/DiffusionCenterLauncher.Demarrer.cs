using System.Windows;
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
/// the project servers' sources.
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
        MyMessenger.RPC.Client.InjecteurDependanceMyMessengerGRPC.Initialiser();

        var managerProjetClient = new ManagerProjetClient(true, EditeurRUI.Produit);
        GalroVik.RUI.Traductions.TraductionManager.ChangerLangue(MyTranslation.FW.MyEnum.EnumLangueHelper.GetCultureInfo(managerProjetClient.ManagerLangue.LangueEnCours));

        var messengerDC = new MessengerDC(managerProjetClient);
        var formMessenger = new FormMessenger(messengerDC);
        application.MainWindow = formMessenger;
        formMessenger.Show();
    }
}
