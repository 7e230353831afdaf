using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GalroVik.FW.Helper;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Classe.DTO;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;
using VelmeRex.BI.Classe.DTO.Enum;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum;

namespace VelmeRex.BI.Helper
{
    /// <summary>
    /// Turns a project's dashboards into the Center's transfer objects: a dashboard with its tabs, blocks, reports,
    /// conditions, theme and glossary, and the tree of folders and dashboards that a user may open.
    /// </summary>
    public static class DashboardToDTOHelper
    {
        /// <summary>
        /// The dashboard as the Center shows it. With <paramref name="onlyOneLevel"/> each report comes with its own
        /// settings and not with its fields, which the Center asks for with the values.
        /// </summary>
        public static DashboardDTO ToDashboardDTO(Dashboard dashboard, Func<DashboardBase, RetourAvecErreur<CenterInfoExtension>> funcExtension, ProjetPage projet, bool onlyOneLevel)
        {
            var dto = ToDashboardEnTeteDTO(dashboard, funcExtension, projet);
            dto.Revision = dashboard.IdVersion?.Version;
            dto.ConditionsPosition = (EnumPositionConditionsDTO)(int)dashboard.PositionConditions;
            dto.IsConditionValider = dashboard.IsConditionValider;
            dto.Theme = ToDTO(dashboard.Theme);
            foreach (Onglet onglet in dashboard.Onglets)
            {
                var ongletDTO = new OngletDTO { Name = onglet.Nom, Id = onglet.Identifiant, IsVisible = true, InformationHTML = onglet.InformationHTML, Rows = onglet.Lignes, Columns = onglet.Colonnes };
                foreach (Bloc bloc in onglet.Blocs)
                {
                    ongletDTO.Blocs.Add(new BlockDTO
                    {
                        Row = bloc.Ligne,
                        Column = bloc.Colonne,
                        RowSpan = bloc.LigneSpan,
                        ColumnSpan = bloc.ColonneSpan,
                        IndexMobile = bloc.IndexMobileCalculed,
                        IsExportAutorised = bloc.AutorisationExport == EnumAutorisationExport.Defaut ? dashboard.IsExportAutorised : bloc.AutorisationExport == EnumAutorisationExport.Autorised,
                        Report = bloc.HasReport ? ToDTO(bloc.Report, dashboard.Theme, false) : null,
                    });
                }
                dto.Tabs.Add(ongletDTO);
            }
            foreach (ReportCenter condition in dashboard.Conditions)
            {
                dto.Conditions.Add(ToDTO(condition, dashboard.Theme, true));
            }
            foreach (ItemGlossaire item in dashboard.Glossaire)
            {
                dto.Glossaire.Add(new ItemGlossaireDTO { Identifiant = item.Identifiant, Nom = item.Nom, Description = item.Description, Onglets = item.Onglets.ToList() });
            }
            var connecteurs = dashboard.EnumererReportsEtConditions().SelectMany(r => r.GetReportEtSousReports()).OfType<IInfoExtension>().Select(s => s.InfoExtension).Where(i => i.IsInside);
            foreach (InfoExtension info in connecteurs.GroupBy(i => i.IdExtension).Select(g => g.First()))
            {
                dto.ExtensionsActives.Add(new InfoExtensionDTO { Name = info.NomExtension, EditorInsideName = info.NomEditeurInside, EditorInsideKey = info.CleEditeurInside });
            }
            return dto;
        }

        /// <summary>
        /// The tree of the given folders and dashboards: a group becomes a folder holding its children, a dashboard
        /// comes with its name, description, owners and publication dates.
        /// </summary>
        public static DossierCenterDTO ToDTO(IEnumerable<DashboardBase> dashboards, Func<DashboardBase, RetourAvecErreur<CenterInfoExtension>> funcExtension, ProjetPage projet)
        {
            var racine = new DossierCenterDTO();
            AjouterDashboards(racine, dashboards, funcExtension, projet);
            return racine;
        }

        /// <summary>
        /// Marks as favourite each folder and dashboard of the tree whose id the list holds.
        /// </summary>
        public static void SetIsFavori(DossierCenterDTO dossier, List<string> favoris)
        {
            dossier.IsFavori = favoris.Contains(dossier.Id);
            foreach (DashboardDTO dashboard in dossier.Dashboards)
            {
                dashboard.IsFavori = favoris.Contains(dashboard.Id);
            }
            foreach (DossierCenterDTO sousDossier in dossier.DossiersCenter)
            {
                SetIsFavori(sousDossier, favoris);
            }
        }

