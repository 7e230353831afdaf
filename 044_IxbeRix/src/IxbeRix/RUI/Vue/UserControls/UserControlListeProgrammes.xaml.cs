/*
 * Adds and removes three optional fixed-width columns (delete, frequency, public) in the programme
 * list, driven by three boolean dependency properties that all default to false, and maps F2 to
 * the view model's rename command. Each property's change callback follows the same pattern: it
 * builds the column lazily on the first switch to true, appends it to the grid view, and records
 * its presence in a paired flag. On false it takes the column out but keeps the instance for
 * reuse. Because columns are always appended, the order on screen follows the order in which they
 * were enabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MyCore.FW.Helper;
using IxbeRix.RUI.VueModele.Interface;
using MyKernel.RUI.Vue.Composants;
using MyTranslation.FW;

namespace IxbeRix.RUI.Vue.UserControls
{
	public sealed partial class UserControlListeProgrammes
	{
		#region Fields

		/// <summary>
		/// Mirrors whether _colonneSupprimer is in the grid view's Columns, so the callback never
		/// adds it twice or removes it when absent.
		/// </summary>
		private bool _colonneSupprimerExists;
		/// <summary>
		/// Created on the first activation and kept after removal, so turning it off and on again
		/// re-adds this same instance.
		/// </summary>
		private MrGridViewColumn _colonneSupprimer;

		/// <summary>
		/// Same role as _colonneSupprimerExists, for the frequency column.
		/// </summary>
		private bool _colonneFrequenceExists;
		private MrGridViewColumn _colonneFrequence;

		/// <summary>
		/// Same role as _colonneSupprimerExists, for the public column.
		/// </summary>
		private bool _colonnePubliqueExists;
		private MrGridViewColumn _colonnePublique;

		#endregion

		#region Constructeurs

		public UserControlListeProgrammes()
		{
			InitializeComponent();
		}

		#endregion

		#region Méthodes

		private void _OnKeyDown(object sender, KeyEventArgs e)
		{
			// Any other key passes through without being marked handled.
			if (e.Key != Key.F2) return;

			// The DataContext must implement IGestionProgrammeVM, or this cast throws.
			var _viewModeleGestion = (IGestionProgrammeVM)DataContext;
			// The selected programme is the parameter for both CanExecute and Execute, so the
			// rename applies to the current selection.
			if (_viewModeleGestion.RenommerCommand.CanExecute(_viewModeleGestion.SelectedProgrammation))
			{
				_viewModeleGestion.RenommerCommand.Execute(_viewModeleGestion.SelectedProgrammation);
			}
			// F2 is consumed even when the rename cannot run, so it does not reach other handlers.
			e.Handled = true;
		}

		#endregion

		#region DependencyProperty

		#region CanSupprimerProgrammation

		/// <summary>
		/// CanSupprimerProgrammation : DependencyProperty
		/// </summary>
		public bool CanSupprimerProgrammation
		{
			get => (bool) GetValue(CanSupprimerProgrammationProperty);
			set => SetValue(CanSupprimerProgrammationProperty, value);
		}

		/// <summary>
		/// CanSupprimerProgrammationProperty : Définition de la DependencyProperty
		/// </summary>
		public static readonly DependencyProperty CanSupprimerProgrammationProperty =
			DependencyProperty.Register(ReflexionHelper<UserControlListeProgrammes>.GetNomMembreSansAjout(_ => _.CanSupprimerProgrammation),
			                            typeof(bool), typeof(UserControlListeProgrammes),
			                            new UIPropertyMetadata(false, _OnCanSupprimerProgrammationChanged));

		/// <summary>
		/// _OnCanSupprimerProgrammationChanged : Callback appelé si la valeur de la DependencyProperty CanSupprimerProgrammationProperty est modifiée
		/// </summary>
		private static void _OnCanSupprimerProgrammationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The callback is static and shared by every instance, so the sender is cast to reach
			// that instance's columns and flags.
			if (!(d is UserControlListeProgrammes p)) return;

			// Checks the flag as well as the new value, so a true value only adds the column when
			// it is absent.
			if (!p._colonneSupprimerExists && (bool) e.NewValue)
			{
				// Ajouter la colonne à la listview
				p._colonneSupprimer = p._colonneSupprimer ??
				                      new MrGridViewColumn(p._ListViewProgrammes)
				                      {
					                      CellTemplate = p.FindResource("Template_Programme_Supprimable") as DataTemplate,
					                      HeaderContainerStyle = p.FindResource("Header_Programme_Frequence") as Style,
					                      FixedWidth = 35,
					                      IsFixed = true,
				                      };
				// Added at the end of the columns; if the frequency column is on and this one is
				// then enabled, the delete column comes after it.
				p._GridView.Columns.Add(p._colonneSupprimer);
				p._colonneSupprimerExists = true;
				// Asks the list view to redraw after the column set changes.
				p._ListViewProgrammes.InvalidateVisual();
			}
			else if (p._colonneSupprimerExists && !(bool) e.NewValue)
			{
				// Supprimer la colonne de la listview
				p._GridView.Columns.Remove(p._colonneSupprimer);
				// The column object stays in _colonneSupprimer so the next activation skips
				// building it again.
				p._colonneSupprimerExists = false;
			}
		}
		#endregion

		#region FrequenceProgrammation

		/// <summary>
		/// FrequenceProgrammation : DependencyProperty
		/// </summary>
		public bool FrequenceProgrammation
		{
			get => (bool) GetValue(FrequenceProgrammationProperty);
			set => SetValue(FrequenceProgrammationProperty, value);
		}

		/// <summary>
		/// FrequenceProgrammationProperty : Définition de la DependencyProperty
		/// </summary>
		public static readonly DependencyProperty FrequenceProgrammationProperty =
			DependencyProperty.Register(ReflexionHelper<UserControlListeProgrammes>.GetNomMembreSansAjout(_ => _.FrequenceProgrammation),
			                            typeof(bool), typeof(UserControlListeProgrammes),
			                            new UIPropertyMetadata(false, _OnFrequenceProgrammationChanged));

		/// <summary>
		/// _OnFrequenceProgrammationChanged : Callback appelé si la valeur de la DependencyProperty FrequenceProgrammationProperty est modifiée
		/// </summary>
		private static void _OnFrequenceProgrammationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Same guard as in the delete-column callback.
			if (!(d is UserControlListeProgrammes p)) return;

			//Ajouter la colonne "frequence" à la liste des programmes si l'affichage des fréquences est activé
			if (!p._colonneFrequenceExists && (bool) e.NewValue)
			{
				// 190 is the fixed width here, against 35 for the delete column and 80 for the
				// public column; the header is the translated label in upper case.
				p._colonneFrequence = p._colonneFrequence ??
				                      new MrGridViewColumn(p._ListViewProgrammes)
				                      {
					                      CellTemplate = p.FindResource("Template_Programme_Frequence") as DataTemplate,
					                      HeaderContainerStyle = p.FindResource("Header_Programme_Frequence") as Style,
					                      FixedWidth = 190,
					                      IsFixed = true,
					                      Header = Traduction.rs_Frequence.ToUpper()
				                      };
				// Disabling and then re-enabling moves this column to the end, after any column
				// enabled in between.
				p._GridView.Columns.Add(p._colonneFrequence);
				p._colonneFrequenceExists = true;
				p._ListViewProgrammes.InvalidateVisual();
			}
			else if (p._colonneFrequenceExists && !(bool) e.NewValue)
			{
				// Only runs when the column is present, so Remove is never called for a column
				// that was not added.
				p._GridView.Columns.Remove(p._colonneFrequence);
				p._colonneFrequenceExists = false;
			}
		}
		#endregion

		#region PubliqueProgrammation

		/// <summary>
		/// PubliqueProgrammation : DependencyProperty
		/// </summary>
		public bool PubliqueProgrammation
		{
			get => (bool) GetValue(PubliqueProgrammationProperty);
			set => SetValue(PubliqueProgrammationProperty, value);
		}

		/// <summary>
		/// PubliqueProgrammationProperty : Définition de la DependencyProperty
		/// </summary>
		public static readonly DependencyProperty PubliqueProgrammationProperty =
			DependencyProperty.Register(ReflexionHelper<UserControlListeProgrammes>.GetNomMembreSansAjout(_ => _.PubliqueProgrammation),
			                            typeof(bool), typeof(UserControlListeProgrammes),
			                            new UIPropertyMetadata(false, _OnPubliqueProgrammationChanged));

		/// <summary>
		/// _OnPubliqueProgrammationChanged : Callback appelé si la valeur de la DependencyProperty PubliqueProgrammationProperty est modifiée
		/// </summary>
		private static void _OnPubliqueProgrammationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Same guard as in the other two callbacks.
			if (!(d is UserControlListeProgrammes p)) return;

			//Ajouter la colonne "Public" à la liste des programmes si l'affichage du caractère public est activé
			if (!p._colonnePubliqueExists && (bool) e.NewValue)
			{
				// Reuses the header container style resource of the frequency column; the cell
				// template comes from the "Template_Programme_Public" resource.
				p._colonnePublique = p._colonnePublique ??
				                     new MrGridViewColumn(p._ListViewProgrammes)
				                     {
					                     CellTemplate = p.FindResource("Template_Programme_Public") as DataTemplate,
					                     HeaderContainerStyle = p.FindResource("Header_Programme_Frequence") as Style,
					                     FixedWidth = 80,
					                     IsFixed = true,
					                     Header = Traduction.rs_ProgrammationPublique.ToUpper()
				                     };
				p._GridView.Columns.Add(p._colonnePublique);
				p._colonnePubliqueExists = true;
				p._ListViewProgrammes.InvalidateVisual();
			}
			else if (p._colonnePubliqueExists && !(bool) e.NewValue)
			{
				// Clearing the flag lets a later true value add the kept instance again.
				p._GridView.Columns.Remove(p._colonnePublique);
				p._colonnePubliqueExists = false;
			}
		}

		#endregion

		#endregion
	}
}
