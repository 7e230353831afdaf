using MyDatabase.Interface.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;

/// <summary>The SQL syntax put back to the defaults of the connection kind chosen in the editor.</summary>
internal partial class ConnectionSettingsVM
{
	private void ReinitialiserSyntaxeTypage()
	{
		_SyntaxeSQL.Clear();
		foreach (var syntaxe in ParametreParDefautConnexionBdd.GetSyntaxeParDefaut(GenericConstruction.Connexion?.Valeur ?? EnumConnexion.Undefined))
			_SyntaxeSQL.Add(new MyTypedItemVM<EnumSyntaxeSQL>(syntaxe.Key, syntaxe.Value));
	}

	private void ExecuterReinitSyntaxe() => ReinitialiserSyntaxeTypage();

	/// <summary>Another connection kind chosen in the editor: the syntax takes the new kind's defaults, as the databases' parameters do.</summary>
	internal void UpdaterUserParams() => ReinitialiserSyntaxeTypage();

	/// <summary>The syntax entries and the join kind are shown again.</summary>
	internal void UpdateParamsList()
	{
		OnPropertyChanged(nameof(SyntaxeSQL));
		OnPropertyChanged(NomPropSelectedTypeJointures);
	}
}
