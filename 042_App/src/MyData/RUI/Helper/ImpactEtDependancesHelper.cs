/*
 * Turns an impact or dependency summary category into its translated display label. Each of the
 * twelve handled categories maps to one resource string in the translation table.
 */
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW;

namespace MyData.RUI.Helper;

public static class ImpactEtDependancesHelper
{
    /// <summary>
    /// This is an extension method, so callers write categorie.Traduction().
    /// </summary>
    public static string Traduction(this EnumImpactEtDependanceTypeItemResume categorie)
	{
		// Starts as null, and only the default branch leaves it null.
		string result = default(string);
		switch (categorie)
		{
		case EnumImpactEtDependanceTypeItemResume.ImpactTableauxDeBord:
			result = MyTranslation.FW.Traduction.rs_TableauxDeBord;
			break;
		case EnumImpactEtDependanceTypeItemResume.ImpactDiffusions:
			result = MyTranslation.FW.Traduction.rs_Diffusions;
			break;
		case EnumImpactEtDependanceTypeItemResume.ImpactClasseurs:
			result = MyTranslation.FW.Traduction.rs_Classeurs;
			break;
		case EnumImpactEtDependanceTypeItemResume.ImpactModeles:
			result = MyTranslation.FW.Traduction.rs_Modeles;
			break;
		case EnumImpactEtDependanceTypeItemResume.ImpactChamps:
			result = MyTranslation.FW.Traduction.rs_Champs;
			break;
		case EnumImpactEtDependanceTypeItemResume.ImpactFiltres:
			result = MyTranslation.FW.Traduction.rs_Filtres;
			break;
		case EnumImpactEtDependanceTypeItemResume.ImpactJointures:
			result = MyTranslation.FW.Traduction.rs_Jointures;
			break;
		case EnumImpactEtDependanceTypeItemResume.ImpactProprietaires:
			result = MyTranslation.FW.Traduction.rs_Proprietaires;
			break;
		case EnumImpactEtDependanceTypeItemResume.ImpactLecteurs:
			result = MyTranslation.FW.Traduction.rs_Lecteurs;
			break;
		case EnumImpactEtDependanceTypeItemResume.DependDeModelesSources:
			result = MyTranslation.FW.Traduction.rs_ModelesSources;
			break;
		case EnumImpactEtDependanceTypeItemResume.DependDeModelesIntermediaires:
			result = MyTranslation.FW.Traduction.rs_ModelesIntermediaires;
			break;
		case EnumImpactEtDependanceTypeItemResume.FichierExterneGenere:
			result = MyTranslation.FW.Traduction.rs_Fichier;
			break;
		// Any value not listed above, such as an integer cast to the enum, is reported through
		// ErrorReporter instead of throwing. The method then returns null, so callers must handle
		// a null label.
		default:
			ErrorReporter.SignalerValeurInattendue(categorie);
			break;
		}
		return result;
	}
}
