/*
 * Sets up the server process through one static Initialiser call. It optionally hooks a
 * last-chance handler for unhandled exceptions and marks the application as server-side. It then
 * starts the journal and fills many static factories and injectors with the creators this server
 * uses: per-product persistence clients, identity providers, licence, log and center persistence,
 * query runners, ETL and project types. It finishes by wiring authentication to activity
 * journaling and session authorisation. Nothing is returned, so every effect lives in process-wide
 * static state that the rest of the server later reads.
 */
using System;
using MyData.BI.Persistance.Classe;
using MyDatabase.Data;
using MyException.FW.Classe;
using MyException.FW.Helper;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Win;
using GalroVik.RPC.Server;
using MyIdentity.BI.Configuration;
using MyIdentity.BI.DTO;
using MyIdentity.BI.CacheEnregistrement;
using MyIdentity.BI.Classe;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.Service.Cache;
using MyIdentity.BI.Service.Interface;
using MyIdentity.Server;
using MyIdentity.Server.CacheEnregistrement;
using MyIdentity.Server.MyEnum;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Service.Abstraction.Classe;
using MyIdentityProvider.Service.Abstraction.Interface;
using MyIdentityProvider.Service.Fabrique;
using MyIdentityProvider.Service.Interface;
using MyKernel.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Fabrique;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Classe;
using MyKernel.BI.Fabrique;
using MyKernel.BI.Persistance;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Interface;
using MyKernel.BI.Service.Log;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.Service.Requeteur.Fabrique;
using MyKernel.BI.Service.Requeteur.Interface;
using MyKernel.BI.Service.TaskOrWorkflow;
using MyKernel.BI.Solution;
using MyKernel.Engine;
using MyKernel.Engine.Fabrique;
using MyKernel.Engine.Moteur.Classe;
using MyMessenger.BI.Classe;
using MyMessenger.BI.Persistance.Classe;
using MyMessenger.RPC.Client;
using MyPersistanceCenter.Interface;
using MyPersistanceCenter.Interface.Classe;
using MyServer.Service;
using MyServer.Service.Classe;
using MyTableur.FW.Excel;

