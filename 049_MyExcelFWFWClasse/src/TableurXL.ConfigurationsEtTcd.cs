/*
 * Writes configuration strings into the workbook's custom document properties and builds or
 * rebinds pivot tables. SetConfigurations first deletes earlier configuration properties, then
 * stores each string in pieces cut by StringHelper.DecouperString at 255, and finally stores the
 * list of piece keys under numbered parameter keys. CreerTCD always makes a new pivot cache from
 * the source zone. It then either builds a pivot table, orienting and configuring its fields and
 * layout before adding slicers, or points an existing pivot table on the active sheet at that
 * cache.
 */
using Microsoft.Office.Core;
using Microsoft.VisualBasic;
using MyCore.FW.Helper;
using MyCore.FW.Static;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;
using MyExcel.FW.FW.Helper;
using MyExcel.FW.Win.FW.Helper;
using GalroVik.FW.Interface;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Enum;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.Interface;
using Excel = Microsoft.Office.Interop.Excel;

namespace MyExcel.FW.FW.Classe
{
	public sealed partial class TableurXL : TableurBase
	{
		#region CONFIGURATIONS
		public override RetourAvecErreur SetConfigurations(List<string> configurations)
		{
			dynamic customDocumentProperties = workbook.CustomDocumentProperties;

			#region SUPPRESSION
			// The old keys are read before anything is deleted, because they name the properties
			// to remove; this step sits outside the try, so failures here return or throw before
			// any write.
			RetourAvecErreur<List<string>> retourApercu = ReadConfigurationKeys();
			if (!retourApercu.IsOperationReussie)
				return retourApercu.ToRetourAvecErreur();

			// Matches are gathered first and deleted afterwards, so the property collection is not
			// changed while it is being enumerated.
			var aSupprimer = new List<dynamic>();
			foreach (dynamic item in customDocumentProperties)
			{
				if (item.Name.StartsWith(HkCst.KEY_PARAMETRETABLEUR) || retourApercu.Retour.Any(c => item.Name == c))
				{
					aSupprimer.Add(item);
				}
			}
			foreach (dynamic item in aSupprimer)
				item.Delete();
			#endregion /SUPPRESSION

			#region ENREGISTRER
			try
			{
				var resultat = new List<string>();

				for (int i = 0; i < configurations.Count; i++)
				{
					List<string> listeConfig = StringHelper.DecouperString(configurations[i], 255).ToList();

					for (int c = 0; c < listeConfig.Count; c++)
					{
						string kConfig;

						// Example: a single-piece string at position 2 gets KEY_CONFIGTABLEUR +
						// "2"; a three-piece string at position 2 gets that key plus
						// SEPARATEUR_CONFIG and "0", "1" and "2".
						if (listeConfig.Count == 1)
							kConfig = HkCst.KEY_CONFIGTABLEUR + i.ToString();
						else
							kConfig = HkCst.KEY_CONFIGTABLEUR + i.ToString() + HkCst.SEPARATEUR_CONFIG + c.ToString();

						resultat.Add(kConfig);
						customDocumentProperties.Add(Name: kConfig, LinkToContent: false, Type: MsoDocProperties.msoPropertyTypeString, Value: listeConfig[c]);
					}
				}

				// With no configurations, no parameter property is written, so the deletion above
				// leaves the workbook without any configuration keys.
				if (resultat.Any())
				{
					// The joined key names are themselves cut and stored as KEY_PARAMETRETABLEUR +
					// "0", + "1" and so on, in order.
					List<string> listeConfig = StringHelper.DecouperString(String.Join(HkCst.SEPARATEUR_KEY_CONFIG, resultat), 255).ToList();
					for (int g = 0; g < listeConfig.Count; g++)
						customDocumentProperties.Add(Name: HkCst.KEY_PARAMETRETABLEUR + g.ToString(), LinkToContent: false, Type: MsoDocProperties.msoPropertyTypeString, Value: listeConfig[g]);
				}

				return RetourAvecErreur.OperationReussie;
			}
			catch (Exception ex)
			{
				return new RetourAvecErreur(ex);
			}
			#endregion /ENREGISTRER
		}

		#endregion /CONFIGURATIONS