        private static void AjouterDashboards(DossierCenterDTO dossier, IEnumerable<DashboardBase> dashboards, Func<DashboardBase, RetourAvecErreur<CenterInfoExtension>> funcExtension, ProjetPage projet)
        {
            foreach (DashboardBase dashboardBase in dashboards)
            {
                if (dashboardBase is DashboardGroupe groupe)
                {
                    var sousDossier = new DossierCenterDTO { Name = groupe.Nom, Id = groupe.Identifiant, InfoExtension = ToInfoExtensionDTO(groupe, funcExtension) };
                    AjouterDashboards(sousDossier, groupe.Liste, funcExtension, projet);
                    dossier.DossiersCenter.Add(sousDossier);
                }
                else if (dashboardBase is Dashboard dashboard)
                {
                    dossier.Dashboards.Add(ToDashboardEnTeteDTO(dashboard, funcExtension, projet));
                }
            }
        }

        private static DashboardDTO ToDashboardEnTeteDTO(Dashboard dashboard, Func<DashboardBase, RetourAvecErreur<CenterInfoExtension>> funcExtension, ProjetPage projet)
        {
            var proprietaires = dashboard.Droit.DroitUtilisateursBase.Where(d => d.Droit == EnumDroit.Proprietaire).ToList();
            return new DashboardDTO
            {
                Name = dashboard.Nom,
                Id = dashboard.Identifiant,
                Description = dashboard.Description,
                NomProjet = projet.Nom,
                StartPublication = dashboard.DebutPublication?.ToString("o"),
                EndPublication = dashboard.FinPublication?.ToString("o"),
                Proprietaires = proprietaires.Select(d => d.SidOuIdUtilisateurBase).ToList(),
                ProprietairesDashboard = proprietaires.Where(d => !d.IsGroupe)
                    .Select(d => projet.GestionUtilisateurs.GetUtilisateurByIdentifiant(d.SidOuIdUtilisateurBase)?.Login)
                    .Where(nom => nom != null).ToList(),
                InfoExtension = ToInfoExtensionDTO(dashboard, funcExtension),
            };
        }

        private static CenterInfoExtensionDTO ToInfoExtensionDTO(DashboardBase dashboard, Func<DashboardBase, RetourAvecErreur<CenterInfoExtension>> funcExtension)
        {
            if (!funcExtension(dashboard).TryGetRetour(out CenterInfoExtension info))
            {
                return new CenterInfoExtensionDTO();
            }
            return new CenterInfoExtensionDTO
            {
                IdExtension = info.IdExtension,
                IsExtension = info.IsExtension,
                IsLicenceLocativeExpired = info.IsLicenceLocativeExpired,
                IsLicenseCommercial = info.IsLicenseCommercial,
                IsLicenseInactive = info.IsLicenseInactive,
                Name = info.Name,
                ContactExtension = info.ContactExtension,
            };
        }

        private static CenterReportBaseDTO ToDTO(ReportBase report, ThemeDashboard theme, bool isCondition)
        {
            if (report is ReportTexte texte)
            {
                return new CenterReportTexteDTO { Id = texte.Identifiant, HTML = texte.HTML, CouleurFond = ToHtml(texte.CouleurFond, theme), FormatTitre = ToDTO(texte.FormatTitre, theme) };
            }
            var reportCenter = (ReportCenter)report;
            CenterReportBaseDTO dto;
            if ((reportCenter is ReportKPI reportKPI ? reportKPI.ReportPrincipal : reportCenter).IsEnErreurModele)
            {
                dto = new CenterReportErreurDTO { MessageErreur = MyTranslation.FW.Traduction.rs_RapportDashboardErreurChargementCarModeleSupprimed };
            }
            else if (isCondition)
            {
                var liste = reportCenter.ProprieteListe;
                dto = new CenterReportConditionDTO
                {
                    NomCondition = reportCenter.Nom,
                    Filigrane = liste.Filigrane,
                    IsAfficherVide = liste.IsAfficherValeurVide,
                    IsAfficherTout = liste.IsAfficherValeurTout,
                    IsActiverRecherche = liste.IsActiverRecherche,
                    IsSelectionMultiple = liste.IsSelectionMultiple,
                };
            }
            else
            {
                switch (reportCenter.TypeReport)
                {
                    case EnumTypeReport.KPI:
                        var kpi = (ReportKPI)reportCenter;
                        dto = new CenterReportKPIDTO { ChoixAlerte = kpi.ChoixAlerte, CouleurDeFond = ToHtml(kpi.CouleurDeFond, theme) };
                        break;
                    case EnumTypeReport.Carte:
                        var carte = reportCenter.ProprieteCarte;
                        dto = new CenterReportCarteDTO { Zoom = carte.Zoom ?? 0, Centrage = carte.Centrage, IsAfficherLegende = carte.PositionLegende != MyTableur.FW.FW.MyEnum.EnumPositionLegendeGraphique.Aucune };
                        break;
                    case EnumTypeReport.Graphique:
                    case EnumTypeReport.Camembert:
                    case EnumTypeReport.Jauge:
                    case EnumTypeReport.Waterfall:
                        dto = new CenterReportChartDTO { ProprieteGraphique = ToDTO(reportCenter.ProprieteGraphiqueCenter, theme) };
                        break;
                    case EnumTypeReport.TableauCroise:
                    case EnumTypeReport.TableauCroiseTcd:
                        dto = new CenterReportTableauCroiseDTO();
                        break;
                    default:
                        dto = new CenterReportListingDTO { IsAfficherRecherche = reportCenter.ProprieteListingCenter.IsAfficherRecherche };
                        break;
                }
            }
            dto.Id = reportCenter.Identifiant;
            dto.IsDetailVide = reportCenter.IsDetailVide;
            dto.IdReportAssocied = reportCenter.ConditionsDuReport.Select(c => c.Identifiant).ToList();
            dto.FormatTitre = ToDTO(reportCenter.FormatTitre, theme);
            return dto;
        }

