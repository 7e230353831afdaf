using System;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Helper;
using MyKernel.RUI.VueModele;

namespace App.Views;

internal sealed class ChampsSearchTree : UserControl, IComponentConnector
{
	private static readonly string ChampsPropertyName = StringResolver.GetText(-1034682483);

	public static readonly DependencyProperty ChampsProperty = DependencyProperty.RegisterAttached(ChampsPropertyName, typeof(ObservableCollection<SelectedChampBaseVM>), typeof(ChampsSearchTree));

	private static readonly string TexteRecherchePropertyName = StringResolver.GetText(-1034682544);

	public static readonly DependencyProperty TexteRechercheProperty = DependencyProperty.RegisterAttached(TexteRecherchePropertyName, typeof(string), typeof(ChampsSearchTree));

	private static readonly string LibellePropertyName = StringResolver.GetText(-1034682555);

	public static readonly DependencyProperty LibelleProperty = DependencyProperty.RegisterAttached(LibellePropertyName, typeof(string), typeof(ChampsSearchTree));

	private static readonly string BorderThicknessTreeViewPropertyName = StringResolver.GetText(-1034682582);

	public static readonly DependencyProperty BorderThicknessTreeViewProperty = DependencyProperty.RegisterAttached(BorderThicknessTreeViewPropertyName, typeof(Thickness), typeof(ChampsSearchTree));

	private static readonly string BorderBrushTreeViewPropertyName = StringResolver.GetText(-1034682629);

	public static readonly DependencyProperty BorderBrushTreeViewProperty = DependencyProperty.RegisterAttached(BorderBrushTreeViewPropertyName, typeof(SolidColorBrush), typeof(ChampsSearchTree));

	private static readonly string MarginRecherchePropertyName = StringResolver.GetText(-1034682708);

	public static readonly DependencyProperty MarginRechercheProperty = DependencyProperty.RegisterAttached(MarginRecherchePropertyName, typeof(Thickness), typeof(ChampsSearchTree));

	private static readonly string IsAfficherIndexEtClePropertyName = StringResolver.GetText(-1034682789);

	public static readonly DependencyProperty IsAfficherIndexEtCleProperty = DependencyProperty.RegisterAttached(IsAfficherIndexEtClePropertyName, typeof(bool), typeof(ChampsSearchTree));

	private static readonly string UseAlternateItemStylePropertyName = StringResolver.GetText(-1034682826);

	public static readonly DependencyProperty UseAlternateItemStyleProperty = DependencyProperty.RegisterAttached(UseAlternateItemStylePropertyName, typeof(bool), typeof(ChampsSearchTree));

	internal ChampsSearchTree RootElement;

	internal MultipleSelectionTreeView ChampsTreeView;

	private bool _contentLoaded;

	public ObservableCollection<SelectedChampBaseVM> Champs
	{
		get
		{
			return (ObservableCollection<SelectedChampBaseVM>)GetValue(ChampsProperty);
		}
		set
		{
			SetValue(ChampsProperty, value);
		}
	}

	public string TexteRecherche
	{
		get
		{
			return (string)GetValue(TexteRechercheProperty);
		}
		set
		{
			SetValue(TexteRechercheProperty, value);
		}
	}

	public string Libelle
	{
		get
		{
			return (string)GetValue(LibelleProperty);
		}
		set
		{
			SetValue(LibelleProperty, value);
		}
	}

	public Thickness BorderThicknessTreeView
	{
		get
		{
			return (Thickness)GetValue(BorderThicknessTreeViewProperty);
		}
		set
		{
			SetValue(BorderThicknessTreeViewProperty, value);
		}
	}

	public SolidColorBrush BorderBrushTreeView
	{
		get
		{
			return (SolidColorBrush)GetValue(BorderBrushTreeViewProperty);
		}
		set
		{
			SetValue(BorderBrushTreeViewProperty, value);
		}
	}

	public Thickness MarginRecherche
	{
		get
		{
			return (Thickness)GetValue(MarginRechercheProperty);
		}
		set
		{
			SetValue(MarginRechercheProperty, value);
		}
	}

	public bool IsAfficherIndexEtCle
	{
		get
		{
			return (bool)GetValue(IsAfficherIndexEtCleProperty);
		}
		set
		{
			SetValue(IsAfficherIndexEtCleProperty, value);
		}
	}

	public bool UseAlternateItemStyle
	{
		get
		{
			return (bool)GetValue(UseAlternateItemStyleProperty);
		}
		set
		{
			SetValue(UseAlternateItemStyleProperty, value);
		}
	}

	public ChampsSearchTree()
	{
		InitializeComponent();
		base.DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
	}

	private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
	{
		Style style = FindResource(StringResolver.GetText(-1034680718)) as Style;
		Style style2 = FindResource(StringResolver.GetText(-1034680731)) as Style;
		if (UseAlternateItemStyle)
		{
			ChampsTreeView.ItemContainerStyle = style;
		}
		else
		{
			ChampsTreeView.ItemContainerStyle = style2;
		}
	}

	private void RechercheTextBox_TextChanged(object sender, TextChangedEventArgs args)
	{
		Champs.Rechercher(TexteRecherche);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri(StringResolver.GetText(-1034680815), UriKind.Relative);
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
			RootElement = (ChampsSearchTree)target;
			break;
		case 2:
			((TextBoxFiligrane)target).TextChanged += new TextChangedEventHandler(RechercheTextBox_TextChanged);
			break;
		case 3:
			ChampsTreeView = (MultipleSelectionTreeView)target;
			break;
		default:
			_contentLoaded = true;
			break;
		}
	}
}
