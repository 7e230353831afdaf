using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.Commun;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele.Interface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace GalroVik.RUI.Vue;

/// <summary>
/// Tracks open windows by view model, remembers per-type close positions and per-name saved sizes;
/// all state is static and touched only from the UI thread.
/// </summary>
public static class WindowManager
{
	/// <summary>
	/// Keyed by view model, so one view model maps to at most one window; a second ShowWindow with
	/// the same view model replaces the earlier entry.
	/// </summary>
	private static readonly Dictionary<IVueModeleBaseDC, (Window window, bool isShowDialog)> _fenetresOuvertes = new();
	private static readonly List<PositionFenetre> _positionsFenetres = new();
	private static readonly Dictionary<string, ProprieteFenetre> _proprietesFenetres;

	static WindowManager()
	{
		_proprietesFenetres = new Dictionary<string, ProprieteFenetre>();
	}

	/// <summary>
	/// Returns the dialog result for modal windows (true only when DialogResult is true) and always
	/// true for modeless ones.
	/// </summary>
	public static bool ShowWindow(Window window, IVueModeleBaseDC datacontext = null!, bool isDefinirOwnerFenetreSecondaire800X600 = true, bool isShowDialog = true)
	{
		// ========================================
		// Cursor Wait
		// ========================================
		WindowHelper.SetCursorWait();
		// Handlers are attached before showing so they fire for this window; each handler detaches
		// itself to avoid leaking the window.
		window.Closed += OnWindowClosed;
		window.ContentRendered += OnWindowContentRendered;

		// ========================================
		// Datacontext
		// ========================================
		if (datacontext is not null)
		{
			_fenetresOuvertes[datacontext] = (window, isShowDialog);
		}

		// ========================================
		// Taille de fenêtre
		// ========================================
		CalculProprieteFenetre(window, isDefinirOwnerFenetreSecondaire800X600);

		// ========================================
		// Afficher
		// ========================================
		if (isShowDialog)
		{
			// Modal path: an exception thrown while the dialog runs is logged and shown instead of
			// ending the application, unless the failing window is the main window.
			try
			{
				window.Closing += OnWindowClosingDialog;
				var resultat = window.ShowDialog();
				return resultat is true;
			}
			catch (Exception ex)
			{
				Journal.EcrireException(ex);
				Prompt.ShowException(ex, true, MyTranslation.FW.Traduction.rs_IncidentSurvenu + Environment.NewLine + MyTranslation.FW.Traduction.rs_EnregistrerTravail);

				// Si c'est la mainwindow qui a générée l'erreur
				if (Equals(Application.Current.MainWindow, window))
				{
					// On laisse l'application se fermer
					return false;
				}

				if (datacontext is not null)
				{
					// Passes isShowDialog false so no DialogResult is set on a window whose dialog
					// loop has already ended.
					CloseWindow(datacontext, false, false);
				}

				return false;
			}
		}
		else
		{
			window.Closing += OnWindowClosingShow;
			window.Show();
			return true;
		}
	}

