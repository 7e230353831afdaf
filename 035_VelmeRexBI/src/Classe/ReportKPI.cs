using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using VelmeRex.BI.Attributs;
using VelmeRex.BI.Classe.Interface;
using VelmeRex.BI.Classe.KPI.Attribut;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.Helper;
using VelmeRex.BI.Interface;
using VelmeRex.BI.MyEnum;
using VelmeRex.BI.MyEnum.Theme;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Interface;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.MyEnum.Filtre;
using MyKernel.BI.Resources;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;

namespace VelmeRex.BI.Classe
{
    [ClasseAutomatized(Cle = ReportKPI.CLE_REPORT_KPI, HasPostCharger = true, HasPreCharger = true, HasPostInitialiser = true)]
    public sealed partial class ReportKPI : ReportCenter, IReportKPI
    {
        #region Constructeurs

        private ReportKPI(IManagerReport managerReport, string identifiantLangue) : base(managerReport, identifiantLangue)
        {
        }

        #region Initialisation générale
        public static void InitialiserFabriqueKPI()
        {
            FabriqueReportAndCo.Initialiser(EnumCategorieReport.ReportKPI, (i, j) => new ReportKPI(i, j));
        }
        #endregion

        public override ICopyable CreerInstance()
        {
            return new ReportKPI(ManagerReport, IdentifiantLangueProjetEnCours);
        }

        #endregion

        #region Constantes

        public new const string CLE_REPORT_KPI = "ReportKPI";

        #region Noms des sous-reports

        public const string CLE_MAIN_REPORT = "MainReport";
        public const string CLE_SECONDARY_REPORT = "SecondaryReport";
        public const string CLE_TERNARY_REPORT = "TernaryReport";
        #endregion

        #endregion

        #region Champs

        private bool? _isAfficherLibelleIndicateur;

        #endregion

        #region Propriétés

        #region Propriétés à enregistrées