		#region CREER TCD
		public override void CreerTCD(ITableauCroiseDynamique tblCroiseDynamique, bool isCreerTcd)
		{
			Excel.PivotCaches caches = workbook.PivotCaches();
			Excel.PivotCache cache = caches.Create(SourceType: Excel.XlPivotTableSourceType.xlDatabase, SourceData: tblCroiseDynamique.ZoneSource, Version: Excel.XlPivotTableVersionList.xlPivotTableVersion14);
			// Only the caches collection is released; the cache stays in use to create or rebind
			// the pivot table below.
			ReleaseComObject(ref caches);

			if (isCreerTcd)
			{
				Excel.PivotTable tcd = cache.CreatePivotTable(TableDestination: tblCroiseDynamique.CelluleDestination.Adresse.GetAdresseRC(), TableName: tblCroiseDynamique.Nom, ReadData: Type.Missing, DefaultVersion: Type.Missing);

				if (tblCroiseDynamique.IsTableauCroise)
				{
					// This is the 1-based PivotFields position, shared by reference with
					// OrientPivotFields; row fields, then column fields, then indicators are
					// assumed to follow that field order.
					int index = 1;

					foreach (var item in tblCroiseDynamique.ChampsLigne.EnumererAvecIndex(0))
					{
						OrientPivotFields(tcd, item, true, ref index);
					}

					foreach (var item in tblCroiseDynamique.ChampsColonne.EnumererAvecIndex(0))
					{
						OrientPivotFields(tcd, item, false, ref index);
					}

					foreach (IChampTcd champ in tblCroiseDynamique.ChampsIndicateur)
					{
						if (champ.IsVisible)
						{
							Excel.PivotField pivotField = tcd.PivotFields(index++);
							pivotField.Orientation = Excel.XlPivotFieldOrientation.xlDataField;
							ReleaseComObject(ref pivotField);
						}
						else
							index++;
					}

					Excel.PivotFields rowFields = tcd.get_RowFields();
					int i_rCount = rowFields.Count;
					for (int ir = 1; ir <= i_rCount; ir++)
					{
						ConfigurePivotField(tcd, tblCroiseDynamique, (Excel.PivotField)rowFields.Item(ir));
					}

					ReleaseComObject(ref rowFields);

					Excel.PivotFields columnFields = tcd.get_ColumnFields();
					int i_cCount = columnFields.Count;
					for (int ic = 1; ic <= i_cCount; ic++)
					{
						ConfigurePivotField(tcd, tblCroiseDynamique, (Excel.PivotField)columnFields.Item(ic));
					}

					ReleaseComObject(ref columnFields);

					Excel.PivotFields dataFields = tcd.get_DataFields();
					int i_dCount = dataFields.Count;
					for (int id = 1; id <= i_dCount; id++)
					{
						ConfigurePivotField(tcd, tblCroiseDynamique, dataFields, index, id);
					}

					ReleaseComObject(ref dataFields);

					tcd.RowAxisLayout(Layout: tblCroiseDynamique.IsLibelleDimension ? Excel.XlLayoutRowType.xlOutlineRow : Excel.XlLayoutRowType.xlCompactRow);
					tcd.SubtotalLocation(Location: GetSubtotalLocation(tblCroiseDynamique.IsSousTotauxHaut));

					// The data pivot field is only placed when at least two indicators are
					// visible.
					if (tblCroiseDynamique.ChampsIndicateur.Count(c => c.IsVisible) > 1)
					{
						tcd.DataPivotField.Orientation = tblCroiseDynamique.IsIndicateurEnLigne ? Excel.XlPivotFieldOrientation.xlRowField : Excel.XlPivotFieldOrientation.xlColumnField;
						tcd.DataPivotField.Position = ComputeOffset(tblCroiseDynamique.IsIndicateurEnLigne, tblCroiseDynamique.IsIndicateurEnAmont, tblCroiseDynamique.ChampsLigne.Count(c => c.IsVisible), tblCroiseDynamique.ChampsColonne.Count(c => c.IsVisible));
					}

					tcd.ColumnGrand = tblCroiseDynamique.IsTotauxLigne;
					tcd.RowGrand = tblCroiseDynamique.IsTotauxColonne;
				}

				AddSlicers(tblCroiseDynamique, tcd);
			}
			else
			{
				// The pivot table named Nom must already exist on the active sheet; it is not
				// created here.
				Excel.PivotTables pivotTables = ((Excel.Worksheet)workbook.ActiveSheet).PivotTables();
				pivotTables.Item(tblCroiseDynamique.Nom).ChangePivotCache(cache);
			}
		}
		#endregion /CREER TCD
	}
}
