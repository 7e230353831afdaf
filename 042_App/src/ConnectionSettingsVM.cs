/*
 * Holds the editable settings of a database connection: the constructor copies the bound
 * ConnexionBaseDeDonnee's alias flag, SQL syntax entries and field/table case into local state,
 * then builds the choice lists the view binds to. Selections are stored as plain values and mapped
 * back to list items in the getters, and setters raise change notifications with property names
 * computed once by reflection. The join type choice is the exception: it is read from and written
 * to the parameter returned by ObtenirParametreTypeJointure instead of a field.
 */
using App.Views;
using MyData.RUI.Resources;
using GalroVik.RUI.Dialog;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Extension;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service.Rest;
using MyKernel.RUI.VueModele;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;

internal partial class ConnectionSettingsVM : VueModeleBaseDC
{											
	#region Fields

	/// <summary>
	/// Computed once per type from the property expression, so the name passed to OnPropertyChanged
	/// follows a rename of IsAliasChamp.
	/// </summary>
	private static readonly string NomIsAliasChamp = MyCore.FW.Helper.ReflexionHelper<ConnectionSettingsVM>.GetNomMembreAvecAjout(e => e.IsAliasChamp);
	private readonly ConnexionEditorVM GenericConstruction;
	private readonly List<string> _FormatDates;
	private readonly ObservableCollection<NommableValeurVM<EnumTypeJointure>> _TypeJointures;
	private readonly ObservableCollection<MyTypedItemVM<EnumSyntaxeSQL>> _SyntaxeSQL;
	private static readonly string NomPropSelectedCasse = MyCore.FW.Helper.ReflexionHelper<ConnectionSettingsVM>.GetNomMembreAvecAjout(e => e.SelectedCasseChampsTables);
	private static readonly string NomPropSelectedTypeJointures = MyCore.FW.Helper.ReflexionHelper<ConnectionSettingsVM>.GetNomMembreAvecAjout(e => e.SelectedTypeJointures);
	private bool _IsAliasChamp;
	private readonly ObservableCollection<NommableValeurVM<EnumCasseTablesChamps>> _CasseChampsTables;
	private EnumCasseTablesChamps _CasseChampsTables2;
	private ICommand _ReinitSyntaxeCommand;

	#endregion

	#region Constructeurs

	internal ConnectionSettingsVM(ConnexionEditorVM e, ConnexionItemVM vueModeleBase)
	{
		GenericConstruction = e;
		// Each read of ObjetBinded is cast to ConnexionBaseDeDonnee, so any other bound type
		// throws InvalidCastException here.
		_IsAliasChamp = ((ConnexionBaseDeDonnee)vueModeleBase.ObjetBinded).IsAliasChamp;
		// The items go into a new collection, so adding or removing items in it leaves the
		// connection's SyntaxeSQL untouched.
		_SyntaxeSQL = new ObservableCollection<MyTypedItemVM<EnumSyntaxeSQL>>(((ConnexionBaseDeDonnee)vueModeleBase.ObjetBinded).SyntaxeSQL
			.Select(ee => new MyTypedItemVM<EnumSyntaxeSQL>(ee.Key, ee.Value)));
		// Runs only after _SyntaxeSQL is assigned, so the reset sees a created collection when the
		// connection has no syntax entries.
		if (!((ConnexionBaseDeDonnee)vueModeleBase.ObjetBinded).SyntaxeSQL.Any())
		{
			ReinitialiserSyntaxeTypage();
		}

		// One item per enum value, with the value's ToString as its label.
		_CasseChampsTables = new ObservableCollection<NommableValeurVM<EnumCasseTablesChamps>>(GalroVik.FW.Helper.EnumHelper.GetValeurs<EnumCasseTablesChamps>().Select(e => new NommableValeurVM<EnumCasseTablesChamps>(e, c => c.ToString())));
		_CasseChampsTables2 = ((ConnexionBaseDeDonnee)vueModeleBase.ObjetBinded).CasseChampsTables;
		// Fixed list of four date format names.
		_FormatDates = ["SQL92", "Oracle", "MSExcel", "UI"];
		_TypeJointures = new ObservableCollection<NommableValeurVM<EnumTypeJointure>>()
		{

		};
		// The collection is created empty, so every join type item comes from this call.
		InitialiserTypeJointure();
	}

	#endregion

	#region Properties
	public List<string> FormatDates
	{
		get
		{
			return _FormatDates;
		}
	}
	public ObservableCollection<NommableValeurVM<EnumTypeJointure>> TypeJointures
	{
		get
		{
			return this._TypeJointures;
		}
	}
	public ObservableCollection<MyTypedItemVM<EnumSyntaxeSQL>> SyntaxeSQL
	{
		get
		{
			return _SyntaxeSQL;
		}
	}

	public bool IsAliasChamp
	{
		get
		{
			return this._IsAliasChamp;
		}
		set
		{
			_IsAliasChamp = value;
			// Raised on every set, even when the value is unchanged.
			OnPropertyChanged(NomIsAliasChamp);
		}
	}

	public ObservableCollection<NommableValeurVM<EnumCasseTablesChamps>> CasseChampsTables
	{
		get
		{
			return _CasseChampsTables;
		}
	}
	public NommableValeurVM<EnumCasseTablesChamps> SelectedCasseChampsTables
	{
		get
		{
			// Returns null when no item holds the stored value.
			return CasseChampsTables.FirstOrDefault(e => e.Valeur == _CasseChampsTables2);
		}
		set
		{
			// Only the enum value is kept; the getter finds the matching item again.
			_CasseChampsTables2 = value.Valeur;
			OnPropertyChanged(NomPropSelectedCasse);
		}
	}
	public NommableValeurVM<EnumTypeJointure> SelectedTypeJointures
	{
		get
		{
			// The first item for which EstTypeJointureSelectionnee returns true, or null if none
			// does.
			return TypeJointures.FirstOrDefault(EstTypeJointureSelectionnee);
		}
		set
		{
			// Stored as the enum's name text, so the getter has to compare against a string.
			ObtenirParametreTypeJointure().Valeur = value.Valeur.ToString();
			OnPropertyChanged(NomPropSelectedTypeJointures);
		}
	}
	#endregion

	#region Methodes

	public ICommand ReinitSyntaxeCommand
	{
		get
		{
			// Created on first access, then the same instance is returned.
			return _ReinitSyntaxeCommand ??= new DelegateCommand(ExecuterReinitSyntaxe);
		}
	}
	#endregion
}