        #region IReport
        [ProprieteAutomatized(Cle = CLE_MAIN_REPORT, ValeurParDefaut = "$FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, ManagerReport, \"\")$", IsToujoursEnregistrer = true, IsChargerSiPropExiste = true, ConditionCharger = "false", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ReportCenter ReportPrincipal { get; set; }
        [ProprieteAutomatized(Cle = CLE_SECONDARY_REPORT, ValeurParDefaut = "$FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, ManagerReport, \"\")$", IsToujoursEnregistrer = true, IsChargerSiPropExiste = true, ConditionCharger = "false", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ReportCenter ReportSecondaire { get; set; }
        [ProprieteAutomatized(Cle = CLE_TERNARY_REPORT, ValeurParDefaut = "$FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, ManagerReport, \"\")$", IsToujoursEnregistrer = true, IsChargerSiPropExiste = true, ConditionCharger = "false", TypeDeCopie = EnumCasDeCopie.TypeDObjet)]
        public ReportCenter ReportTertiaire { get; set; }
        #endregion

        #region Enum
        [ProprieteAutomatized(Cle = "AlertChoice", ValeurParDefaut = EnumChoixAlerte.IndicateurPrincipal)]
        public EnumChoixAlerte ChoixAlerte { get; set; }
        #endregion

        #region EnumCustom
        [ProprieteAutomatized(Cle = "TypeReport", ValeurParDefaut = EnumTypeReport.KPI, IsToujoursEnregistrer = true, IsChargerSiPropExiste = true)]
        public override EnumTypeReport TypeReport { get; set; }
        #endregion

        #region Autre
        [ProprieteAutomatized(Cle = "BackgroundColor", TypeDeCopie = EnumCasDeCopie.TypeDObjet, ValeurParDefaut = "$new CouleurNuancier(EnumTypeCouleur.Complementaire, 0)$")]
        public CouleurNuancier CouleurDeFond { get; set; }

        /// <summary>
        /// A new instance is returned on each read, so a caller may change it without affecting
        /// later reads.
        /// </summary>
        public static CouleurNuancier CouleurDeFondParDefaut => new CouleurNuancier(EnumTypeCouleur.Complementaire, 0, 100);

        [ProprieteAutomatized(Cle = "BackgroundColorAdditionalColors", ValeurParDefaut = "$_ => new CouleurTheme(EnumTypeCouleur.Complementaire, CouleursComplementairesCouleurDeFond.Count, CouleursTheme.DefaultCouleurPalette)$", TypeDeCopie = EnumCasDeCopie.ListeDObjet)]
        public List<CouleurTheme> CouleursComplementairesCouleurDeFond { get; set; }
        #endregion

        #endregion

        #endregion

        #region Propriétés calculées
        #region public

        public override bool IsReportKPI => true;

        public override string Cle => CLE_REPORT_KPI;

        public ISousReportKPI GetReportKPIValeurPrincipale() => ReportPrincipal;

        /// <summary>
        /// Returns the first entry that either has no item or is a non-filler field with an
        /// aggregate. The result is null when there is no such entry.
        /// </summary>
        public IMyIndex<ChampReport> GetChampValeurPrincipale()
        {
#if AUTRE_VERSION_REPORT
            return ReportPrincipal.GetChampsReport(true, false, true).EnumererAvecIndex().FirstOrDefault(i => i.Element == null || (!i.Element.EstChampDeRemplissage() && i.Element.NomAgregat != null));
#else
            return ReportPrincipal.GetChampsReport(true, false, true).EnumererAvecIndex().FirstOrDefault(i => i.Element == null || i.Element.Agregation.IsAgreged());
#endif
        }

        public IMyIndex<IChampKPI> GetChampKPIValeurPrincipale()
        {
            return GetChampValeurPrincipale();
        }

        public ISousReportKPI GetReportKPIValeurSecondaire()
        {
            return ReportSecondaire;
        }

        public bool TryGetChampValeurSecondaire(out IMyIndex<IChampKPI> retour)
        {
#if AUTRE_VERSION_REPORT
            retour = ReportSecondaire.GetChampsReport(true, false, true).EnumererAvecIndex().FirstOrDefault(i => i.Element == null || (!i.Element.EstChampDeRemplissage() && i.Element.NomAgregat != null));
#else
            retour = ReportSecondaire.GetChampsReport(true, false, true).EnumererAvecIndex().FirstOrDefault(i => i.Element == null || i.Element.Agregation.IsAgreged());
#endif
            return retour != null;
        }

        public bool TryGetChampReportValeurSecondaire(out IMyIndex<ChampReport> retour)
        {
#if AUTRE_VERSION_REPORT
            retour = ReportSecondaire.GetChampsReport(true, false, true).EnumererAvecIndex().FirstOrDefault(i => i.Element == null || (!i.Element.EstChampDeRemplissage() && i.Element.NomAgregat != null));
#else
            retour = ReportSecondaire.GetChampsReport(true, false, true).EnumererAvecIndex().FirstOrDefault(i => i.Element == null || i.Element.Agregation.IsAgreged());
#endif
            return retour != null;
        }

        public ISousReportKPI GetReportKPIValeurTertiaire()
        {
            return ReportTertiaire;
        }

        public bool TryGetChampValeurTertiaire(out IMyIndex<IChampKPI> retour)
        {
#if AUTRE_VERSION_REPORT
            retour = ReportTertiaire.GetChampsReport(true, false, true).EnumererAvecIndex().FirstOrDefault(i => i.Element == null || (!i.Element.EstChampDeRemplissage() && i.Element.NomAgregat != null));
#else
            retour = ReportTertiaire.GetChampsReport(true, false, true).EnumererAvecIndex().FirstOrDefault(i => i.Element == null || i.Element.Agregation.IsAgreged());
#endif
            return retour != null;
        }

        public bool TryGetChampReportValeurTertiaire(out IMyIndex<ChampReport> retour)
        {
#if AUTRE_VERSION_REPORT
            retour = ReportTertiaire.GetChampsReport(true, false, true).EnumererAvecIndex().FirstOrDefault(i => i.Element == null || (!i.Element.EstChampDeRemplissage() && i.Element.NomAgregat != null));
#else
            retour = ReportTertiaire.GetChampsReport(true, false, true).EnumererAvecIndex().FirstOrDefault(i => i.Element == null || i.Element.Agregation.IsAgreged());
#endif
            return retour != null;
        }

        /// <summary>
        /// Comparison filters are added only when that comparison has a value field. An unused slot
        /// adds nothing to the page filter.
        /// </summary>
        public override FiltreGroupe GetFiltreWherePage()
        {
            var retour = new FiltreGroupe();

            retour.Liste.Add(ReportPrincipal.FiltreWhere);
            if (TryGetChampValeurSecondaire(out var unused))
            {
                retour.Liste.Add(ReportSecondaire.FiltreWhere);
            }
            if (TryGetChampValeurTertiaire(out unused))
            {
                retour.Liste.Add(ReportTertiaire.FiltreWhere);
            }
            return retour;
        }

        public override FiltreGroupe GetFiltreHavingPage()
        {
            var retour = new FiltreGroupe();

            retour.Liste.Add(ReportPrincipal.FiltreHaving);
            if (TryGetChampValeurSecondaire(out var unused))
            {
                retour.Liste.Add(ReportSecondaire.FiltreHaving);
            }
            if (TryGetChampValeurTertiaire(out unused))
            {
                retour.Liste.Add(ReportTertiaire.FiltreHaving);
            }
            return retour;
        }

        public IEnumerable<ReportCenter> GetReportsDuKPI()
        {
            yield return ReportPrincipal;
            if (TryGetChampValeurSecondaire(out var unused))
            {
                yield return ReportSecondaire;
            }
            if (TryGetChampValeurTertiaire(out var unused2))
            {
                yield return ReportTertiaire;
            }
        }

        public override IEnumerable<ReportExecutableBase> GetReportEtSousReports()
        {
            yield return this;
            yield return ReportPrincipal;
            if (TryGetChampValeurSecondaire(out var unused))
            {
                yield return ReportSecondaire;
            }
            if (TryGetChampValeurTertiaire(out var unused2))
            {
                yield return ReportTertiaire;
            }
        }

        /// <summary>
        /// Clone first, then point the clone's own tree at the given dashboard. ReportKPI derives
        /// from ReportCenter, so OfType keeps the tile itself as well as its sub-reports.
        /// </summary>
        public ReportKPI ClonerKPI(Dashboard dashboard)
        {
            var retour = this.Cloner();
            retour.GetReportEtSousReports().OfType<ReportCenter>().ForEach(r => r.DossierPublied = dashboard);
            return retour;
        }

        /// <summary>
        /// Unlike the page filters, execution fills the filters of all three slots, whether or not
        /// a comparison has a value field.
        /// </summary>
        public override void RemplirFiltreWherePourExecution(FiltreGroupe parent, bool isPrendreEnCompteFiltreReport, GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur)
        {
            ReportPrincipal.RemplirFiltreWherePourExecution(parent, isPrendreEnCompteFiltreReport, gestionUtilisateurs, utilisateur);
            ReportSecondaire.RemplirFiltreWherePourExecution(parent, isPrendreEnCompteFiltreReport, gestionUtilisateurs, utilisateur);
            ReportTertiaire.RemplirFiltreWherePourExecution(parent, isPrendreEnCompteFiltreReport, gestionUtilisateurs, utilisateur);
        }

        public override void RemplirFiltreHavingPourExecution(FiltreGroupe parent, bool isPrendreEnCompteFiltreReport)
        {
            ReportPrincipal.RemplirFiltreHavingPourExecution(parent, isPrendreEnCompteFiltreReport);
            ReportSecondaire.RemplirFiltreHavingPourExecution(parent, isPrendreEnCompteFiltreReport);
            ReportTertiaire.RemplirFiltreHavingPourExecution(parent, isPrendreEnCompteFiltreReport);
        }
        #endregion

        #region private
        /// <summary>
        /// Runs at the end of loading to move older files into the named slots. There the
        /// indicators were stored in SousReportList: entry 0 becomes the main indicator and entry 1
        /// the first comparison. A slot is filled only while its Identifiant is still null, so a
        /// file that already has named slots is not overwritten.
        /// </summary>
        private RetourAvecListErreur InitialiserReportsKPI()
        {
            var retour = new RetourAvecListErreur();
            var isSousReportChange = false;
            // The pattern match also skips the move when the entry is not a ReportCenter, leaving
            // the default empty report in place.
            if (ReportPrincipal.Identifiant == null && SousReportList.Count >= 1 && SousReportList[0] is ReportCenter report1)
            {
                ReportPrincipal = report1;
                ReportPrincipal.IsSousReport = false;
                isSousReportChange = true;
            }
            if (ReportSecondaire.Identifiant == null && SousReportList.Count >= 2 && SousReportList[1] is ReportCenter report2)
            {
                ReportSecondaire = report2;
                ReportSecondaire.IsSousReport = false;
                isSousReportChange = true;
            }
            // The list is cleared only after at least one entry was moved. If neither entry is
            // moved, SousReportList is left as it was.
            if (isSousReportChange)
            {
                SousReportList.Clear();
            }
            // When the file has no second comparison, one is built from the source and model of
            // the first comparison, so the tile always has three slots to work with.
            if (ReportTertiaire.Identifiant == null)
            {
                var ultime = ReportSecondaire;
                // A multi-report comparison holds its real source in its first sub-report, so that
                // one is used instead.
                if (ReportSecondaire.IsMultiReport && ReportSecondaire.SousReportList.FirstOrDefault() is ReportCenter rc)
                {
                    ultime = rc;
                }
                // Without a published folder there is nothing to build from, and the second
                // comparison stays empty and without an identifier.
                if (ultime.DossierPublied != null)
                {
                    ReportCenterHelper.InitReportKpiList(ultime.Source, ultime.DossierPublied, ultime.Modele, ReportTertiaire);
                    // The new report gets an identifier here, so on the next load Identifiant is
                    // no longer null and this step is skipped.
                    GenerateurIdentifiant.GenererEtModifierId<ReportCenter>(this, ReportTertiaire, true, string.Empty, true, null);
                }
            }
            // The value comes from ChargerSousReports, read before the main indicator was loaded.
            // When the file did not contain it, the label is hidden, which matches the default set
            // in ClearInternal.
            if (_isAfficherLibelleIndicateur != null)
            {
                ReportPrincipal.TendanceKPI.IsAfficherLibelleIndicateur = _isAfficherLibelleIndicateur.Value;
            }
            else
            {
                ReportPrincipal.TendanceKPI.IsAfficherLibelleIndicateur = false;
            }
            return retour;
        }

        #region Validation de l'enregistrement des alertes
        /// <summary>
        /// True when this formatting is switched on and applied on its own rather than combined
        /// with the standard display. The caller uses that to decide that the comparison, not the
        /// main indicator, drives alerts.
        /// </summary>
        private bool IsMiseEnFormeStandardMaisIndicateurPrAffiche(MiseEnFormeTendance x)
        {
            return (x.IsActif && !(x.ApplicationMiseEnForme == EnumMiseEnFormeKPI.StandardEtMiseEnForme));
        }


        private bool IsDisableSettingCouleurFond { get; set; }

        private void SetIsDisableSettingCouleurFond(bool x)
        {
            IsDisableSettingCouleurFond = x;
        }


        private bool IsDisableChangingTypeCouleurIndicateurPM { get; set; }

        private void SetIsDisableChangingTypeCouleurIndicateurPM(bool x)
        {
            IsDisableChangingTypeCouleurIndicateurPM = x;
        }

        #endregion

        private RetourAvecErreur ChargerSousReports(GroupePersistantDico x, EnumEnregistrerArgs y, bool z)
        {
            // This flag is read into a field rather than applied directly. InitialiserReportsKPI
            // may still replace ReportPrincipal, and it applies the value to whichever report ends
            // up as the main one.
            if (x.GetDonnee("TTUxNDEwMA==") is GroupePersistantDico c)
            {
                if (c.GetDonnee("TTUxNDEwMTA=") is GroupePersistantDico c2)
                {
                    if (c2.Contains("TTUxNDEwMjA="))
                    {
                        _isAfficherLibelleIndicateur = c2.GetPropriete<bool>("TTUxNDEwMjA=");
                    }
                    else
                    {
                        _isAfficherLibelleIndicateur = null;
                    }
                }
            }
            var retour = new RetourAvecListErreur();
            // Each slot is loaded only when its key exists. A missing slot keeps the default empty
            // report created by Initialiser.
            if (x.Contains("TTUxNDEwMA=="))
            {
                retour.AddRange(x.ChargerIEnregistrable(z, y, ReportPrincipal, "TTUxNDEwMA=="));
            }
            if (x.Contains("TTUxNDA1MA=="))
            {
                retour.AddRange(x.ChargerIEnregistrable(z, y, ReportSecondaire, "TTUxNDA1MA=="));
            }
            if (x.Contains("TTUxNDI3OQ=="))
            {
                retour.AddRange(x.ChargerIEnregistrable(z, y, ReportTertiaire, "TTUxNDI3OQ=="));
            }
            // Errors from all three slots are collected, so one bad slot does not stop the others
            // from loading.
            return retour.Erreurs.Any() ? retour.ToRetourAvecErreur() : RetourAvecErreur.OperationReussie;
        }

        private CouleurTheme CreerCouleurComplementaireParDefaut(GroupePersistantDico x)
        {
            return new CouleurTheme(EnumTypeCouleur.Complementaire, CouleursComplementairesCouleurDeFond.Count, CouleursTheme.DefaultCouleurPalette);
        }
        #endregion

        #region RemoveAtDeserialisation
        private void ClearInternal()
        {
            ReportPrincipal.TendanceKPI.IsAfficherLibelleIndicateur = false;
            ReportSecondaire.TendanceKPI.IsAfficherLibelleIndicateur = true;
            ReportTertiaire.TendanceKPI.IsAfficherLibelleIndicateur = true;
        }
        #endregion

        #endregion

        #region Methodes
        #region public

#if CATEGORIE_CHAMP_KPI
        public override EnumCategorieChampReport GetCategorieChampReport()
        {
            return EnumCategorieChampReport.Kpi;
        }
#endif

        internal void ModifierValeurChoixUiUnregisteredValues()
        {
            ReportSecondaire.Nom = Traduction.rs_IndicateurDeComparaison;
            ReportTertiaire.Nom = Traduction.rs_IndicateurDeComparaison2;
            // Only a tile still on the default alert choice is switched. A choice already stored
            // in the file is never changed here.
            if (ChoixAlerte == EnumChoixAlerte.IndicateurPrincipal)
            {
                if (IsMiseEnFormeStandardMaisIndicateurPrAffiche(ReportSecondaire.TendanceKPI.MiseEnFormeValeurNegative)
                    || IsMiseEnFormeStandardMaisIndicateurPrAffiche(ReportSecondaire.TendanceKPI.MiseEnFormeValeurPositive)
                    || IsMiseEnFormeStandardMaisIndicateurPrAffiche(ReportSecondaire.TendanceKPI.MiseEnFormeValeurNulle))
                {
                    ChoixAlerte = EnumChoixAlerte.Comparaison1;
                }
            }
        }

#if MIGRATION_COULEURS_V5
        #region Coulour

        /// <summary>
        /// Applies an older short colour id. When the colour was already set during migration (see
        /// ChangerCouleurDeFonds), the call does nothing.
        /// </summary>
        internal void ChangerCouleurFondFromShortIdColor(int idColor, int opacity)
        {
            if (IsDisableSettingCouleurFond)
            {
                return;
            }
            // Valid short ids are 0 to 7. Anything else leaves the background unchanged.
            var isOutOfRange = idColor < 0 || idColor > 7;
            if (isOutOfRange)
            {
                return;
            }
            // Id 1 appends a black complementary colour on every call, so repeated calls add one
            // entry each time.
            if (idColor == 1)
            {
                CouleursComplementairesCouleurDeFond.Add(new CouleurTheme(EnumTypeCouleur.Complementaire, 0, Color.Black));
            }
            CouleurDeFond = new CouleurNuancier(idColor.GetIdentifiantCouleurFromShortId(), opacity);
        }

        /// <summary>
        /// Only ids 2 to 7 are accepted for indicator colours. Nothing changes unless the main
        /// indicator drives alerts and its zero-value formatting is still off.
        /// </summary>
        internal void ChangerCouleurIndicateurPM(int idColor)
        {
            if (IsDisableChangingTypeCouleurIndicateurPM)
            {
                return;
            }
            var isOutOfRange = idColor < 2 || idColor > 7;
            if (isOutOfRange)
            {
                return;
            }
            if (ChoixAlerte == EnumChoixAlerte.IndicateurPrincipal && !ReportPrincipal.TendanceKPI.MiseEnFormeValeurNulle.IsActif)
            {
                ReportPrincipal.TendanceKPI.MiseEnFormeValeurNulle.IsActif = true;
                // The migrated colour is applied at full opacity (100).
                ReportPrincipal.TendanceKPI.MiseEnFormeValeurNulle.Couleur = new CouleurNuancier(idColor.GetIdentifiantCouleurIndicateurFromShortId(), 100);
            }
        }

        /// <summary>
        /// Migrates colour settings from older files. The alert choice is settled first, because
        /// the branch below depends on whether the main indicator drives alerts.
        /// </summary>
        internal void ChangerCouleurDeFonds(GroupePersistantDico x)
        {
            ModifierValeurChoixUiUnregisteredValues();
            if (x.Contains("TTUxMzQxODI=") && x.GetDonnee("TTUxMzQxODI=") is GroupePersistantDico c1)
            {
                // Nothing happens unless the older group marks the colour as set.
                if (c1.GetPropriete<bool>("TTUxMzQxNzIw"))
                {
                    var isIndicateurPrincipalAActiverPourMigration = c1.GetPropriete<bool>("TTUxMzE4Mjc=");
                    if (c1.Contains("TTUxMzE3NDQ="))
                    {
                        // The stored colour goes to exactly one place. It becomes either the main
                        // indicator's zero-value colour or the tile background, never both.
                        if (isIndicateurPrincipalAActiverPourMigration)
                        {
                            if (ChoixAlerte == EnumChoixAlerte.IndicateurPrincipal &&
                                !ReportPrincipal.TendanceKPI.MiseEnFormeValeurNulle.IsActif)
                            {
                                // Blocks later short-id calls from overwriting the colour migrated
                                // here.
                                SetIsDisableChangingTypeCouleurIndicateurPM(true);
                                ReportPrincipal.TendanceKPI.MiseEnFormeValeurNulle.IsActif = true;
                                // Old colour ids are converted to the current numbering.
                                // CouleurDeFondParDefaut is used when the value cannot be read.
                                ReportPrincipal.TendanceKPI.MiseEnFormeValeurNulle.Couleur = c1
                                    .GetCouleurNuancier("TTUxMzE3NDQ=", CouleurDeFondParDefaut, nbs =>
                                        nbs.ConvertirIdentifiantCouleurAncienneVersion());
                            }
                        }
                        else
                        {
                            // Blocks ChangerCouleurFondFromShortIdColor, so the background taken
                            // from the file wins.
                            SetIsDisableSettingCouleurFond(true);
                            CouleurDeFond = c1.GetCouleurNuancier("TTUxMzE3NDQ=", CouleurDeFondParDefaut, nbs => nbs.ConvertirIdentifiantCouleurAncienneVersion());
                        }
                    }
                }
            }
        }
        #endregion
#endif

        #region Définition des méthodes de sérialisation


        /// <summary>
        /// Order matters. The base is loaded first, then the three slots, then the tile settings,
        /// and InitialiserReportsKPI runs last because it checks the identifiers that loading
        /// filled in.
        /// </summary>
        public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
        {
            var retour = new RetourAvecListErreur();
            var retourParent = base.Charger(groupe, args, isChargerDepuisGray);
            if (!retourParent.IsOperationReussie)
            {
                // When the base fails, its result is returned as is and none of the tile's own
                // settings are read.
                return retourParent;
            }

            var retourEngine = ChargerSousReports(groupe, args, isChargerDepuisGray);
            if (!retourEngine.IsOperationReussie)
            {
                retour.Add(retourEngine);
                return retour;
            }
            // A file without an alert choice falls back to the main indicator.
            ChoixAlerte = groupe.GetProprieteAndRemove<EnumChoixAlerte>("MTEzNTg1MDA=", null, EnumChoixAlerte.IndicateurPrincipal);
            // TypeReport is read only when present. Otherwise it keeps the value set by
            // Initialiser.
            if (groupe.Contains("MTY5Mg=="))
            {
                TypeReport = groupe.GetProprieteAndRemove<EnumTypeReport>("MTY5Mg==");
            }

            // Problems reading the background colour are not added to the returned errors, unlike
            // the complementary colours on the next line.
            groupe.ChargerIEnregistrable(isChargerDepuisGray, args, CouleurDeFond, "MTIxODEvNC4wLjAuMA==");
            // Entries that cannot be read are replaced by a complementary colour whose index is
            // the current list count.
            retour.AddRange(groupe.GetListAndRemove(CouleursComplementairesCouleurDeFond, isChargerDepuisGray, args, "MTIzMjgzMzQwMTAw", null, CreerCouleurComplementaireParDefaut));
            var retourInitialiser = InitialiserReportsKPI();
            if (!retourInitialiser.IsOperationReussie)
            {
                retour.AddRange(retourInitialiser);
            }
            return retour;
        }

        /// <summary>
        /// Keys here must stay identical to those read in Charger and ChargerSousReports, or saved
        /// tiles will no longer load their slots or colours.
        /// </summary>
        public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
        {
            base.Enregistrer(groupe, args);
            groupe.AjouterIEnregistrable(args, ReportPrincipal, true, "TTUxNDEwMA==");
            groupe.AjouterIEnregistrable(args, ReportSecondaire, true, "TTUxNDA1MA==");
            groupe.AjouterIEnregistrable(args, ReportTertiaire, true, "TTUxNDI3OQ==");
            // The alert choice is written against a default of IndicateurPrincipal, which is the
            // same fallback Charger uses.
            groupe.AjouterValeur(ChoixAlerte, "MTEzNTg1MDA=", EnumChoixAlerte.IndicateurPrincipal);
            groupe.AjouterValeur(TypeReport, "MTY5Mg==");
            groupe.AjouterIEnregistrable(args, CouleurDeFond, false, "MTIxODEvNC4wLjAuMA==");
            groupe.AjouterFromList(args, CouleursComplementairesCouleurDeFond, "MTIzMjgzMzQwMTAw");
        }

        /// <summary>
        /// The base is copied first. Any source that is not a ReportKPI throws InterneException
        /// after that base copy has already run.
        /// </summary>
        public override void Copy(ICopyable elementACopier, CopyArgs copyArgs)
        {
            base.Copy(elementACopier, copyArgs);
            var elementACopier2 = elementACopier as ReportKPI;
            if (elementACopier2 == null)
            {
                throw new InterneException($"Impossible de copier un élément de type {elementACopier.GetType()} pour une instance de type {GetType()}");
            }
            // The slots and the background are copied into the existing instances rather than
            // replaced by references, so the two tiles share no sub-report.
            ReportPrincipal.Copy(elementACopier2.ReportPrincipal, copyArgs);
            ReportSecondaire.Copy(elementACopier2.ReportSecondaire, copyArgs);
            ReportTertiaire.Copy(elementACopier2.ReportTertiaire, copyArgs);
            ChoixAlerte = elementACopier2.ChoixAlerte;
            TypeReport = elementACopier2.TypeReport;
            CouleurDeFond.Copy(elementACopier2.CouleurDeFond, copyArgs);
            CouleursComplementairesCouleurDeFond.CopyList(elementACopier2.CouleursComplementairesCouleurDeFond, copyArgs);
        }
        #endregion

        /// <summary>
        /// Every slot gets a fresh empty report before ClearInternal runs, because ClearInternal
        /// reads all three of them.
        /// </summary>
        protected override void Initialiser()
        {
            base.Initialiser();
            ReportPrincipal = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, ManagerReport, string.Empty);
            ReportSecondaire = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, ManagerReport, string.Empty);
            ReportTertiaire = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, ManagerReport, string.Empty);
            ChoixAlerte = EnumChoixAlerte.IndicateurPrincipal;
            TypeReport = EnumTypeReport.KPI;
            CouleurDeFond = new CouleurNuancier(EnumTypeCouleur.Complementaire, 0, 100);
            CouleursComplementairesCouleurDeFond = new List<CouleurTheme>();

            // By default the main indicator hides its label and both comparisons show theirs.
            ClearInternal();
        }
        #endregion

        #endregion
    }
}
