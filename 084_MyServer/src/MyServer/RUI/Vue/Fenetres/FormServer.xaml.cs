using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyIdentity.Server.Embedded.Service;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyServer.RUI.VueModele;

namespace MyServer.RUI.Vue.Fenetres;

/// <summary>
/// Logique d'interaction pour FormServer.xaml
/// </summary>
public sealed partial class FormServer
{
	#region Fields

	private readonly ServerVM _serverVM;
	private readonly Paragraph _paraLog;

	#endregion

	#region Constructeurs

	public FormServer(ServerVM serverVM)
	{
		_serverVM = serverVM;
		InitializeComponent();

		ContentRendered += FormServer_ContentRendered;
		InitialiserBoutonOutils();

		serverList.Items.Add(_serverVM);

		Activated += FormServer_Activated;

		var para = new Paragraph { LineHeight = 20 };
		_paraLog = para;
		logBox.Document.Blocks.Clear();
		logBox.Document.Blocks.Add(_paraLog);

		// The journal's Add events append lines to the log paragraph, and a Reset clears it. The
		// handler is the overload of FormServer_ContentRendered that takes collection-change
		// arguments.
		_serverVM.GetJournalItems().CollectionChanged += FormServer_ContentRendered;
	}

	#endregion

	#region Propriétés

	///<inheritdoc/>
	public override string NomUniquePourSizeForm => "EBE20216-8FBD-4BBD-BCDD-E64389BB8E23";

	#endregion

	#region Evénements

	/// <summary>
	/// Verification nouvelle version
	/// </summary>
	/// <param name="e"></param>
	/// <param name="args"></param>
	private void FormServer_ContentRendered(object e, EventArgs args)
	{
		if (GalroVik.FW.Diagnostics.Diagnostics.IsActif)
			new FormDiagnostics(new DiagnosticsVM()).Show();

		// The update check runs on a pool thread so the window can finish rendering first.
		Task.Run(VerifierMiseAJourGestionnaireDeMiseAJour);
	}

	void FormServer_ContentRendered(object e, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
	{
		switch (args.Action)
		{
			case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
				foreach (var l in args.NewItems.OfType<TimedViewModel>())
				{
					// A break goes before every entry but the first, so the log neither starts nor
					// ends with an empty line.
					if (_paraLog.Inlines.Any())
						_paraLog.Inlines.Add(new LineBreak());
					var dateMessage = new Run($"{l.GetDate().ToShortDateString()} {l.GetDate().ToLongTimeString()}") { Foreground = GalroVik.RUI.Vue.Resources.Couleurs.GrisBA };
					var messageLog = new Run($"{l.GetStringMessage()}");
					_paraLog.Inlines.Add(dateMessage);
					_paraLog.Inlines.Add(messageLog);
				}
				break;

			case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
				_paraLog.Inlines.Clear();
				break;
			case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
				break;

			default:
				// Any action not handled above reaches this throw. Every
				// NotifyCollectionChangedAction value has its own case, so this is reached only by
				// an undefined value.
				throw new ArgumentOutOfRangeException();
			case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
				break;
			case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
				break;
		}
	}


	/// <inheritdoc />
	protected override void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
	{
		// If validation fails, the user chooses between closing anyway (Yes) and staying on the
		// form (No). The service is disconnected only once the close goes ahead.
		var result = _serverVM.IsValide();
		if (!result.IsOperationReussie
		 && Prompt.ShowMessage(result.MessageErreur, GalroVik.FW.MyEnum.EnumCustomDialogIcons.Information, GalroVik.FW.MyEnum.EnumBoutonsDialog.YesNo)
			 == GalroVik.FW.MyEnum.EnumDialogResult.No)
		{
			e.Cancel = true;
			return;
		}

		_serverVM.DeconnecterDuService();
		base.OnClosing(sender, e);
	}

	private void FormServer_Activated(object e, EventArgs args)
	{
		DataContext = _serverVM;
	}

	private void BtConfigurationEnCours_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			_serverVM.Toasters.AddToaster("Tentative de connexion à la base de données...", "Tentative de connexion à la base de données...");

			// This opens the connection through the ODBC data source name, with no other
			// connection string. Any failure, including a missing DSN, is reported by the catch
			// below.
			using var cnx = new System.Data.Odbc.OdbcConnection("dsn=MyGestion");
			cnx.Open();

			Prompt.ShowInformation("Connexion réussie");
		}
		catch (Exception ex)
		{
			Prompt.ShowException(ex);
		}
	}

	private void OuvrirDossierAppData_OnClick(object sender, RoutedEventArgs e)
	{
		ProcessHelper.Start(AppDataHelper.GetCheminAppData(), string.Empty);
	}

	private void LogTextBoxChanged(object sender, TextChangedEventArgs e)
	{
		(sender as RichTextBox)?.ScrollToEnd();
	}

	private void BtOutilsConfigurationBd_OnClick(object sender, RoutedEventArgs e)
	{
		var button = (Button)sender;
		// The menu gets the button's DataContext before opening, so that bindings inside it
		// resolve against the same object.
		button.ContextMenu.DataContext = button.DataContext;
		button.ContextMenu.IsOpen = true;
	}

	private void FormServer_KeyUp(object sender, KeyEventArgs e)
	{
		// The tools button starts collapsed and is shown only once the key sequence has been
		// completed.
		if (_Sequence.IsCompletedBy(e.Key))
		{
			toolsButton.Visibility = Visibility.Visible;
			_serverVM.ManagerVM.BandeauOscillant.EstVisible = true;
		}
	}

	private void Diagnostics_OnClick(object sender, RoutedEventArgs e)
	{
		// When the service can be stopped, its console client is passed to the diagnostics window;
		// otherwise the general diagnostics view opens.
		if (_serverVM.IsCanArreterService)
		{
			new FormDiagnostics(new ServiceConsoleDiagnosticsVM(_serverVM.GetServiceConsole())).Show();
			return;
		}

		new FormDiagnostics(new DiagnosticsVM()).Show();
	}

	private void BtMenu_OnClick(object sender, RoutedEventArgs e)
	{
		if (sender is Button button && button.ContextMenu != null)
		{
			var menu = button.ContextMenu;
			// The window's DataContext is kept only when the menu has none yet, so a context that
			// is already set is not overwritten.
			if (menu.DataContext == null)
				menu.DataContext = DataContext;
			button.ContextMenu.IsOpen = true;
		}
	}

	private void ReinitialiserMotDePasseAdministration_OnClick(object sender, RoutedEventArgs e)
	{
		try
		{
			using var persistance = FabriquePersistanceLicence.Fabriquer();
			persistance.VerifierEtatBase();
#if HORS_BUILD
			EmbeddedHelper.VerifierEtatBase();
#endif
			// The stored administration password is replaced by the encrypted form of an empty
			// string.
			persistance.SetPasswordAdministrationServeur(MyDES.Crypter(string.Empty, null));
		}
		catch (Exception ex)
		{
			Prompt.ShowRetourAvecErreur(new RetourAvecErreur(ex, false, "Impossible de réinitialiser le mot de passe d'administration du serveur."), string.Empty);
		}
	}
	#endregion

	#region Méthodes

	private void InitialiserBoutonOutils()
	{
		toolsButton.Visibility = Visibility.Collapsed;
		toolsButton.Content = "Outils";
	}

	private void VerifierMiseAJourGestionnaireDeMiseAJour()
	{
		MyKernel.RUI.Helper.UpdaterManagerRUIHelper.VerifierNouvelleVersion(_serverVM.ManagerVM.BandeauOscillant);
	}

	#endregion
}
