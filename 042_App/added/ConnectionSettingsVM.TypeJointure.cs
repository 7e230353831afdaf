using System.Linq;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;

/// <summary>
/// The join syntax of the connection: one choice per join kind, kept as the kind's name in the SQL syntax's TypeJointure entry.
/// </summary>
internal partial class ConnectionSettingsVM
{
	private void InitialiserTypeJointure()
	{
		foreach (EnumTypeJointure typeJointure in GalroVik.FW.Helper.EnumHelper.GetValeurs<EnumTypeJointure>())
			_TypeJointures.Add(new NommableValeurVM<EnumTypeJointure>(typeJointure, t => t.ToString()));
	}

	private MyTypedItemVM<EnumSyntaxeSQL> ObtenirParametreTypeJointure()
	{
		MyTypedItemVM<EnumSyntaxeSQL> parametre = _SyntaxeSQL.FirstOrDefault(s => s.Clef == EnumSyntaxeSQL.TypeJointure);
		if (parametre == null)
		{
			parametre = new MyTypedItemVM<EnumSyntaxeSQL>(EnumSyntaxeSQL.TypeJointure, string.Empty);
			_SyntaxeSQL.Add(parametre);
		}
		return parametre;
	}

	private bool EstTypeJointureSelectionnee(NommableValeurVM<EnumTypeJointure> typeJointure)
	{
		return typeJointure.Valeur.ToString() == ObtenirParametreTypeJointure().Valeur;
	}
}
