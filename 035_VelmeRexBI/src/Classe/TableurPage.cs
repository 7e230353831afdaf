/*
 * Provides a `TableurBase` spreadsheet implementation registered under `EnumTableur.Page`, whose
 * content comes from a `Dashboard` instead of a workbook. `Initialiser` registers factory
 * delegates that build instances with no dashboard, while the public constructor can bind one. The
 * zone queries answer from the dashboard's `Conditions` when a dashboard is present. When none is
 * present, they return empty results. Active-cell, sheet-list and value queries return null or
 * fresh empty collections. The focus and window calls complete without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Struct;

namespace VelmeRex.BI.Classe
{
    public sealed class TableurPage : TableurBase
    {
        /// <summary>
        /// Dashboard whose `Conditions` supply zone names to `GetZones`. It is null for every
        /// instance built through the factory delegates in `Initialiser`, and `GetZones` checks for
        /// that case.
        /// </summary>
        private readonly Dashboard _page;
        private readonly string _nomClasseur;
        private readonly string _cheminClasseur;
        private readonly IEnumerable<string> _cheminClasseurs;

        /// <summary>
        /// Stores the dashboard reference as given, with no null check and no copy. A null argument
        /// is accepted, and the instance then reports no zones.
        /// </summary>
        public TableurPage(Dashboard dashboard)
        {
            _page = dashboard;
        }

        /// <summary>
        /// Registers this spreadsheet kind with `FabriqueTableur`. When `isParDefaut` is true, it
        /// also sets `TableurApplication.Tableur` to `EnumTableur.Page` before the registration,
        /// making this kind the current one. With false, only the registration happens and the
        /// current kind is left as it was.
        /// </summary>
        public static void Initialiser(bool isParDefaut)
        {
            if (isParDefaut)
            {
                TableurApplication.Tableur = EnumTableur.Page;
            }

            // The first three delegates ignore all their arguments and build a new
            // `TableurPage(null)` on each call, wrapped with a `true` flag. Any instance obtained
            // this way has no dashboard, so, for example, its `GetZones` returns an empty list.
            // The remaining delegate and the three trailing null entries are passed through to
            // `ElementFabriqueTableur` unchanged.
            FabriqueTableur.Initialiser(EnumTableur.Page,
                new ElementFabriqueTableur((x, y, z) => new RetourAvecErreurDisposable<TableurBase>(new TableurPage(null),
                        true), (x, y, z, k, want) => new RetourAvecErreurDisposable<TableurBase>(new TableurPage(null), true),
                    (x, y, z, k, want) => new RetourAvecErreurDisposable<TableurBase>(new TableurPage(null), true),
                    (x, y, z, k, want, w) => throw new NotImplementedException(),
                    null, null, null));
        }

        /// <summary>
        /// Releases nothing: the instance holds only a reference to the dashboard and does not
        /// dispose it, so the dashboard stays usable after this object is disposed.
        /// </summary>
        protected override void InterneDispose()
        {
        }

        public override RetourAvecErreur TestConnexionTableur()
        { throw new NotImplementedException();
        }

        /// <summary>
        /// Reports the same `EnumTableur.Page` value under which `Initialiser` registers the
        /// factory, so callers that compare this value with `TableurApplication.Tableur` see a
        /// match after `Initialiser(true)`.
        /// </summary>
        public override EnumTableur TypeTableur
        {
            get { return EnumTableur.Page; }
        }

        public override void ViderContenu(IMyRange range)
        {
            throw new NotImplementedException();
        }

        public override FeuillePlage GetSelectionActiveBasique()
        {
            throw new NotImplementedException();
        }

        public override IMyRange GetRangeSelectionBasique()
        {
            throw new NotImplementedException();
        }

        public override IMyRange GetCelluleActiveBasique()
        {
            throw new NotImplementedException();
        }

        public override List<FeuillePlage> GetSelectionActiveAvanced()
        {
            throw new NotImplementedException();
        }

        public override List<IMyRange> GetRangeSelectionAvanced()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Always returns null regardless of state, so callers asking for the active cell through
        /// this method must handle a null range.
        /// </summary>
        public override IMyRange GetCelluleActiveAvanced()
        {
            return null;
        }

        public override void SetSelectionActive(FeuillePlage selection)
        {
            throw new NotImplementedException();
        }

        public override IMyRange GetCelluleCommentaireEC(ICommentaireReader commentaireReader,
            CancellationTokenSource cancellationToken)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Ignores the comment reader and the cancellation token and returns a null zone name
        /// paired with a new empty path list. Because the list is freshly allocated on each call, a
        /// caller may add to it without affecting later calls.
        /// </summary>
        public override (string zoneReport, List<string> chemins) GetZonesReportEnCours(
            ICommentaireReader commentaireReader, CancellationTokenSource cancellationToken)
        {
            return (null, new List<string>());
        }

        protected override string GetSeparatorRange()
        {
            throw new NotImplementedException();
        }

        protected override string GetUnionRange()
        {
            throw new NotImplementedException();
        }

        protected override RetourAvecErreur<string> InterneTraduireDeMasqueLocalAInternationnal(string masqueLocal)
        {
            throw new NotImplementedException();
        }

        protected override RetourAvecErreur<string> InterneTraduireDeMasqueInternationalALocal(
            string masqueInternational)
        {
            throw new NotImplementedException();
        }

        public override string TraductionMasqueGeneral
        {
            get { throw new NotImplementedException(); }
        }

        public override string SeparateurDecimal
        {
            get { throw new NotImplementedException(); }
        }

        public override string SeparateurMillier
        {
            get { throw new NotImplementedException(); }
        }

        protected override IMyRange GetRange(IMyWorksheet feuille, string cellule)
        {
            throw new NotImplementedException();
        }

        public override IMyRange GetRangeByZone(string zone, string nomFeuilleEnCours)
        {
            throw new NotImplementedException();
        }

        public override IMyWorksheet GetFeuille(string feuille)
        {
            throw new NotImplementedException();
        }

        public override IMyWorksheet GetFeuille(int numFeuille, bool isOnlyVisible = false)
        {
            throw new NotImplementedException();
        }

        public override IMyWorksheet GetFeuilleActive()
        {
            throw new NotImplementedException();
        }

        public override void ActiverFeuille(IMyWorksheet feuille)
        {
            throw new NotImplementedException();
        }

        public override bool IsFeuilleExiste(string feuille)
        {
            throw new NotImplementedException();
        }

        public override string CreerFeuille(string feuille, string feuilleprecedente)
        {
            throw new NotImplementedException();
        }

        public override string CreerFeuillePremierePosition(string feuille)
        {
            throw new NotImplementedException();
        }

        public override void CreerFeuilleApresFeuilleActive(string feuille)
        {
            throw new NotImplementedException();
        }

        public override void DeplacerFeuilleApres(IMyWorksheet feuille, string nomFeuillePrecedente)
        {
            throw new NotImplementedException();
        }

        public override List<FeuilleCellule> GetReportClasseurEntier()
        {
            throw new NotImplementedException();
        }

        public override List<FeuilleCellule> GetReportFeuille(List<string> feuilles)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds one `Zone` per dashboard condition, setting only `Nom` from that condition's
        /// `NomZoneReport`. Conditions are kept in their order and duplicates are not removed, so
        /// conditions named "Ventes", "Ventes" and "Stock" yield three zones with those names.
        /// </summary>
        public override IEnumerable<Zone> GetZones()
        {
            // Guards factory-built instances, which carry no dashboard: they get an empty list
            // instead of a null dereference on `_page.Conditions`.
            if (_page == null)
            {
                return new List<Zone>();
            }

            // `Select` is deferred, so `Conditions` is read each time the result is enumerated,
            // not when this method returns. Conditions added to the dashboard after the call but
            // before enumeration therefore appear in the zones, and each enumeration creates new
            // `Zone` objects.
            return _page.Conditions.Select(x => new Zone { Nom = x.NomZoneReport });
        }


        /// <summary>
        /// Returns a new empty list whatever range or `isRecupererTime` value is passed, so any
        /// zone read through this override yields no values.
        /// </summary>
        protected override List<object> InternalGetListValeurZone(IMyRange zone, bool isRecupererTime)
        {
            return new List<object>();
        }

        public override void ConserverClasseur()
        {
            throw new NotImplementedException();
        }

        protected override void GererSparkline(IMyRange currentCellule, ITableauTableurSimple<IReadOnlyCelluleTableur> tableauDeCellule,
            IProprieteSparkline sparklineProperties)
        {
            throw new NotImplementedException();
        }

        protected override bool IsOrdreAlerteInverser()
        {
            throw new NotImplementedException();
        }

        protected override void SetAlerteSurbrillanceDouble(IMyRange range, IAlerte iAlerte)
        {
            throw new NotImplementedException();
        }

        protected override void SetAlerteSurbrillance(IMyRange range, IAlerte iAlerte)
        {
            throw new NotImplementedException();
        }

        protected override void SetAlerteValeur(IMyRange range, IAlerte iAlerte)
        {
            throw new NotImplementedException();
        }

        protected override void SetAlerteBarre(IMyRange range, IAlerte iAlerte)
        {
            throw new NotImplementedException();
        }

        protected override void SetAlerteNuance2Couleurs(IMyRange range, IAlerte iAlerte)
        {
            throw new NotImplementedException();
        }

        protected override void SetAlerteNuance3Couleurs(IMyRange range, IAlerte iAlerte)
        {
            throw new NotImplementedException();
        }

        protected override void SetAlerteIcone(IMyRange range, IAlerte iAlerte)
        {
            throw new NotImplementedException();
        }

        protected override void CopierFormat(IMyRange premiere, IMyRange derniere)
        {
            throw new NotImplementedException();
        }

        protected override void FormaterRange(IMyRange reference, IReadOnlyList<string> identifiantsCellule, IReadOnlyFormat format)
        {
            throw new NotImplementedException();
        }

        protected override void AffecterMasque(IMyRange cellule, ITableauTableurSimple<IReadOnlyCelluleTableur> tableauDeCellule)
        {
            throw new NotImplementedException();
        }

        protected override void AffecterValeurs(ITableauTableurSimple<IReadOnlyCelluleTableur> tableauDeCellule, IMyRange cellule)
        {
            throw new NotImplementedException();
        }

        protected override void ViderFormat(IMyRange range)
        {
            throw new NotImplementedException();
        }

        public override IMyRange GetRange(IMyRange range, int largeur, int hauteur, int offsetLargeur, int offsetHauteur)
        {
            throw new NotImplementedException();
        }

        public override Point GetPointCentralDuTableur()
        {
            throw new NotImplementedException();
        }

        protected override void Autofit(IMyRange range)
        {
            throw new NotImplementedException();
        }

        public override void AffecterZone(IMyRange range, string nomZone, bool hasZoneNomChamp, bool isHorodate,
            bool isAfficheLibelleListing)
        {
            throw new NotImplementedException();
        }

        protected override IEnumerable<Tuple<IMyRange, string>> InterneEnumererCommentaires(string nomfeuille = null,
            Func<string, bool> comparateurFunc = null)
        {
            throw new NotImplementedException();
        }

        public override IProprieteSparkline NettoyageRangeTableau(IMyRange range,
            IReportDeTableur report, bool isViderFormat, bool isUnMerge, bool hasReportTitre, bool hasDrill)
        {
            throw new NotImplementedException();
        }

        public override void Calculate()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Completes without any effect, so base-class code that sets focus can call it without a
        /// branch for this kind.
        /// </summary>
        public override void SetFocus()
        {
        }

        public override void Fermer(bool isSauvegarder)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the stored `_nomClasseur` field as is. Together with `CheminClasseur` and
        /// `CheminsClasseurs`, the value comes only from the corresponding readonly field; no
        /// member of this class computes or alters it.
        /// </summary>
        public override string NomClasseur
        {
            get { return _nomClasseur; }
        }

        public override string CheminClasseur
        {
            get { return _cheminClasseur; }
        }

        /// <summary>
        /// Returns the field reference itself, so a caller that receives it sees the same sequence
        /// object on every call.
        /// </summary>
        public override IEnumerable<string> CheminsClasseurs
        {
            get { return _cheminClasseurs; }
        }

        public override void EnregistrerSous(string cheminDestination, EnumFormat format, OptionsCSV options)
        {
            throw new NotImplementedException();
        }

        public override void EnregistrerCopieSous(string cheminDestination)
        {
            throw new NotImplementedException();
        }

        public override void EnregistrerStream(Stream stream)
        {
            throw new NotImplementedException();
        }

        public override void Enregistrer()
        {
            throw new NotImplementedException();
        }

        public override void MettreAJourIconeBarreOutil()
        {
            throw new NotImplementedException();
        }

        public override void LibererTableurApresAction()
        {
            throw new NotImplementedException();
        }

        public override double GetVersionTableur()
        {
            throw new NotImplementedException();
        }

        public override string GetLibelleTableur()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns a new empty list for every combination of `inclureFeuilleCached` and
        /// `inclureFeuillesVides`. Code that iterates over sheet names therefore does nothing for
        /// this spreadsheet kind.
        /// </summary>
        public override List<string> GetFeuilles(bool inclureFeuilleCached, bool inclureFeuillesVides)
        {
            return new List<string>();
        }

        /// <summary>
        /// Completes without any effect, like `AfficherTableur` below, so calls that restore or
        /// show the spreadsheet window leave this instance unchanged.
        /// </summary>
        public override void RestaurerTableurSiMinimized()
        {
        }

        public override void AfficherTableur()
        {
        }

        protected override bool IsExcel2013OuSuperieur()
        {
            throw new NotImplementedException();
        }

        protected override void AjouterFiltreSurListing(IMyRange cellule)
        {
            throw new NotImplementedException();
        }

        public override void SupprimerFeuille(IMyWorksheet worksheet)
        {
            throw new NotImplementedException();
        }

        public override IMyRange GetCellulePremiereFeuille(string adresse)
        {
            throw new NotImplementedException();
        }

        public override bool IsGraphiqueExiste(string nom, IMyRange rangeReport)
        {
            throw new NotImplementedException();
        }

        public override List<string> GetIdentifiantsGraphiques()
        {
            throw new NotImplementedException();
        }

        public override List<string> GetIdentifiantsGraphiques(IMyWorksheet worksheet)
        {
            throw new NotImplementedException();
        }

        public override void CalculTailleGraphe(bool isAjusterTaille, bool isConserverProportion, double proportion,
            EnumPositionGraphique positionGraphique, int nbLignes, int nbColonnes, IMyRange newCellule, ref int hauteur,
            ref int largeur)
        {
            throw new NotImplementedException();
        }

        public override void CreerGraphique(IMyRange rangeReport, IMyRange celluleGraphe, GraphiqueProperties properties,
            string feuilleDepart, IMyGraphe modele)
        {
            throw new NotImplementedException();
        }

        public override void CreerCompteur(IMyRange rangeReport, IMyRange celluleGraphe, CompteurProperties properties,
            string feuilleDepart, IMyGraphe modele)
        {
            throw new NotImplementedException();
        }

        public override void CreerThermometre(IMyRange rangeReport, IMyRange celluleGraphe, ThermometreProperties properties,
            string feuilleDepart, IMyGraphe modele)
        {
            throw new NotImplementedException();
        }

        public override Tuple<IMyRange, IMyRange> GetRangeGraphique(IMyGraphe graph)
        {
            throw new NotImplementedException();
        }

        public override void SupprimerGraphique(IMyGraphe graph)
        {
            throw new NotImplementedException();
        }

        public override void ViderGraphique(IMyGraphe graph)
        {
            throw new NotImplementedException();
        }

        public override IMyRange MyUnion(List<IMyRange> ranges)
        {
            throw new NotImplementedException();
        }

        public override RetourAvecErreur<List<string>> GetConfigurations()
        {
            throw new NotImplementedException();
        }

        public override RetourAvecErreur SetConfigurations(List<string> configurations)
        {
            throw new NotImplementedException();
        }

        public override IMyGraphe GetGraphique(string identifiant, IMyRange rangeReport)
        {
            throw new NotImplementedException();
        }

        public override IEnumerable<IMyGraphe> GetGraphiques(string identifiant)
        {
            throw new NotImplementedException();
        }

        public override void CreerTCD(ITableauCroiseDynamique tblCroiseDynamique, bool isCreerTcd)
        {
            throw new NotImplementedException();
        }

        public override void DeplacerTcd(string identifiantTcd, IMyRange nouvelleCellule, string feuilleOrigine)
        {
            throw new NotImplementedException();
        }

        public override void RafraichirTcd()
        {
            throw new NotImplementedException();
        }

        public override IMyRange TcdExiste(string nomTcd, string zoneSource)
        {
            throw new NotImplementedException();
        }

        public override int NombreDeTcd(string prefixe)
        {
            throw new NotImplementedException();
        }

        public override void SupprimerTcd(string identifiantTcd, string zoneSource)
        {
            throw new NotImplementedException();
        }

        public override IMyRange SupprimerSlicers(string identifiantSlicer)
        {
            throw new NotImplementedException();
        }

        public override RetourAvecErreurDisposable<FichierTemporaire> ExporterLaRange(IMyRange range)
        {
            throw new NotImplementedException();
        }

        public override IMyRange GetReportFromGraphique(IMyGraphe graph, ICommentaireReader commentaireReader)
        {
            throw new NotImplementedException();
        }

        public override bool IsGraphiqueSelected()
        {
            throw new NotImplementedException();
        }

        public override void RedimensionnerGraphique(IMyGraphe graph, double width, double height)
        {
            throw new NotImplementedException();
        }

        public override void RecupererDimensionGraphique(IMyGraphe graph, out double width, out double height)
        {
            throw new NotImplementedException();
        }

        public override RetourAvecErreurDisposable<FichierTemporaire> ExporterLeGraphique(IMyGraphe graph)
        {
            throw new NotImplementedException();
        }

        public override string GetIdentifiantGraphiqueSelected()
        {
            throw new NotImplementedException();
        }

        protected override bool HasCalculObligatoire()
        {
            throw new NotImplementedException();
        }

        public override void ChangerFichier(string chemin)
        {
            throw new NotImplementedException();
        }

        public override long CalculerTaille()
        {
            throw new NotImplementedException();
        }

        public override void SetMaximized()
        {
            throw new NotImplementedException();
        }

        public override void SetZoom(int zoom)
        {
            throw new NotImplementedException();
        }
    }
}
