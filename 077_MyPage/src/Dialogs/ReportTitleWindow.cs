/*
 * View model of the dialog that edits a report text block. It loads the block's HTML into the
 * embedded editor, wraps the title in a formula object, and exposes view models for the background
 * colour and the title format. A size rule is checked again on every editor content change and
 * decides whether OkCommand can run, so the dialog cannot be validated while the HTML is over the
 * limit. Validating writes the title formula and the HTML back to the ReportTexte and closes with
 * true; cancelling closes with false and skips that write-back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme.Nuancier;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyPage.RUI.Vue.UserControls;
using MyPage.RUI.VueModele;
using MyTranslation.FW;

namespace Dialogs
{
	internal sealed partial class ReportTitleWindow : FormVM
	{
		private readonly ReportTexte reportTexte;
		
		private readonly ConstructionDashboardVM dashboardVM;
		
		private FormuleLightDC formuleTitre;
		
		private static readonly string nomProprieteTitreReport;
		
		private NuancierVM nuancierFond;
		
		private static readonly string nomProprieteNuancierCouleurFond;
		
		private readonly RegleLambda regleTaille;
		
		private ICommand okCommand;
		
		private ICommand annulerCommand;
		
		private readonly FormatTitreVM formatTitre;
		
		internal ReportTitleWindow(ReportTexte report, ConstructionDashboardVM constructionDashboardVM)
		{
			// InitializeComponent must come first, because SetHtmlTexte and the ContentChanged
			// subscription both use the TextEditor element.
			InitializeComponent();
			reportTexte = report;
			dashboardVM = constructionDashboardVM;
			SetHtmlTexte(reportTexte.HTML);
			// The rule is built after the HTML is loaded and checked once right away, so a text
			// that is already too large disables OK from the start.
			regleTaille = new RegleLambda(VerifierTaille, EnumRegleIcone.WarningTrianglePleinRouge);
			RegleTaille.Verifier();
			TextEditor.ReportEditor.ContentChanged += this.OnEditorContentChanged;
			Action<string, string> updateTableCorrespondanceChamps = OnTitreFormuleChanged;
			// The formula object receives the names of the bound dashboard's conditions.
			List<string> apercus = constructionDashboardVM.DashboardVM.ObjetBinded.Conditions.Select((ReportCenter coc) => coc.Nom).ToList();
			FormuleLightDC titreReport = new(reportTexte.TitreReport, EnumFormulesAllowed.RestreindreAuxFormulesCalculees, new ContainerGenerateurIdentifiantChamp(), null, null, updateTableCorrespondanceChamps, true, null, apercus);
			titreReport.Filigrane = Traduction.rs_TitreRapport;
			// Assigning through TitreReport fills formuleTitre, which the next block reads, and
			// raises the change notification.
			TitreReport = titreReport;
			// Only a report that already has a title seeds the formula with its stored original
			// text; otherwise the formula stays as constructed.
			if (reportTexte.HasTitre)
			{
				formuleTitre.Formule = reportTexte.TitreReport.TexteOrigine;
			}
			UserControlTitreReport uc = new UserControlTitreReport();
			NuancierTitre nuancierTitre = constructionDashboardVM.Theme.GetNuancierTitre();
			uc.AppliquerStyleAuTitre(nuancierTitre);
			// The current background colour is applied to the editor before the colour picker
			// exists; the same method is passed to NuancierVM as its callback for later changes.
			AppliquerCouleurFond();
			formatTitre = new FormatTitreVM(reportTexte.FormatTitre, constructionDashboardVM.DashboardVM.ObjetBinded.Theme, constructionDashboardVM.UndoRedoService, delegate
			{
				uc.AppliquerStyleAuTitre(nuancierTitre);
			});
			NuancierCouleurDeFondReportTexte nuancier = new NuancierCouleurDeFondReportTexte(constructionDashboardVM.DashboardVM.ObjetBinded.Theme);
			NuancierCouleurFond = new NuancierVM(report.CouleurFond, nuancier, Traduction.rs_ModificationCouleurFondReportTexte, constructionDashboardVM.UndoRedoService, new SelecteurUnique<CouleurNuancierVM>(ConfigStore.zt(1897956846)), AppliquerCouleurFond);
		}
		
		static ReportTitleWindow()
		{
			// Property names for change notification are resolved once from member expressions, so
			// they follow any rename of the properties.
			nomProprieteTitreReport = ReflexionHelper<ReportTitleWindow>.GetNomMembreAvecAjout(fenetre => fenetre.TitreReport);
			nomProprieteNuancierCouleurFond = ReflexionHelper<ReportTitleWindow>.GetNomMembreAvecAjout(fenetre => fenetre.NuancierCouleurFond);
		}
		
		public override string NomUniquePourSizeForm => ConfigStore.zt(1897956740);
		
		public FormuleLightDC TitreReport
		{
			get
			{
				return formuleTitre;
			}
			private set
			{
				formuleTitre = value;
				OnPropertyChanged(nomProprieteTitreReport);
			}
		}
		
		private string GetHtmlTexte()
		{
			return TextEditor.ReportEditor.HtmlText;
		}
		
		private void SetHtmlTexte(string htmlTexte)
		{
			TextEditor.ReportEditor.HtmlText = htmlTexte;
			TextEditor.InitDefaultFontProperties();
		}
		
		public NuancierVM NuancierCouleurFond
		{
			get
			{
				return nuancierFond;
			}
			set
			{
				nuancierFond = value;
				OnPropertyChanged(nomProprieteNuancierCouleurFond);
			}
		}
		
		[SuppressMessage("Performance", "CA1822:Les membres qui n'accèdent pas aux champs d'instance peuvent être marqués comme statiques")]
		public RegleLambda RegleTaille => regleTaille;
		
		[SuppressMessage("Performance", "CA1822:Les membres qui n'accèdent pas aux champs d'instance peuvent être marqués comme statiques")]
		private RetourAvecErreur VerifierTaille()
		{
			// HTML of 2,749,000 characters or more fails the rule with the size-exceeded message;
			// a text of 2,748,999 characters still passes.
			if (GetHtmlTexte().Length < 2749000)
			{
				return RetourAvecErreur.OperationReussie;
			}
			return new RetourAvecErreur(false, Traduction.rs_DepassementTailleReportText);
		}
		
		public ICommand OkCommand => okCommand ?? (okCommand = new DelegateCommand(Valider, PeutValider));
		
		private bool PeutValider()
		{
			return RegleTaille.IsRespected;
		}
		
		private void Valider()
		{
			EnregistrerReport();
			WindowManager.CloseWindow(this, true);
		}
		
		private void EnregistrerReport()
		{
			// A null or empty formula clears HasTitre and leaves the stored title text untouched;
			// a non-empty one replaces the title's original text and keeps its language.
			reportTexte.HasTitre = !string.IsNullOrEmpty(formuleTitre.Formule);
			if (reportTexte.HasTitre)
			{
				reportTexte.TitreReport.SetTexteOrigine(formuleTitre.Formule, reportTexte.TitreReport.Langue);
			}
			reportTexte.HTML = GetHtmlTexte();
		}
		
		public ICommand AnnulerCommand => annulerCommand ?? (annulerCommand = new DelegateCommand(Annuler));
		
		public FormatTitreVM FormatTitreReportVM => formatTitre;
		
		private void Annuler()
		{
			WindowManager.CloseWindow(this, false);
		}
		
		private void AppliquerCouleurFond()
		{
			NuancierCouleurDeFondReportTexte nuancier = dashboardVM.Theme.GetNuancierCouleurDeFondReportTexte();
			NuancierBase nuancierBase = nuancier;
			// The colour is looked up from the report's stored CouleurFond in the theme's nuancier
			// on every call, so it reflects whatever value is current.
			TextEditor.CouleurFond = nuancierBase.GetCouleur(reportTexte.CouleurFond).ToSolidColorBrush();
		}
		
		private void OnEditorContentChanged(object? sender, EventArgs e)
		{
			RegleTaille.Verifier();
		}
		
		private void OnTitreFormuleChanged(string newTextFormule, string oldTextFormule)
		{
			// Keeps the formula's effective text in step with the latest title text; the previous
			// text is not used.
			TitreReport.SetEffectifTextFormule(newTextFormule);
		}
	}
}
