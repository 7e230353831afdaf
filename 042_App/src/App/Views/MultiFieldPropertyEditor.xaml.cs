using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using MyData.RUI.VueModele;
using GalroVik.FW.Helper;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.Vue.Composants;

namespace App.Views;

internal sealed class MultiFieldPropertyEditor : UserControl, IComponentConnector
{
	private ProprieteMultiChampsVM _proprieteMultiChamps;

	internal MultiFieldPropertyEditor RootElement;

	internal TabControl MainTabControl;

	internal TextBox NomTextBox;

	internal FocusedTextBox NomSqlTextBox;

	internal ListBox AvailableFieldsListBox;

	internal ListBox SelectedFieldsListBox;

	internal ToggleButton OptionToggleButton;

	internal TextBox SearchTextBox;

	internal Button AddFieldButton;

	internal FocusedTextBox DescriptionTextBox;

	internal ComboBox TypeComboBox;

	internal ComboBox FormatComboBox;

	internal ComboBox AlignComboBox;

	internal ComboBox WidthComboBox;

	internal Button MoveUpButton;

	internal Button MoveDownButton;

	internal TextBox DefaultValueTextBox;

	internal ComboBox SecondTypeComboBox;

	internal ComboBox SecondFormatComboBox;

	internal ComboBox SecondAlignComboBox;

	internal FocusedTextBox IndexNameTextBox;

	internal Button AddIndexButton;

	internal Button RemoveIndexButton;

	internal Button IndexUpButton;

	internal Button IndexDownButton;

	internal ComboBox IndexFirstComboBox;

	internal ComboBox IndexSecondComboBox;

	internal ComboBox IndexThirdComboBox;

	internal ComboBox IndexFourthComboBox;

	internal Button ClearIndexButton;

	internal TextBox IndexValueTextBox;

	internal Button ApplyButton;

	internal Button CancelButton;

	internal TextBox FilterTextBox;

	internal Button ValidateButton;

	internal ToggleButton FilterToggleButton;

	internal ControlEditColorationSyntaxique SyntaxEditor;

	internal ToggleButton PreviewToggleButton;

	internal Button ExecuteButton;

	internal TextBox FirstNoteTextBox;

	internal TextBox SecondNoteTextBox;

	internal ComboBox SourceComboBox;

	internal ComboBox TargetComboBox;

	internal TextBox OrderTextBox;

	internal ToggleButton ExpandToggleButton;

	private bool _contentLoaded;

	public MultiFieldPropertyEditor()
	{
		InitializeComponent();
		base.DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
	}

	private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
	{
		if (base.DataContext is ConstructionModeleVM constructionModeleVM)
		{
			if (_proprieteMultiChamps != null)
			{
				_proprieteMultiChamps.PreviewSelectionChanged -= OnPreviewSelectionChanged;
			}
			_proprieteMultiChamps = constructionModeleVM.ProprieteMultiChamps;
			if (_proprieteMultiChamps != null)
			{
				_proprieteMultiChamps.PreviewSelectionChanged += OnPreviewSelectionChanged;
			}
		}
	}

	private void OnPreviewSelectionChanged(object sender, EventArgs args)
	{
		try
		{
			if (_proprieteMultiChamps != null)
			{
				_proprieteMultiChamps.Nom = NomTextBox.Text;
				_proprieteMultiChamps.NomSQL = NomSqlTextBox.Text;
				_proprieteMultiChamps.NomIndex = IndexNameTextBox.Text;
				if (!string.IsNullOrEmpty(DescriptionTextBox.Text))
				{
					_proprieteMultiChamps.Description = DescriptionTextBox.Text;
				}
			}
		}
		catch (Exception e2)
		{
			Journal.EcrireException(e2);
		}
	}

	private void SelectedFieldsListBox_PreviewMouseDown(object sender, MouseButtonEventArgs args)
	{
		if ((sender as ListBox).SelectionMode == SelectionMode.Single && (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl)))
		{
			args.Handled = true;
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri(StringResolver.GetText(-1034680530), UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			RootElement = (MultiFieldPropertyEditor)target;
			break;
		case 2:
			MainTabControl = (TabControl)target;
			break;
		case 3:
			NomTextBox = (TextBox)target;
			break;
		case 4:
			NomSqlTextBox = (FocusedTextBox)target;
			break;
		case 5:
			AvailableFieldsListBox = (ListBox)target;
			break;
		case 6:
			SelectedFieldsListBox = (ListBox)target;
			SelectedFieldsListBox.PreviewMouseDown += new MouseButtonEventHandler(SelectedFieldsListBox_PreviewMouseDown);
			break;
		case 7:
			OptionToggleButton = (ToggleButton)target;
			break;
		case 8:
			SearchTextBox = (TextBox)target;
			break;
		case 9:
			AddFieldButton = (Button)target;
			break;
		case 10:
			DescriptionTextBox = (FocusedTextBox)target;
			break;
		case 11:
			TypeComboBox = (ComboBox)target;
			break;
		case 12:
			FormatComboBox = (ComboBox)target;
			break;
		case 13:
			AlignComboBox = (ComboBox)target;
			break;
		case 14:
			WidthComboBox = (ComboBox)target;
			break;
		case 15:
			MoveUpButton = (Button)target;
			break;
		case 16:
			MoveDownButton = (Button)target;
			break;
		case 17:
			DefaultValueTextBox = (TextBox)target;
			break;
		case 18:
			SecondTypeComboBox = (ComboBox)target;
			break;
		case 19:
			SecondFormatComboBox = (ComboBox)target;
			break;
		case 20:
			SecondAlignComboBox = (ComboBox)target;
			break;
		case 21:
			IndexNameTextBox = (FocusedTextBox)target;
			break;
		case 22:
			AddIndexButton = (Button)target;
			break;
		case 23:
			RemoveIndexButton = (Button)target;
			break;
		case 24:
			IndexUpButton = (Button)target;
			break;
		case 25:
			IndexDownButton = (Button)target;
			break;
		case 26:
			IndexFirstComboBox = (ComboBox)target;
			break;
		case 27:
			IndexSecondComboBox = (ComboBox)target;
			break;
		case 28:
			IndexThirdComboBox = (ComboBox)target;
			break;
		case 29:
			IndexFourthComboBox = (ComboBox)target;
			break;
		case 30:
			ClearIndexButton = (Button)target;
			break;
		case 31:
			IndexValueTextBox = (TextBox)target;
			break;
		case 32:
			ApplyButton = (Button)target;
			break;
		case 33:
			CancelButton = (Button)target;
			break;
		case 34:
			FilterTextBox = (TextBox)target;
			break;
		case 35:
			ValidateButton = (Button)target;
			break;
		case 36:
			FilterToggleButton = (ToggleButton)target;
			break;
		case 37:
			SyntaxEditor = (ControlEditColorationSyntaxique)target;
			break;
		case 38:
			PreviewToggleButton = (ToggleButton)target;
			break;
		case 39:
			ExecuteButton = (Button)target;
			break;
		case 40:
			FirstNoteTextBox = (TextBox)target;
			break;
		case 41:
			SecondNoteTextBox = (TextBox)target;
			break;
		case 42:
			SourceComboBox = (ComboBox)target;
			break;
		case 43:
			TargetComboBox = (ComboBox)target;
			break;
		case 44:
			OrderTextBox = (TextBox)target;
			break;
		case 45:
			ExpandToggleButton = (ToggleButton)target;
			break;
		default:
			_contentLoaded = true;
			break;
		}
	}
}