namespace MyServer.RPC
{
	/// <summary>
	/// Support fonctionnel : Environnement serveur
	/// </summary>
	public static class ProgramHelper
	{
		public static void Initialiser(bool isServerManager)
		{
			// The handler is attached only when isServerManager is false; in server-manager mode
			// no handler is added here.
			if (!isServerManager)
			{
#pragma warning disable CA1416 // Cette validation de l’API est not-supported sur iOS, macOS
				// The handler writes the exception to the journal, then prints a fixed notice and
				// the exception's message to the console.
				AppDomain.CurrentDomain.UnhandledException += delegate(object obj, UnhandledExceptionEventArgs evt)
				{
					Journal.EcrireException((Exception)evt.ExceptionObject);
					Console.WriteLine(@"Une erreur fatal c'est produite, consulter le Log.");
					Console.WriteLine(ExceptionHelper.GetMessage((Exception)evt.ExceptionObject, true));
				};
#pragma warning restore CA1416
			}

			// Process-wide flag telling shared application code that it runs on the server side.
			MyKernel.BI.BI.Classe.MyApplication.IsServeur = true;

			// The journal is labelled with the MySystem product name and receives the
			// application-data folder (requested with true), the full version, git revision and
			// compile time.
			Journal.Initialiser(Editeur.GetLibelle(EnumProduit.MySystem), AppDataHelper.GetCheminAppData(true), Editeur.VersionComplete, Editeur.GitRevision, Editeur.CompileDateTime);
			AsyncHelper.Initialiser(() => AsyncHelper.Initialiser());

			// Each product is mapped to the function that creates its persistence client.
			// Restricted variants reuse the creator of their full product: MyData and
			// MyDataRestreint both get LectureEcriture, the two messaging products get Messenger,
			// and the two VelmeRex products share one creator. MyBuilder gets the read-only
			// Lecture creator.
			FabriquePersistanceMySystemClient.Add(EnumProduit.MySystem, PersistanceMySystemClientServeur.InstancierServeur);
			FabriquePersistanceMySystemClient.Add(EnumProduit.MyAdministrator, MyAdministrator.BI.Persistance.PersistanceMySystemClientAdministrator.InstancierAdministrator);
			FabriquePersistanceMySystemClient.Add(EnumProduit.MyData, PersistanceMySystemClientLectureEcriture.InstancierLectureEcriture);
			FabriquePersistanceMySystemClient.Add(EnumProduit.MyDataRestreint, PersistanceMySystemClientLectureEcriture.InstancierLectureEcriture);
			FabriquePersistanceMySystemClient.Add(EnumProduit.MyMessaging, PersistanceMySystemClientLectureMessenger.InstancierMessenger);
			FabriquePersistanceMySystemClient.Add(EnumProduit.MyMessagingRestreint, PersistanceMySystemClientLectureMessenger.InstancierMessenger);
			FabriquePersistanceMySystemClient.Add(EnumProduit.MyBuilder, PersistanceMySystemClientLecture.InstancierLecture);
			FabriquePersistanceMySystemClient.Add(EnumProduit.VelmeRex, VelmeRex.BI.Persistance.Classe.PersistanceMySystemCenterClient.InstancierLectureEcriture);
			FabriquePersistanceMySystemClient.Add(EnumProduit.VelmeRexRestreint, VelmeRex.BI.Persistance.Classe.PersistanceMySystemCenterClient.InstancierLectureEcriture);
			// Registers the four identity-provider kinds available to the server: Active
			// Directory, Azure Active Directory, Azure B2C and Aucun.
			MyActiveDirectory.FW.Classe.IdentityProviderActiveDirectory.InitialiserActiveDirectory();
			MyAzureActiveDirectory.FW.Classe.IdentityProviderAzureActiveDirectory.InitialiserAzureActiveDirectory();
			MyAzureActiveDirectory.FW.Classe.IdentityProviderAzureB2C.InitialiserAzureB2C();
			MyIdentityProvider.FW.Classe.IdentityProviderAucun.InitialiserAucun();

			// The identity-provider service factory is pointed at its own cache-backed getter.
			MyIdentityProvider.Service.Fabrique.FabriqueServiceIdentityProvider.Initialiser(MyIdentityProvider.Service.Fabrique.FabriqueServiceIdentityProvider.GetCacheServiceIdentityProvider);
			// Lambdas such as this one build a new instance each time the factory invokes them.
			// The method-group arguments on the following lines hand creation to the named getters
			// instead.
			FabriquePersistanceLicence.Initialiser(() => new PersistanceLicence());
			FabriquePersistanceLog.Initialiser(() => new PersistanceLog());
			FabriquePersistanceCenter.InitialiserServeur((configuration) => new MyPersistanceCenter.RPC.Client.PersistanceCenterClient());
			FabriquePersistanceMySystemSimple.Initialiser(PersistanceServeurAuthentifier.GetPersistanceMySystemSimple);
			FabriqueUtilisateurLicenceSimple.Initialiser(UtilisateurLicenceServeurAuthentifier.GetUtilisateurLicenceSimple);
			FabriqueTokenGraphRecuperationSimple.Initialiser(TokenGraphRecuperationServeurAuthentifier.GetTokenGraphRecuperationSimple);
			FabriqueAuthentificationSimple.Initialiser(FabriqueAuthentificationSimple.GetAuthentificationSimpleBase);
			FabriqueRequeteurExcelSimple.Initialiser(FabriqueRequeteurExcelSimple.GetRequeteurExcelSimple);
			FabriqueRequeteurWebServiceSimple.Initialiser(FabriqueRequeteurWebServiceSimple.GetRequeteurWebServiceSimple);
			FabriqueRequeteurTexteSimple.Initialiser(FabriqueRequeteurTexteSimple.GetRequeteurTexteSimple);
			FabriqueETLSimple.Initialiser(FabriqueETLSimple.GetETLSimpleBase);

			// Project factory keyed by product: only these three products get a project type, and
			// each lambda ignores its argument.
			MyCore.FW.Classe.Fabrique<EnumProduit, Projet>.Add(EnumProduit.MyAdministrator, (em) => new ProjetMyAdministrator());
			MyCore.FW.Classe.Fabrique<EnumProduit, Projet>.Add(EnumProduit.MySystem, (p) => new ProjetMySystemServeur());
			MyCore.FW.Classe.Fabrique<EnumProduit, Projet>.Add(EnumProduit.MyBuilder, (p) => new MyKernel.BI.Solution.ProjetMyBuilder());

			Impersonator.Initialiser(new MyImpersonator());
			// The dependency injector receives two callbacks: one that writes its messages to the
			// journal under TypeApplication, and one that supplies the temp folder path.
			InjecteurDependance.Initialiser((m) => Journal.EcrireMessage(EnumVariablePersistante.TypeApplication, m), () => TempHelper.GetCheminTemp());
			InjecteurPersistance.Initialiser();
			FabriqueConnecteurCoreInitialiseur.Initialiser(false);

			// Module-level injectors for the kernel, the messenger gRPC client and the builder RPC
			// client.
			MyKernel.BI.InjecteurDependanceMyKernel.Initialiser();
			MyMessenger.RPC.Client.InjecteurDependanceMyMessengerGRPC.Initialiser();
			MyBuilder.RPC.Client.InjecteurDependanceMyBuilderRpc.Initialiser();

			// Last step: authentication receives the activity-journaling callback and the session
			// registry's authorised-user lookup.
			MyIdentity.Server.Authentification.Initialiser(ServiceProjetsServeur.JournaliserActivite, SessionRegistry.GetUtilisateurAutorise);
		}
	}
}
