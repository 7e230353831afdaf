/*
 * Sets up a WPF application for a given product. It hooks a handler for unhandled UI-thread
 * exceptions and loads the product's images, message box, colour and loader type. It then runs
 * InitialiserCommunCliEtRUI, which is public and can also be called on its own. That method fixes
 * the current product and registers the dependency injectors before the BI layer starts with the
 * command-line arguments.
 */
using System.Collections.Generic;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Win;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Resources;
using MyIdentity.BI;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentityProvider.Service;
using MyKernel.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RPC.Client;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Vue;
using MyKernel.RUI.Vue.Resources;

namespace MyKernel.RUI.Helper;

public static class InitialiseAppHelper
{
	public static void InitialiserWPF(EnumProduit produit, System.Windows.Application application, IEnumerable<string> args)
	{
		application.DispatcherUnhandledException += OnDispatcherUnhandledException;
		FournisseurImages.InitialiserFavicon(produit);
		FournisseurImages.InitialiserIconeProduit(produit);
		FournisseurImages.InitialiserLogoAPropos(produit);
		Prompt.Initialiser(new MyMessageBox());
		// The colour depends on shadow mode, which is read at this call, so that mode must already
		// be set when this runs.
		CouleursProduit.Initialiser(GetCouleurProduit(produit));
		LoaderFileProduit.Initialiser(GetTypeLoader(produit));
		// Marks the run as not command line before the shared setup runs.
		MyApplication.IsLigneDeCommande = false;
		InitialiserCommunCliEtRUI(produit, args);
	}

	/// <summary>
	/// Each product pair maps to its own main colour, switched to the shadow variant when shadow
	/// mode is on. MyBuilderPage and MySharePointReporting use fixed ARGB values instead of the
	/// shared palette, and any other product gets opaque grey 80,80,80.
	/// </summary>
	private static System.Drawing.Color GetCouleurProduit(EnumProduit type)
	{
		switch (type)
		{
		case EnumProduit.Data:
		case EnumProduit.MyDataDesigner:
			if (TelbeZaShadowGlobalHelper.IsModeShadow)
			{
				return CouleursHelper.ToDrawingColor(Couleurs.DataPrincipalColorShadow);
			}
			return CouleursHelper.ToDrawingColor(Couleurs.DataPrincipalColor);
		case EnumProduit.Messenger:
		case EnumProduit.MessengerRun:
			if (TelbeZaShadowGlobalHelper.IsModeShadow)
			{
				return CouleursHelper.ToDrawingColor(Couleurs.MessengerPrincipalColorShadow);
			}
			return CouleursHelper.ToDrawingColor(Couleurs.MessengerPrincipalColor);
		case EnumProduit.MyBuilderPage:
		case EnumProduit.MySharePointReporting:
			if (TelbeZaShadowGlobalHelper.IsModeShadow)
			{
				return System.Drawing.Color.FromArgb(255, 98, 72, 13);
			}
			return System.Drawing.Color.FromArgb(255, 14, 18, 61);
		case EnumProduit.Page:
			if (TelbeZaShadowGlobalHelper.IsModeShadow)
			{
				return CouleursHelper.ToDrawingColor(Couleurs.PagePrincipalColorShadow);
			}
			return CouleursHelper.ToDrawingColor(Couleurs.PagePrincipalColor);
		case EnumProduit.Builder:
			if (TelbeZaShadowGlobalHelper.IsModeShadow)
			{
				return CouleursHelper.ToDrawingColor(Couleurs.BuilderPrincipalColorShadow);
			}
			return CouleursHelper.ToDrawingColor(Couleurs.BuilderPrincipalColor);
		case EnumProduit.TelbeZa:
		case EnumProduit.MyAuditeur:
			if (TelbeZaShadowGlobalHelper.IsModeShadow)
			{
				return CouleursHelper.ToDrawingColor(Couleurs.TelbeZaPrincipalColorShadow);
			}
			return CouleursHelper.ToDrawingColor(Couleurs.TelbeZaPrincipalColor);
		default:
			return System.Drawing.Color.FromArgb(255, 80, 80, 80);
		}
	}

	/// <summary>
	/// Products without a loader of their own fall back to the Center loader, and so does any
	/// unlisted value.
	/// </summary>
	private static EnumTypeLoader GetTypeLoader(EnumProduit type)
	{
		switch (type)
		{
		case EnumProduit.Data:
		case EnumProduit.MyDataDesigner:
			return EnumTypeLoader.Data;
		case EnumProduit.Messenger:
		case EnumProduit.MessengerRun:
			return EnumTypeLoader.Messenger;
		case EnumProduit.MyBuilderPage:
		case EnumProduit.TelbeZa:
		case EnumProduit.MySharePointReporting:
		case EnumProduit.MyAuditeur:
			return EnumTypeLoader.Center;
		case EnumProduit.Page:
			return EnumTypeLoader.Page;
		case EnumProduit.Builder:
			return EnumTypeLoader.Builder;
		default:
			return EnumTypeLoader.Center;
		}
	}

	/// <summary>
	/// Sets EditeurRUI.Produit first, then wires the async helper, the three dependency injectors
	/// and the terminal-session check. InitialiserAppHelperBI runs last, with the product and the
	/// arguments.
	/// </summary>
	public static void InitialiserCommunCliEtRUI(EnumProduit produit, IEnumerable<string> args)
	{
		EditeurRUI.Produit = produit;
		MasqueAffichageVMHelper.Initialiser(TextLookup.abt(1998387091), TextLookup.abt(1998387072), TextLookup.abt(1998387192));
		AsyncHelper.Initialiser(ThreadingHelper.DoEvents);
		InjecteurDependanceMyKernel.Initialiser();
		InjecteurDependanceMyIdentityProviderService.Initialiser(null);
		InjecteurDependanceMyKernelServiceGRPC.Initialiser();
		FabriqueIsTse.Initialiser(MethodesNatives.IsTSE);
		InitialiserAppHelperBI.Initialiser(produit, args);
	}

	private static void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
	{
		// Marking the exception handled keeps the application running; the exception is then
		// written to the journal and shown to the user.
		e.Handled = true;
		Journal.EcrireException(e.Exception);
		Prompt.ShowException(e.Exception, true, null);
	}
}