	/// <summary>
	/// Restores saved size for resizable named windows and chooses owner and startup location; must
	/// run before Show or ShowDialog, since the owner and startup location only take effect then.
	/// </summary>
	public static void CalculProprieteFenetre(Window window, bool isDefinirOwnerFenetreSecondaire800X600)
	{
		ProprieteFenetre? savedIniWindowDim = null;
		bool isWindowMainWindow = Equals(Application.Current.MainWindow, window);

		// Fenêtres à assurer les positionnements et tailles (800x600)
		if (window.ResizeMode.IsIn(ResizeMode.CanResize, ResizeMode.CanResizeWithGrip))
		{
			// Si la fenêtre a un nom unique pour la sauvegarde de taille/position
			if (window is IMyWindow windowMy)
			{
				string defaultSizeNomFormUnique = windowMy.NomUniquePourSizeForm;

				// Si il n'y a pas de sauvegarde antérieur pour enregistrer et restituer les dimensions
				if (!_proprietesFenetres.TryGetValue(defaultSizeNomFormUnique, out savedIniWindowDim))
				{
					// First use of this name in the session: build the entry once and cache it, so
					// later windows with the same name reuse the saved size.
					savedIniWindowDim = ProprieteFenetre.Load(defaultSizeNomFormUnique);
					_proprietesFenetres.Add(defaultSizeNomFormUnique, savedIniWindowDim);
				}

				// The main window, or a window not owned by it, shows in the taskbar; secondary
				// owned windows use the other restore path.
				if (isWindowMainWindow || !isDefinirOwnerFenetreSecondaire800X600)
				{
					savedIniWindowDim?.ApplyTo(windowMy);
					window.ShowInTaskbar = true;
				}
				else
				{
					savedIniWindowDim?.ApplySizeTo(windowMy);
				}

				ProprieteFenetre.KeepOnScreen(window);
			}
		}


		// Assurer le positionnement de la fenêtre secondaire au centre de la fenêtre principale
		// Seulement si le paramètre est vrai
		if (isDefinirOwnerFenetreSecondaire800X600 && !isWindowMainWindow)
		{
			// Si le MainWindow et prêt à se faire afficher, on va s'assurer de bien s'afficher au centre de la position de celui-ci.
			// Sinon on positionne la fenêtre secondaire au centre de l'écran
			if (Application.Current.MainWindow is { IsLoaded: true } mainWindow)
			{
				// An owner already set by the caller is kept; otherwise the last visible window is
				// used so stacked dialogs center over the topmost one.
				if (window.Owner is null)
				{
					// Si dernière fenêtre affichée => brave fenetre sinon la Main window
					window.Owner = GetLastWindow() ?? Application.Current.MainWindow;
				}

				window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
			else
			{
				// Without a loaded main window, CenterOwner would have nothing to center on, so
				// the screen is used.
				window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}
		}
		// Si la fenêtre principale n'a pas de dimensions sauvegardées
		else if (savedIniWindowDim is null && isWindowMainWindow)
		{
			// fenêtres à assurer la position centrale de l'écran
			window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}
	}

	private static Window? GetLastWindow()
	{
		return Application.Current.Windows.Cast<Window>().LastOrDefault(w => w.IsVisible) ?? null;
	}

	/// <summary>
	/// Saves size on the first Closing only; the handler detaches itself, so a Closing that is
	/// later cancelled is not saved again.
	/// </summary>
	private static void OnWindowClosingDialog(object? sender, CancelEventArgs e)
	{
		if (sender is Window window)
		{
			window.Closing -= OnWindowClosingDialog;
		}

		if (sender is IMyWindow windowMy)
		{
			SauvegarderProprietesFenetre(windowMy);
		}
	}

	/// <summary>
	///     Méthode assurant la sauvegarde des proriétés de dimensions (800X600) d'une fenêtre secondaire si elle a un nom
	///     unique.
	/// </summary>
	/// <param name="window"></param>
	private static void SauvegarderProprietesFenetre(IMyWindow window)
	{
		if (window.ResizeMode.IsIn(ResizeMode.CanResize, ResizeMode.CanResizeWithGrip))
		{
			ProprieteFenetre ini = new ProprieteFenetre(window);
			ini.Save(window);

			// Sauvegarder les dimensions de la fenêtre en cours
			// Va réécrire par dessus si les dimensions visible change.
			_proprietesFenetres[window.NomUniquePourSizeForm] = ini;
		}
	}


	/// <summary>
	/// Clears the wait cursor set in ShowWindow once the window has drawn, then moves it to the
	/// last position remembered for its type.
	/// </summary>
	private static void OnWindowContentRendered(object? sender, EventArgs e)
	{
		WindowHelper.SetCursorNull();

		if (sender is Window window)
		{
			window.ContentRendered -= OnWindowContentRendered;

			// Trouver la dernière position mémorisée pour une fenêtre de même type
			var frere = _positionsFenetres.FirstOrDefault(r => window.GetType() == r.EstDeCeType());

			// S'il existe, on reprend sa position
			// Sinon on garde la position souhaitée
			if (frere.EstDeCeType() != default(PositionFenetre).EstDeCeType())
			{
				window.Left = frere.GetLeft();
				window.Top = frere.GetTop();
			}
		}
	}

	/// <summary>
	/// Only modeless windows record a position, and only one per window type: the latest close
	/// wins.
	/// </summary>
	private static void OnWindowClosingShow(object? sender, CancelEventArgs e)
	{
		if (sender is Window window)
		{
			// Retirer la position mémorisée pour ce type de fenêtre
			_positionsFenetres.RemoveAll(r => r.EstDeCeType() == window.GetType());

			// Mémoriser la position de cette fenêtre pour son type
			_positionsFenetres.Add(new PositionFenetre(window.GetType(), window.Left, window.Top));

			window.Closing -= OnWindowClosingShow;
		}

		if (sender is IMyWindow windowMy)
		{
			SauvegarderProprietesFenetre(windowMy);
		}
	}

	private static void OnWindowClosed(object? sender, EventArgs e)
	{
		if (sender is Window window)
		{
			window.Closed -= OnWindowClosed;
			GarbageCollectorHelper.CollecterAsync();
		}
	}

	/// <summary>
	/// Does nothing when the view model is not registered. DialogResult throws for windows opened
	/// with Show, so that error is ignored.
	/// </summary>
	public static void CloseWindow(IVueModeleBaseDC dc, bool result, bool isShowDialog = true)
	{
		if (_fenetresOuvertes.TryGetValue(dc, out var windowValue))
		{
			Window window = windowValue.window;

			if (isShowDialog)
			{
				try
				{
					window.DialogResult = result; //Erreur si la fenêtre est afficher en mode Show
				}
				catch
				{
					// ignored
				}
			}

			window.Close();
			CleanDico(dc);
		}
	}

	/// <summary>
	/// Calls OnFermer before removing the entry, so the view model is still registered while it
	/// handles closing.
	/// </summary>
	public static void CleanDico(IVueModeleBaseDC? dc)
	{
		if (dc is not null)
		{
			dc.OnFermer();
			_fenetresOuvertes.Remove(dc);
		}

		GarbageCollectorHelper.CollecterAsync();
	}

	/// <summary>
	/// Drops entries whose window is no longer visible, so calling this also cleans up the
	/// dictionary.
	/// </summary>
	public static bool IsWindowOpened(IVueModeleBaseDC dc)
	{
		if (_fenetresOuvertes.TryGetValue(dc, out var windowValue))
		{
			var isWindowOpened = (windowValue.window).IsVisible;
			if (!isWindowOpened)
			{
				_fenetresOuvertes.Remove(dc);
			}

			return isWindowOpened;
		}

		return false;
	}

	public static void HideWindow(IVueModeleBaseDC dc)
	{
		// When the entry is missing, windowValue is default and window is null; the early return
		// keeps it from being used.
		var hasWindow = _fenetresOuvertes.TryGetValue(dc, out var windowValue);
		Window window = windowValue.window;
		if (!hasWindow)
		{
			_fenetresOuvertes.Remove(dc);
			return;
		}

		window.Hide();
	}

	public static void ShowDialogHiddenWindow(IVueModeleBaseDC dc)
	{
		var hasWindow = _fenetresOuvertes.TryGetValue(dc, out var windowValue);
		Window window = windowValue.window;
		if (!hasWindow)
		{
			_fenetresOuvertes.Remove(dc);
			return;
		}

		window.ShowDialog();
	}

	public static List<(Window window, bool isShowDialog)> WindowsOpened()
	{
		return _fenetresOuvertes.Values.ToList();
	}

	public static void MettreAuPremierPlan(IVueModeleBaseDC dc)
	{
		if (IsWindowOpened(dc))
		{
			var window = _fenetresOuvertes[dc].window;
			window.WindowState = WindowState.Normal; //Change state from minimized to normal
			window.Activate();
		}
	}
	/// <summary>
	/// Change le datacontext d'une Window.
	/// Avec le bon paramètre isShowDialog si c'est une fenêtre "modal" ou Show().
	/// Gère le Dictionnaire associant current DataContext et Window pour ce type de fenêtre.
	/// Si on garde les fenêtre modale juste en changeant le dataContext dans le dico de la fenêtre,
	/// l'application va faire référence à une fenêtre modale fermée (sur l'ancien DataContext)
	/// </summary>
	/// <param name="window"></param>
	/// <param name="newDataContext"></param>
	/// <param name="isShowDialog"></param>
	public static void ChangerDataContextWindow(Window window, IVueModeleBaseDC? newDataContext, bool isShowDialog = false)
	{
		// Il s'il y a déjà une window de ce type on le retire du dictionnaire de contrôle des fenetres en cours
		if (_fenetresOuvertes.Values.Any(r => ReferenceEquals(r.window, window)))
		{
			IVueModeleBaseDC? current = _fenetresOuvertes.Values.First(r => ReferenceEquals(r.window, window))
				.window.DataContext as IVueModeleBaseDC;
			if (current is not null && _fenetresOuvertes.ContainsKey(current))
			{
				_fenetresOuvertes.Remove(current);
			}
		}

		if (newDataContext is not null)
		{
			// Ajout de la window et de son datacontext
			_fenetresOuvertes.Add(newDataContext, (window, isShowDialog));
		}
		// Ref de ce datacontext et de la window
		window.DataContext = newDataContext;
	}

	public static void FermerFenetresSecondaires()
	{
		// Iterates over a copy because CloseWindow removes entries from the dictionary.
		foreach (KeyValuePair<IVueModeleBaseDC, (Window window, bool isShowDialog)> item in _fenetresOuvertes.ToList())
		{
			if (!Equals(Application.Current.MainWindow, item.Value.window))
			{
				CloseWindow(item.Key, false);
			}
		}

		Prompt.FermerFenetresSeondaires();
	}

	/// <summary>
	/// Last close position of a window type, used to place the next window of that type.
	/// </summary>
	private readonly struct PositionFenetre
	{
		private readonly Type _type;
		private readonly double _left;
		private readonly double _top;

		public PositionFenetre(Type type, double left, double top)
		{
			_type = type;
			_left = left;
			_top = top;
		}

		public Type EstDeCeType() => _type;
		public double GetLeft() => _left;
		public double GetTop() => _top;
	}
}
