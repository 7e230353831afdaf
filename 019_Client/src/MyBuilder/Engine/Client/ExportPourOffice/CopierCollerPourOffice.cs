using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MyBuilder.BI.BI;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI;
using MyOffice.FW.FW;
using MyOffice.FW.FW.Classe;
using MyTableur.FW.FW;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;
using static MyBuilder.BI.BI.Classe.FabriqueReport;

namespace MyBuilder.Engine.Client.ExportPourOffice
{
	public static partial class CopierCollerPourOffice
	{
		private static string contenuPowerPoint;

		private static string contenuWord;

		/// <summary>
		/// Copies the current spreadsheet selection for the given target by storing an XML
		/// description of it, not the data. The "copy ok" message is shown from the finally block,
		/// so it appears after a copy attempt that returned or threw, but not when the connection
		/// failed or the save was refused.
		/// </summary>
		private static IRetourAvecErreur CopierSelection(IManagerReport manager, OfficeTarget cible)
		{
			RetourAvecErreurDisposable<TableurBase> retourAvecErreurDisposable = FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.Figer, true, true);
			try
			{
				if (!retourAvecErreurDisposable.IsOperationReussie)
				{
					return ((IRetourAvecErreur)retourAvecErreurDisposable).ToRetourAvecErreur();
				}
				TableurBase tableurBase = retourAvecErreurDisposable.Retour;
				// Returning success here is deliberate: a refused save is not an error, and the
				// user has already been told the copy was cancelled.
				if (!VerifierClasseurEnregistre(tableurBase, cible))
				{
					return RetourAvecErreur.OperationReussie;
				}
				try
				{
					// The workbook stays frozen while the selection is read, and the inner finally
					// always unfreezes it before the "copy ok" message is shown.
					tableurBase.Figer();
					IRetourAvecErreur result;
					if (tableurBase.IsGraphiqueSelected())
					{
						result = CopierGraphique(tableurBase, cible);
					}
					else
					{
						result = CopierPlage(tableurBase, manager, cible);
					}
					return result;
				}
				finally
				{
					tableurBase.Defiger();
					if (cible == OfficeTarget.PowerPoint)
					{
						Prompt.ShowInformation(Traduction.rs_CopiePptOkVousPouvezCollerSelectionDansPpt);
					}
					else
					{
						Prompt.ShowInformation(Traduction.rs_CopieWordOkVousPouvezCollerSelectionDansWord);
					}
				}
			}
			finally
			{
				if (retourAvecErreurDisposable != null)
				{
					((IDisposable)retourAvecErreurDisposable).Dispose();
				}
			}
		}

		/// <summary>
		/// Parses the stored description back into its parts. Returns false with empty outputs when
		/// the root name does not match the target, so Word content is never read as PowerPoint
		/// content. The flag attribute is parsed with bool.Parse, so a missing or non-boolean value
		/// throws instead of returning false.
		/// </summary>
		private static bool LireContenu(string contenu, out string cheminClasseur, out string nomFeuille, out string adresse, out bool isGraphique, OfficeTarget cible)
		{
			XDocument xDocument = XDocument.Parse(contenu);
			XName name = ((cible == OfficeTarget.PowerPoint) ? ClipboardStrings.al(1471820269) : ClipboardStrings.al(1471820262));
			if (xDocument.Root?.Name == name)
			{
				XName name2 = ClipboardStrings.al(1471820226);
				XElement xElement = xDocument.Root?.Element(name2);
				if (xElement != null)
				{
					XElement xElement2 = xElement;
					cheminClasseur = xElement2.Attribute(ClipboardStrings.al(1471820240))?.Value;
					nomFeuille = xElement2.Attribute(ClipboardStrings.al(1471820199))?.Value;
					adresse = xElement2.Attribute(ClipboardStrings.al(1471820215))?.Value;
					isGraphique = bool.Parse(xElement2.Attribute(ClipboardStrings.al(1471820161))?.Value ?? string.Empty);
					return true;
				}
			}
			cheminClasseur = string.Empty;
			nomFeuille = string.Empty;
			adresse = string.Empty;
			isGraphique = false;
			return false;
		}

