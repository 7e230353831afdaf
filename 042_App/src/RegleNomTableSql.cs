using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using System.Collections.Generic;

/// <summary>
/// Checks the SQL table name of a model loaded into the data warehouse: it must be non-empty, no
/// longer than the connection allows, and not used by another model of the project.
/// </summary>
internal sealed class RegleNomTableSql : RegleBase
{
	private readonly Modele _Modele;

	private readonly ConnexionBaseDeDonnee _Connexion;

	private readonly Projet _Projet;

	internal RegleNomTableSql(Modele modele, ConnexionBaseDeDonnee connexion, Projet projet, string nomTableSqlActuel)
	{
		_Modele = modele;
		_Connexion = connexion;
		_Projet = projet;
	}

	protected override void InternalVerifier()
	{
		IsRespected = true;
		Description = string.Empty;
		// Only incremental and full loads into the data warehouse are checked; any other model
		// always passes.
		if (_Modele.ChargementETL.IsIn(new EnumChargementETL[] { EnumChargementETL.Incremental, EnumChargementETL.Complet }) && _Modele.IsDestinationDW)
		{
			int tailleMax = _Connexion.GetTailleNomSQL();
			if (string.IsNullOrEmpty(_Modele.ConfigurationETL.GetNomTableSQL()))
			{
				IsRespected = false;
				Description = Traduction.rs_LeNomSQLNeDoitPasEtreVide;
			}
			else if (_Modele.ConfigurationETL.GetNomTableSQL().Length > tailleMax)
			{
				IsRespected = false;
				Description = string.Format(Traduction.rs_LeNomTableNeDoitPasDepasserXCarac, tailleMax);
			}
			// The uniqueness check is skipped when the name is empty or too long, so only one
			// message is reported.
			if (IsRespected)
			{
				List<string> nomsUtilises = _Projet.GetNomTableSQLUtilised();
				// The model's own current name is removed so that it does not count as a duplicate
				// of itself; Remove drops only one occurrence. The name is read at each check, so an
				// edit made after the rule was built is checked.
				string nomTableSql = _Modele.ConfigurationETL.GetNomTableSQL();
				nomsUtilises.Remove(nomTableSql);
				if (nomsUtilises.Contains(nomTableSql))
				{
					IsRespected = false;
					Description = Traduction.rs_LeNomSQLTableEstDejaUtilise;
				}
			}
		}
	}
}