        private static ProprieteGraphiqueCenterDTO ToDTO(ProprieteGraphiqueCenter graphique, ThemeDashboard theme) =>
            new ProprieteGraphiqueCenterDTO
            {
                TypeGraphique = graphique.TypeGraphique,
                IsGraphiqueCombined = graphique.IsGraphiqueCombined,
                IsGraphiqueCombinedCourbeAxeSecondaire = graphique.IsGraphiqueCombinedCourbeAxeSecondaire,
                IsAfficherCible = graphique.IsAfficherCible,
                ValeurCible = graphique.ValeurCible,
                ValeurCibleCouleur = ToHtml(graphique.ValeurCibleCouleur, theme),
                IsEtiquetteFixe = graphique.IsEtiquetteFixe,
                IsEtiquetteAfficherPourcentage = graphique.IsEtiquetteAfficherPourcentage,
                IsInfoBulleAfficherLibelleValeur = graphique.IsInfoBulleAfficherLibelleValeur,
                IsInfoBulleAfficherValeur = graphique.IsInfoBulleAfficherValeur,
                IsInfoBulleAfficherPourcentage = graphique.IsInfoBulleAfficherPourcentage,
                IsAfficherLibelleOrdonnees = graphique.IsAfficherLibelleOrdonnees,
                IsAfficherPoints = graphique.IsAfficherPoints,
                AffichageLabelsAxeGraphique = (EnumAffichageLabelsAxeGraphiqueDTO)(int)graphique.AffichageLabelsAxeGraphique,
                OrientationLabelsAxeGraphique = (EnumOrientationLabelsAxeGraphiqueDTO)(int)graphique.OrientationLabelsAxeGraphique,
                TexteLongLabelsAxeGraphique = (EnumTexteLongLabelsAxeGraphiqueDTO)(int)graphique.TexteLongLabelsAxeGraphique,
            };

        private static FormatTitreDTO ToDTO(FormatTitre format, ThemeDashboard theme) =>
            new FormatTitreDTO { AlignementHorizontal = format.AlignementHorizontal, Couleur = ToHtml(format.Couleur, theme), IsTitreActived = format.IsTitreActived };

        private static ThemeDashboardDTO ToDTO(ThemeDashboard theme) =>
            new ThemeDashboardDTO { CouleurBoutonAction = theme.CouleurBoutonAction is null ? string.Empty : ColorTranslator.ToHtml(theme.CouleurBoutonAction.Couleur), IconeTableauDeBord = ToHtml(theme.IconeTableauDeBord, theme) ?? string.Empty };

        /// <summary>
        /// The colour that a theme's swatch stands for, shaded by its opacity; null when the theme has no such colour.
        /// </summary>
        private static string ToHtml(CouleurNuancier couleur, ThemeDashboard theme)
        {
            if (couleur is null)
            {
                return null;
            }
            CouleurTheme source = theme.GetCouleurs().FirstOrDefault(c => c.TypeCouleur == couleur.TypeCouleur && c.Numero == couleur.Identifiant.Numero);
            if (source is null)
            {
                return null;
            }
            return ColorTranslator.ToHtml(TraitementCouleursHelper.GetNuanceCouleur(source.Couleur, couleur.Opacite, TraitementCouleursHelper.GetCouleurComplementaire(source.Couleur)));
        }
    }
}