		/// <summary>
		/// A path equal to the bare workbook name means the workbook has never been saved to a
		/// file. Pasting later reopens the workbook by its path, so the workbook must be saved
		/// first. Any other dialog result, such as Cancel, leaves the workbook unsaved and still
		/// returns true.
		/// </summary>
		private static bool VerifierClasseurEnregistre(TableurBase tableur, OfficeTarget cible)
		{
			try
			{
				string cheminClasseur = tableur.CheminClasseur;
				if (cheminClasseur == tableur.NomClasseur)
				{
					EnumDialogResult enumDialogResult = Prompt.ShowQuestion((cible == OfficeTarget.PowerPoint) ? Traduction.rs_SauverTableurPourCopierCollerPowerPoint : Traduction.rs_SauverTableurPourCopierCollerWord, null);
					if (enumDialogResult == EnumDialogResult.Yes)
					{
						// Both Yes and the enum's default value count as a confirmed dialog; any
						// other result cancels the copy.
						if (!Prompt.ShowSaveFileDialog(Traduction.rs_EnregistrerSous, cheminClasseur, ClipboardStrings.al(1471820130), Traduction.rs_extensionsPossibleExcel, false, out cheminClasseur).IsIn(EnumDialogResult.Yes, default(EnumDialogResult)))
						{
							Prompt.ShowInformation(Traduction.rs_CopiePptAnnuled);
							return false;
						}
						// Any existing file is deleted first so that saving under the chosen name
						// cannot stop on an overwrite conflict.
						FileHelper.SupprimerFichier(cheminClasseur);
						tableur.EnregistrerSous(cheminClasseur, EnumFormat.Normal, null);
					}
					else if (enumDialogResult == EnumDialogResult.No)
					{
						Prompt.ShowInformation(Traduction.rs_CopiePptAnnuled);
						return false;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				GalroVik.FW.Helper.Journal.EcrireException(ex);
				Prompt.ShowException(ex);
				return false;
			}
		}

		/// <summary>
		/// For a chart, only the workbook path and chart identifier are stored, together with a
		/// true graphic flag; no sheet name is written.
		/// </summary>
		private static RetourAvecErreur CopierGraphique(TableurBase tableur, OfficeTarget cible)
		{
			string path = tableur.CheminClasseur;
			string identifiantGraphiqueSelected = tableur.GetIdentifiantGraphiqueSelected();
			XName xName = ClipboardStrings.al((cible == OfficeTarget.PowerPoint) ? 1471820269 : 1471820262);
			XElement element = new XElement(xName);
			xName = ClipboardStrings.al(1471820226);
			XElement xElement = new XElement(xName);
			xElement.Add(new XAttribute(ClipboardStrings.al(1471820240), path));
			xElement.Add(new XAttribute(ClipboardStrings.al(1471820215), identifiantGraphiqueSelected));
			xElement.Add(new XAttribute(ClipboardStrings.al(1471820161), true));
			element.Add(xElement);
			if (cible == OfficeTarget.PowerPoint)
			{
				contenuPowerPoint = element.ToString();
			}
			else
			{
				contenuWord = element.ToString();
			}
			return RetourAvecErreur.OperationReussie;
		}

		/// <summary>
		/// When the selection is a single report cell, the stored address becomes the report's
		/// named zone, so a later paste takes the whole report rather than the cell. Otherwise the
		/// raw selection on the active sheet is used.
		/// </summary>
		private static IRetourAvecErreur CopierPlage(TableurBase tableur, IManagerReport manager, OfficeTarget cible)
		{
			string cheminClasseur = null;
			IMyRange rangeSelectionBasique = tableur.GetRangeSelectionBasique();
			CommentaireReader commentaireReader = new CommentaireReader();
			List<FeuilleCellule> list = tableur.GetReportRange(rangeSelectionBasique, commentaireReader);
			string text = null;
			bool flag = false;
			if (list.Count > 0)
			{
				FeuilleCellule feuilleCellule = list[0];
				if (feuilleCellule.Cellules.Count == 1)
				{
					IMyRange myRange = feuilleCellule.Cellules.First();
					string commentaire = myRange.Commentaire;
					RetourAvecErreur<ReportBuilder> retourAvecErreur = CreerFromCommentaire(commentaire, manager, string.Empty);
					if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
					{
						return retourAvecErreur;
					}
					// A report with a break (HasRupture) is rejected and nothing is stored.
					if (((ReportExecutableBase)((RetourAvecErreurBase<ReportBuilder>)retourAvecErreur).Retour).HasRupture)
					{
						return new RetourAvecErreur(isOperationReussie: false, Traduction.rs_UnReportEnRupturePeutPasEtreCopier);
					}
					// Dynamic, chart and book reports that have no zone get one here, and the
					// updated report is written back into the cell comment so the zone is kept.
					if (!((ReportExecutableBase)((RetourAvecErreurBase<ReportBuilder>)retourAvecErreur).Retour).ProprieteGenerale.HasZoneReport && ((ReportBase)((RetourAvecErreurBase<ReportBuilder>)retourAvecErreur).Retour).TypeReport.IsIn(EnumTypeReport.Dynamique, EnumTypeReport.Graphique, EnumTypeReport.Livre))
					{
						RetourAvecErreur<StructureTableau> retourAvecErreur2 = CreerStructureTableauFromCommentaire(commentaire);
						((ReportExecutableBase)((RetourAvecErreurBase<ReportBuilder>)retourAvecErreur).Retour).IdentifiantReelGraphique = ((RetourAvecErreurBase<StructureTableau>)retourAvecErreur2).Retour.IdentifiantReelGraphique;
						// The target's root name is reused as the prefix for the new zone name, so
						// zones made for PowerPoint and for Word have different prefixes.
						string prefixe = (cible == OfficeTarget.PowerPoint) ? ClipboardStrings.al(1471820269) : ClipboardStrings.al(1471820262);
						string nouveauNom = MyKernel.BI.BI.Helper.NomHelper.NouveauNom(from zone in tableur.GetZones()
							select zone.Nom, prefixe, true, false, 1);
						((ReportExecutableBase)((RetourAvecErreurBase<ReportBuilder>)retourAvecErreur).Retour).ProprieteGenerale.HasZoneReport = true;
						((ReportExecutableBase)((RetourAvecErreurBase<ReportBuilder>)retourAvecErreur).Retour).ProprieteGenerale.NomZoneReport = nouveauNom;
						// The zone starts above the report cell by the row and title offsets and
						// to its left by the column offset, and its height includes the title
						// rows. For example, row offset 2, title offset 1 and 10 rows give a start
						// 3 rows up and a height of 11.
						IMyRange range = myRange.GetRange(0 - ((RetourAvecErreurBase<StructureTableau>)retourAvecErreur2).Retour.DecalageLigne - ((RetourAvecErreurBase<StructureTableau>)retourAvecErreur2).Retour.DecalageTitre, 0 - ((RetourAvecErreurBase<StructureTableau>)retourAvecErreur2).Retour.DecalageColonne, ((RetourAvecErreurBase<StructureTableau>)retourAvecErreur2).Retour.NombreLigne + ((RetourAvecErreurBase<StructureTableau>)retourAvecErreur2).Retour.DecalageTitre, ((RetourAvecErreurBase<StructureTableau>)retourAvecErreur2).Retour.NombreColonne);
						tableur.AffecterZone(range, nouveauNom, true, false, false);
						myRange.Commentaire = MyBuilder.BI.Persistance.Helper.PersistanceReportHelper.CommentaireReport(((RetourAvecErreurBase<StructureTableau>)retourAvecErreur2).Retour, (ReportExecutableBase)((RetourAvecErreurBase<ReportBuilder>)retourAvecErreur).Retour);
					}
					// This reads back the zone created just above, or the one the report already
					// had.
					rangeSelectionBasique = tableur.GetRangeByZone(((ReportExecutableBase)((RetourAvecErreurBase<ReportBuilder>)retourAvecErreur).Retour).ProprieteGenerale.NomZoneReport, feuilleCellule.Worksheet.Nom);
					cheminClasseur = tableur.CheminClasseur;
					text = feuilleCellule.Worksheet.Nom;
					flag = true;
				}
			}
			if (!flag)
			{
				cheminClasseur = tableur.CheminClasseur;
				text = tableur.GetCelluleActiveBasique().NomFeuille;
			}
			XName xName = ClipboardStrings.al((cible == OfficeTarget.PowerPoint) ? 1471820269 : 1471820262);
			XElement element = new XElement(xName);
			xName = ClipboardStrings.al(1471820226);
			XElement xElement = new XElement(xName);
			xElement.Add(new XAttribute(ClipboardStrings.al(1471820240), cheminClasseur));
			xElement.Add(new XAttribute(ClipboardStrings.al(1471820199), text));
			xElement.Add(new XAttribute(ClipboardStrings.al(1471820215), rangeSelectionBasique.Adresse));
			xElement.Add(new XAttribute(ClipboardStrings.al(1471820161), false));
			element.Add(xElement);
			if (cible == OfficeTarget.PowerPoint)
			{
				contenuPowerPoint = element.ToString();
			}
			else
			{
				contenuWord = element.ToString();
			}
			return RetourAvecErreur.OperationReussie;
		}

		/// <summary>
		/// Pasting needs the same workbook to be open, compared by path without regard to case, and
		/// a connection to the target application. Both connections are disposed on every path.
		/// </summary>
		private static RetourAvecErreur CollerSelection(OfficeTarget cible, Func<RetourAvecErreurDisposable<TableurExportBase>> seConnecter, bool isRedim, string contenu)
		{
			if (string.IsNullOrEmpty(contenu))
			{
				return new RetourAvecErreur(isOperationReussie: false, Traduction.rs_VeuillezCopierUnEltDansExcel);
			}
			if (!LireContenu(contenu, out var chemin, out var feuille, out var adresse, out var isGraphique, cible))
			{
				return new RetourAvecErreur(isOperationReussie: false, Traduction.rs_VeuillezCopierUnEltDansExcel);
			}
			RetourAvecErreurDisposable<TableurBase> retourAvecErreurDisposable = FabriqueTableur.SeConnecter(EnumTableur.Excel, EnumFiger.Figer, true, true);
			try
			{
				RetourAvecErreur retourAvecErreur;
				if (!retourAvecErreurDisposable.IsOperationReussie)
				{
					retourAvecErreur = ((IRetourAvecErreur)retourAvecErreurDisposable).ToRetourAvecErreur();
				}
				else
				{
					if (!string.Equals(retourAvecErreurDisposable.Retour.CheminClasseur, chemin, StringComparison.OrdinalIgnoreCase))
					{
						retourAvecErreur = new RetourAvecErreur(isOperationReussie: false, string.Format(Traduction.rs_VeuillezOuvrirClasseur0PourCopierSelection, chemin));
					}
					else
					{
						RetourAvecErreurDisposable<TableurExportBase> retourAvecErreurDisposable2 = seConnecter();
						try
						{
							if (!retourAvecErreurDisposable2.IsOperationReussie)
							{
								retourAvecErreur = ((IRetourAvecErreur)retourAvecErreurDisposable2).ToRetourAvecErreur();
							}
							else
							{
								TableurExportBase tableurExportBase = retourAvecErreurDisposable2.Retour;
								try
								{
									retourAvecErreurDisposable.Retour.Figer();
									// Which routine runs depends only on the graphic flag read
									// from the stored content.
									RetourAvecErreur retourAvecErreur2 = (isGraphique ? CollerGraphique(cible, tableurExportBase, retourAvecErreurDisposable.Retour, chemin, adresse, isRedim) : CollerPlage(cible, tableurExportBase, retourAvecErreurDisposable.Retour, chemin, feuille, adresse, isRedim));
									if (((RetourAvecErreurBase)retourAvecErreur2).IsOperationReussie)
									{
										tableurExportBase.SetFocus();
									}
									retourAvecErreur = retourAvecErreur2;
								}
								finally
								{
									retourAvecErreurDisposable.Retour.Defiger();
								}
							}
						}
						finally
						{
							if (retourAvecErreurDisposable2 != null)
							{
								((IDisposable)retourAvecErreurDisposable2).Dispose();
							}
						}
					}
				}
				return retourAvecErreur;
			}
			finally
			{
				if (retourAvecErreurDisposable != null)
				{
					((IDisposable)retourAvecErreurDisposable).Dispose();
				}
			}
		}

		/// <summary>
		/// When resizing is asked for and a target shape was found, the chart is set temporarily to
		/// the shape's size before export. The outer finally restores the size that was saved
		/// beforehand, even when the export or paste fails.
		/// </summary>
		private static RetourAvecErreur CollerGraphique(OfficeTarget cible, TableurExportBase export, TableurBase tableur, string cheminClasseur, string identifiantGraphique, bool isRedim)
		{
			double width = 0.0;
			double height = 0.0;
			PositionShape positionShape = export.TrouverPosition(true);
			IMyGraphe graphique = tableur.GetGraphique(identifiantGraphique);
			try
			{
				if (isRedim && positionShape.IsPositionTrouved)
				{
					tableur.RecupererDimensionGraphique(graphique, out width, out height);
					tableur.RedimensionnerGraphique(graphique, positionShape.Width, positionShape.Height);
				}
				RetourAvecErreurDisposable<GalroVik.FW.Classe.FichierTemporaire> retourAvecErreurDisposable = tableur.ExporterLeGraphique(graphique);
				try
				{
					if (!retourAvecErreurDisposable.IsOperationReussie)
					{
						return ((IRetourAvecErreur)retourAvecErreurDisposable).ToRetourAvecErreur();
					}
					XName xName = ClipboardStrings.al((cible == OfficeTarget.PowerPoint) ? 1471820269 : 1471820262);
					XElement content = new XElement(xName);
					xName = ClipboardStrings.al(1471820226);
					XElement xElement = new XElement(xName);
					xElement.Add(new XAttribute(ClipboardStrings.al(1471820240), cheminClasseur));
					xElement.Add(new XAttribute(ClipboardStrings.al(1471820215), identifiantGraphique));
					xElement.Add(new XAttribute(ClipboardStrings.al(1471820161), true));
					// The resize flag is included only in the chart description that is passed to
					// the paste.
					xElement.Add(new XAttribute(ClipboardStrings.al(1471820179), isRedim));
					content.Add(xElement);
					RetourAvecErreur retourAvecErreur = export.CollerDepuisExcel(content.ToString(), isRedim, positionShape, retourAvecErreurDisposable.Retour.Fichier);
					if (!((RetourAvecErreurBase)retourAvecErreur).IsOperationReussie)
					{
						return retourAvecErreur;
					}
				}
				finally
				{
					if (retourAvecErreurDisposable != null)
					{
						((IDisposable)retourAvecErreurDisposable).Dispose();
					}
				}
				return RetourAvecErreur.OperationReussie;
			}
			finally
			{
				// This check must match the resize condition above. Otherwise the restore would
				// run with the 0×0 size set at the start.
				if (isRedim && graphique != null && positionShape != null && positionShape.IsPositionTrouved)
				{
					tableur.RedimensionnerGraphique(graphique, width, height);
				}
			}
		}

		/// <summary>
		/// If the sheet or address no longer exists, the lookup exception becomes an error that
		/// names the sheet.
		/// </summary>
		private static RetourAvecErreur CollerPlage(OfficeTarget cible, TableurExportBase export, TableurBase tableur, string cheminClasseur, string nomFeuille, string adresse, bool isRedim)
		{
			IMyRange rangeFeuille;
			try
			{
				rangeFeuille = tableur.GetRange(nomFeuille, adresse);
			}
			catch (Exception)
			{
				return new RetourAvecErreur(isOperationReussie: false, string.Format(Traduction.rs_LaFeuilleOuZoneXNExistePas, nomFeuille));
			}
			PositionShape positionShape = export.TrouverPosition(true);
			// The paste is wrapped in a callback so that RedimensionnerEtDo can run it while the
			// range has the shape's size. Note that the size is passed as height then width, the
			// reverse of the chart routine.
			Func<RetourAvecErreur> func = () =>
			{
				using RetourAvecErreurDisposable<GalroVik.FW.Classe.FichierTemporaire> image = tableur.ExporterLaRange(rangeFeuille);
				if (!image.IsOperationReussie)
				{
					return ((IRetourAvecErreur)image).ToRetourAvecErreur();
				}
				// The picture carries the same link as a chart, with the sheet name, so the Office side refreshes it from its range.
				XElement lien = new XElement(ClipboardStrings.al(1471820226), new XAttribute(ClipboardStrings.al(1471820240), cheminClasseur), new XAttribute(ClipboardStrings.al(1471820199), nomFeuille), new XAttribute(ClipboardStrings.al(1471820215), adresse), new XAttribute(ClipboardStrings.al(1471820161), false), new XAttribute(ClipboardStrings.al(1471820179), isRedim));
				return export.CollerDepuisExcel(new XElement(ClipboardStrings.al((cible == OfficeTarget.PowerPoint) ? 1471820269 : 1471820262), lien).ToString(), isRedim, positionShape, image.Retour.Fichier);
			};
			try
			{
				tableur.Figer();
				if (isRedim && positionShape.IsPositionTrouved)
				{
					return rangeFeuille.RedimensionnerEtDo(func, positionShape.Height, positionShape.Width);
				}
				return func();
			}
			finally
			{
				tableur.Defiger();
			}
		}

		public static IRetourAvecErreur CopierPourPowerPoint(IManagerReport manager)
		{
			return CopierSelection(manager, OfficeTarget.PowerPoint);
		}

		public static RetourAvecErreur CollerPourPowerPoint(bool isRedim)
		{
			return CollerSelection(OfficeTarget.PowerPoint, TableurPpt.SeConnecter, isRedim, contenuPowerPoint);
		}

		public static IRetourAvecErreur CopierPourWord(IManagerReport manager)
		{
			return CopierSelection(manager, OfficeTarget.Word);
		}

		/// <summary>
		/// Word paste never resizes.
		/// </summary>
		public static RetourAvecErreur CollerPourWord()
		{
			return CollerSelection(OfficeTarget.Word, TableurWord.SeConnecter, false, contenuWord);
		}
	}
}
