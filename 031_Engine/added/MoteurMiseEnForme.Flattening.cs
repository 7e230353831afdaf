using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.Moteur.Execution;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.Engine.Moteur.Interface;
using MyBuilder.Engine.MyEnum;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.Classe;
using MyTableur.FW.FW.Interface;
using MyCore.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.Engine.Moteur
{
    /// <summary>
    /// Valeur d'une cellule de formule tant que la mise en forme la déplace : sa position (X, Y), les décalages vers
    /// les cellules de ses arguments (recalés quand une colonne ou une ligne de rupture est ôtée) et la formule dont
    /// les arguments sont des repères numérotés ; ToValeurFinale en fait la formule du tableur.
    /// </summary>
    public sealed class FormatableValue
    {
        private int _x;
        private int _y;
        private List<int> _decalages = new List<int>();
        private string _valeurIf;

        public FormatableValue(int x, int y)
        {
            _x = x;
            _y = y;
        }

        public int GetX() => _x;
        public void SetX(int x) => _x = x;
        public int GetY() => _y;
        public void SetY(int y) => _y = y;
        public List<int> GetSpanX() => _decalages;
        public void SetSpanX(List<int> decalages) => _decalages = decalages;
        public List<int> GetLstArgument() => _decalages;
        public string GetValeurIf() => _valeurIf;
        public void SetValeurIf(string valeurIf) => _valeurIf = valeurIf;

        /// <summary>
        /// La formule où chaque repère n (des deux sortes) devient la référence relative à la cellule située au n-ième
        /// décalage sur la même ligne.
        /// </summary>
        public object ToValeurFinale()
        {
            if (_valeurIf == null)
                return null;
            string repere = "(" + Regex.Escape(ConstanteGdDevis.LstArgsValeur) + "|" + Regex.Escape(ConstanteGdDevis.LstArgsMiseEnForme) + @")(\d+)\1";
            return Regex.Replace(_valeurIf, repere, m => "RC[" + _decalages[int.Parse(m.Groups[2].Value)] + "]");
        }
    }

    /// <summary>
    /// Repères et préfixe des formules de variation que la mise en forme écrit.
    /// </summary>
    internal static class ConstanteGdDevis
    {
        internal const string LstArgsValeur = "#V#";
        internal const string LstArgsMiseEnForme = "#F#";
        internal const string PreparationIf = "=";
        // une condition du tableur rend vrai ou faux, une condition numérique 1 ou 0
        internal const string FormatIfExcel = "IF({0},TRUE,FALSE)";
        internal const string FormatIfNumeriqueExcel = "IF({0},1,0)";
        internal static string MsgVariationAAppliquerVarIfText => MyTranslation.FW.Traduction.rs_Erreur;
    }

    /// <summary>
    /// Les tests et les clés que la mise en forme passe aux requêtes sur ses champs, ses totaux et ses valeurs, faits
    /// une fois.
    /// </summary>
    internal sealed class DelegateCache
    {
        internal static readonly DelegateCache Instance = new DelegateCache();

        // champs affichés (ils prennent une colonne, une ligne d'en-tête ou un libellé)
        internal readonly Func<global::MyBuilder.Engine.Execution.IChampMiseEnForme, bool> CheckVisible = champ => champ.IsVisible;
        internal readonly Func<ChampMiseEnForme, bool> CheckFlagA = champ => champ.IsVisible();
        internal readonly Func<ChampMiseEnForme, bool> CheckFlagB = champ => champ.IsVisible();
        internal readonly Func<ChampMiseEnForme, bool> CheckFlagC = champ => champ.IsVisible();
        internal readonly Func<ChampMiseEnForme, bool> CheckFlagD = champ => champ.IsVisible();
        internal readonly Func<ChampMiseEnForme, bool> CheckFlagE = champ => champ.IsVisible();
        internal readonly Func<ChampMiseEnForme, bool> CheckFlagG = champ => champ.IsVisible();
        internal readonly Func<ChampMiseEnForme, bool> CheckFlagP = champ => champ.IsVisible();
        // un champ en mode plan porte son libellé dans la ligne
        internal readonly Func<ChampMiseEnForme, bool> CheckFlagQ = champ => champ.IsOutlineMode();
        // l'indicateur parmi les champs (les champs de ligne ont le rang -1)
        internal readonly Func<ChampMiseEnForme, bool> CheckFlagF = champ => champ.GetIndicatorRank() >= 0;

        // dimensions et champs agrégés, leur ordre
        internal readonly Func<ChampMiseEnForme, bool> CheckAgregated = champ => champ.GetAggregation() != EnumAgregation.Aucune;
        internal readonly Func<ChampMiseEnForme, bool> CheckNotAgregated = champ => champ.GetAggregation() == EnumAgregation.Aucune;
        internal readonly Func<ChampMiseEnForme, int> GetLevel = champ => champ.GetSortIndex();
        internal readonly Func<ChampMiseEnForme, int> GetIndex = champ => champ.GetListingPosition();
        internal readonly Func<ChampMiseEnForme, bool> CheckDispositionNonZero = champ => champ.GetSubTotalPosition() != default;
        internal readonly Func<ChampMiseEnForme, KeyValuePair<string, int>> MakeIdentifierPairB = champ => new KeyValuePair<string, int>(champ.Identifiant, champ.GetListingPosition());
        internal readonly Func<(EnumDisposition, ChampMiseEnForme), (EnumDisposition, string)> ComparePairs = paire => (paire.Item1, paire.Item2.Identifiant);

        // totaux qui portent le nom de leur dimension
        internal readonly Func<IReadOnlyTotal, bool> CheckDimensionNameD = total => total.IsAffecteNomDimension;
        internal readonly Func<IReadOnlyTotal, bool> CheckDimensionNameE = total => total.IsAffecteNomDimension;
        internal readonly Func<IReadOnlyTotal, bool> CheckDimensionNameF = total => total.IsAffecteNomDimension;

        // valeurs parentes non vides
        internal readonly Func<object, bool> CheckObjectNotEmptyC = valeur => !string.IsNullOrEmpty(valeur?.ToString());
        internal readonly Func<object, bool> CheckObjectNotEmptyD = valeur => !string.IsNullOrEmpty(valeur?.ToString());
        internal readonly Func<object, bool> CheckSecureStringNotEmptyB = valeur => !string.IsNullOrWhiteSpace(valeur.ToSecureString(string.Empty));
    }

    /// <summary>
    /// Les champs d'une ligne que la mise en forme écrit, et les positions de l'enregistrement qu'un zoom garde : celles
    /// des champs, les valeurs qui suivent (indicateurs, totaux) étant vidées.
    /// </summary>
    internal sealed class IndexLimitFilter
    {
        internal IReadOnlyList<ChampMiseEnForme> Champs { get; set; }

        internal bool IsBelowCountCheck(int index) => index < Champs.Count;

        internal bool IsBelowCountCheckB(int index) => index < Champs.Count;
    }

    /// <summary>
    /// Les indicateurs d'une cellule que la mise en forme écrit, lus dans l'enregistrement à partir de StartIndex ; un
    /// zoom garde les positions des dimensions qui les précèdent.
    /// </summary>
    internal sealed class FormatState
    {
        internal int StartIndex { get; set; }

        internal IReadOnlyList<ChampMiseEnForme> Champs { get; set; }

        internal bool IsInRange(int index) => index < StartIndex;

        internal bool IsInRangeB(int index) => index < StartIndex;
    }

    /// <summary>
    /// Séparateurs des libellés joints (ruptures d'en-tête, libellé de total et indicateur).
    /// </summary>
    internal static class EngineCore
    {
        internal const string Separateur = " - ";
    }

    internal static class EnumCore
    {
        internal const string ChaineCaracteresSeparation = " ";
    }

    /// <summary>
    /// Le blanc que la mise en forme place entre deux détails d'alerte et dans une liste de validation vide.
    /// </summary>
    internal static class ConstantKernel
    {
        internal const string ERROR = " ";
    }

    /// <summary>
    /// L'entrée de la mise en forme, l'aplatissement de l'arbre des cellules et le contexte du corps d'un listing.
    /// </summary>
    public static partial class MoteurMiseEnForme<T> where T : ICelluleMoteurMiseEnForme<T>
    {
        /// <summary>
        /// Le tableau d'un report selon sa sorte : listing, tableau croisé, cellule, liste ou invite, et les graphiques
        /// en deux colonnes (libellé, valeur).
        /// </summary>
        private static RetourAvecListErreurEtWarnings<TableauTableurAvecRupture> RemplirTableauTableurEtRetournerListeErreurEclate(EnumTableur fichierOutPut, ICrossTabTotals<T> row, ReportMiseEnForme rapport, bool firstLoop,
            DateTime? dateDebutTraitement, FusionneurFormat fusionneur, IFiltreGroupeExecution filtreInfo, IFiltreGroupeExecution filtreInfo2)
        {
            switch (rapport.GetTypeReport())
            {
                case EnumTypeReport.Listing:
                case EnumTypeReport.ListingTcd:
                case EnumTypeReport.Liste:
                    return BuildTableauMiseEnFormeComplet(fichierOutPut, row, rapport, dateDebutTraitement, fusionneur, filtreInfo, filtreInfo2);
                case EnumTypeReport.TableauCroise:
                case EnumTypeReport.TableauCroiseTcd:
                case EnumTypeReport.Carte:
                    return BuildTableauCroise(fichierOutPut, row, rapport, dateDebutTraitement, fusionneur, filtreInfo, filtreInfo2);
                case EnumTypeReport.Graphique:
                case EnumTypeReport.Camembert:
                case EnumTypeReport.Jauge:
                case EnumTypeReport.Waterfall:
                    return BuildTableauPlat(fichierOutPut, row, rapport, firstLoop, fusionneur);
                default:
                    return BuildReportTable(fichierOutPut, row, rapport, false, dateDebutTraitement, fusionneur, filtreInfo, filtreInfo2);
            }
        }

        /// <summary>
        /// Les cellules de l'arbre le long d'un axe (lignes si isLigne, sinon colonnes), dans l'ordre d'affichage :
        /// les feuilles, et en tableau croisé dynamique la cellule d'un champ à sous-total avant (Tete) ou après (Pied)
        /// ses enfants.
        /// </summary>
        public static List<T> MiseAPlat(T cellule, bool isLigne, ReportMiseEnForme report, IReadOnlyList<ChampMiseEnForme> champs, int profondeur, bool isPivot, bool avecIndicateurs)
        {
            var retour = new List<T>();
            IReadOnlyList<T> enfants = isLigne ? cellule.CelluleLigne : cellule.CelluleColonne;
            if (enfants == null || enfants.Count == 0)
            {
                retour.Add(cellule);
                return retour;
            }

            // la cellule totale d'un listing qui porte ses totaux : leurs lignes en tête ou au pied du corps ; celle d'un
            // tableau croisé, ses totaux en ligne (sur les lignes) ou en colonne (sur les colonnes) en tête ou au pied
            bool isListing = report.GetListingTotalCount() > 0;
            IReadOnlyList<IReadOnlyTotal> totaux = isListing ? (isLigne ? cellule.ReadOnlyTotauxLigne : null) : isLigne ? cellule.ReadOnlyTotauxColonne : cellule.ReadOnlyTotauxLigne;
            if (profondeur == -1 && totaux?.Any(total => !total.IsBaseSurSource) == true)
            {
                bool enTete = (isListing ? report.GetListingTotalPosition() : isLigne ? report.GetRowTotalPosition() : report.GetColumnTotalPosition()) == EnumPositionElement.Tete;
                if (enTete)
                    retour.Add(cellule);
                foreach (T enfant in enfants)
                    retour.AddRange(MiseAPlat(enfant, isLigne, report, champs, profondeur + 1, isPivot, avecIndicateurs));
                if (!enTete)
                    retour.Add(cellule);
                return retour;
            }

            ChampMiseEnForme champ = profondeur >= 0 && profondeur < champs.Count ? champ = champs[profondeur] : null;
            bool avecSousTotal = isPivot && avecIndicateurs && champ != null && champ.HasSubTotal();
            if (avecSousTotal && champ.GetSubTotalPosition() == EnumPositionElement.Tete)
                retour.Add(cellule);
            foreach (T enfant in enfants)
                retour.AddRange(MiseAPlat(enfant, isLigne, report, champs, profondeur + 1, isPivot, avecIndicateurs));
            if (avecSousTotal && champ.GetSubTotalPosition() != EnumPositionElement.Tete)
                retour.Add(cellule);
            return retour;
        }

        /// <summary>
        /// Le report et les champs agrégés du corps d'un listing, la hauteur d'une cellule (une ligne par total cumulable)
        /// et le format d'une disposition pour un champ.
        /// </summary>
        private sealed class FormatContext2
        {
            internal ReportMiseEnForme Report { get; set; }

            internal FusionneurFormat Formatter { get; set; }

            internal List<ChampMiseEnForme> Champs { get; set; }

            internal int CountChamps(T element) => Math.Max(1, element.ReadOnlyTotauxLigne?.Count(total => !total.IsBaseSurSource) ?? 0);

            internal IReadOnlyFormat BuildFormat((EnumDisposition, ChampMiseEnForme) cle) => ResolveFormat(cle.Item1, Report, cle.Item2, Formatter);
        }
    }

    /// <summary>
    /// L'ordre du parcours en cascade : le tableau dans l'ordre où la mise en forme l'a bâti.
    /// </summary>
    internal static class MiseEnFormeDelegates
    {
        internal static TableauTableurAvecRupture TrierRetourParcourOptimise(TableauTableurAvecRupture tableau, ReportMiseEnForme rapport, FusionneurFormat fusionneur) => tableau;
    }

    /// <summary>
    /// Les groupes de cellules qu'une variation ou une différence compare : les enfants d'une cellule le long de l'axe
    /// de sa référence (lignes, colonnes), avec la profondeur de la cellule sur chaque axe.
    /// </summary>
    internal static class CelluleGroupeHelper
    {
        internal static List<(List<T> cellules, int indexLigne, int indexColonne)> RegrouperCellules<T>(this T cellule, bool isSparadrap, IReadOnlyOperationIndicateur operation,
            IReadOnlyCollection<GalroVik.FW.Interface.IIdentifiable> lignes, IReadOnlyCollection<GalroVik.FW.Interface.IIdentifiable> colonnes) where T : ICelluleMoteurMiseEnForme<T>
        {
            var retour = new List<(List<T>, int, int)>();
            var vues = new HashSet<object>(ReferenceEqualityComparer.Instance);
            var aVoir = new Stack<T>();
            aVoir.Push(cellule);
            while (aVoir.Count > 0)
            {
                T courante = aVoir.Pop();
                if (!vues.Add(courante))
                    continue;
                if (operation.IsReferenceLigne && courante.CelluleLigne?.Count > 0)
                    retour.Add((courante.CelluleLigne.ToList(), courante.ProfondeurLigne, courante.ProfondeurColonne));
                if (operation.IsReferenceColonne && courante.CelluleColonne?.Count > 0)
                    retour.Add((courante.CelluleColonne.ToList(), courante.ProfondeurLigne, courante.ProfondeurColonne));
                foreach (T enfant in (courante.CelluleLigne ?? (IReadOnlyList<T>)Array.Empty<T>()).Concat(courante.CelluleColonne ?? (IReadOnlyList<T>)Array.Empty<T>()))
                    aVoir.Push(enfant);
            }
            return retour;
        }
    }
}

/// <summary>
/// La condition d'une formule de variation : son texte, ses arguments (les champs qu'elle lit), et sa sorte.
/// </summary>
internal readonly partial struct TableurFieldSpec
{
    internal string GetIfText() => _valeurEncodee;

    internal IEnumerable<string> ExtraireArguments() => _valeurs ?? Enumerable.Empty<string>();

    internal bool IsIfTextNumerique() => _isValeurNumerique;

    internal bool IsIfTextExcel() => _isValeurAffichee;
}
