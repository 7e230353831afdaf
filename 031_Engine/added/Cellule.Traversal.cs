using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.Engine.Moteur
{
    /// <summary>
    /// La disposition de la cellule, ses enregistrements de détail, le parcours de ses cellules filles, ses profondeurs
    /// et ses valeurs de Jaccard.
    /// </summary>
    public sealed partial class Cellule
    {
        private int valeurJaccardMin;
        private int valeurJaccardMax;

        /// <summary>
        /// Disposition de la cellule selon ses deux axes (ComputeDisposition), gardée jusqu'au prochain changement de
        /// ses cellules filles.
        /// </summary>
        public EnumDisposition Disposition => cachedDisposition ??= ComputeDisposition();

        /// <summary>
        /// Les enregistrements de détail de la cellule : ceux agrégés dans son enregistrement (aucun pour une combinaison
        /// sans enregistrement d'un tableau croisé), ou lui-même.
        /// </summary>
        public IEnumerable<Enregistrement> Enregistrements => Enregistrement?.GetDetailsAgregationPourCopy() ?? Enregistrement?.GetEnregistrementsEnfants() ?? Enumerable.Empty<Enregistrement>();

        /// <summary>
        /// Les cellules sous celle-ci, en ligne puis en colonne, chacune une fois (une cellule peut se trouver par les deux
        /// axes) ; avec isDetailSeulement, les seules cellules de détail (sans cellule fille).
        /// </summary>
        internal IEnumerable<Cellule> GetCelluleDetaileListRecurisvement(bool isDetailSeulement = true)
        {
            var vues = new HashSet<Cellule>(ReferenceEqualityComparer.Instance);
            var aParcourir = new Stack<Cellule>(Enfants(this).Reverse());
            while (aParcourir.Count > 0)
            {
                Cellule cellule = aParcourir.Pop();
                if (!vues.Add(cellule))
                    continue;
                List<Cellule> enfants = Enfants(cellule).ToList();
                if (!isDetailSeulement || enfants.Count == 0)
                    yield return cellule;
                for (int i = enfants.Count - 1; i >= 0; i--)
                    aParcourir.Push(enfants[i]);
            }
        }

        private static IEnumerable<Cellule> Enfants(Cellule cellule) =>
            (cellule.CelluleLigne ?? Enumerable.Empty<Cellule>()).Concat(cellule.CelluleColonne ?? Enumerable.Empty<Cellule>());

        /// <summary>
        /// Profondeur la plus grande atteinte sous la cellule sur l'axe donné.
        /// </summary>
        internal int GetProfondeurTotal(bool isEnLigne)
        {
            IReadOnlyList<Cellule> filles = isEnLigne ? CelluleLigne : CelluleColonne;
            int profondeur = isEnLigne ? ProfondeurLigne : ProfondeurColonne;
            return filles == null || filles.Count == 0 ? profondeur : filles.Max(fille => fille.GetProfondeurTotal(isEnLigne));
        }

        /// <summary>
        /// La cellule à plat sur l'axe donné jusqu'à la profondeur donnée : les cellules filles, chacune suivie de ses
        /// sous-totaux, puis la cellule elle-même (son total).
        /// </summary>
        internal IEnumerable<Cellule> AddTotalSsTotal(bool isEnLigne, int profondeur)
        {
            IReadOnlyList<Cellule> filles = isEnLigne ? CelluleLigne : CelluleColonne;
            if (filles != null && (isEnLigne ? ProfondeurLigne : ProfondeurColonne) < profondeur)
                foreach (Cellule fille in filles)
                    foreach (Cellule cellule in fille.AddTotalSsTotal(isEnLigne, profondeur))
                        yield return cellule;
            yield return this;
        }

        internal void SetValeurJaccardMin(int valeur) => valeurJaccardMin = valeur;

        internal void SetValeurJaccardMax(int valeur) => valeurJaccardMax = valeur;
    }

    /// <summary>
    /// Clé des enregistrements de sous-total d'une cellule sans agrégation ni regroupement (valeurs vides) ; distincte
    /// d'AgregationTotalNull par son indicateur de source pour le comparateur des totaux.
    /// </summary>
    internal static class AgregationTotalVide
    {
        internal static readonly IReadOnlyTotal Instance = new Total(EnumAgregation.Aucune, false, false);
    }

    /// <summary>
    /// Clé des enregistrements de sous-total d'une cellule sans agrégation ni regroupement (valeurs nulles).
    /// </summary>
    internal static class AgregationTotalNull
    {
        internal static readonly IReadOnlyTotal Instance = new Total(EnumAgregation.Aucune, false, true);
    }

    /// <summary>
    /// Les textes cachés du moteur (StringEngine.GetString(n)) : signature seule, le texte n'est pas lu.
    /// </summary>
    internal static class StringEngine
    {
        internal static string GetString(int index) => string.Empty;
    }

    /// <summary>
    /// Valeurs de calcul des cellules.
    /// </summary>
    internal static class ObjectValueHelper
    {
        /// <summary>
        /// La valeur d'une cellule de détail pour un compte : une valeur de base vide compte comme absente.
        /// </summary>
        internal static object GetValeur(object valeur) => valeur is System.DBNull ? null : valeur;

        /// <summary>
        /// La moyenne d'une valeur qui en porte plusieurs (une suite de nombres) ; une valeur simple est rendue telle quelle.
        /// </summary>
        internal static object GetMoyenne(object valeur)
        {
            if (valeur is string || valeur is not System.Collections.IEnumerable valeurs)
                return valeur;
            List<decimal> nombres = valeurs.Cast<object>().Where(v => v != null).Select(System.Convert.ToDecimal).ToList();
            return nombres.Count == 0 ? null : nombres.Average();
        }
    }
}

namespace MyTableur.FW.FW.MyEnum
{
    /// <summary>
    /// Tests de disposition que le moteur du Builder lit.
    /// </summary>
    internal static class DispositionHelper
    {
        /// <summary>
        /// Vrai pour une cellule de total (ligne, colonne, croisé ou général).
        /// </summary>
        internal static bool IsCelluleTotal(EnumDisposition disposition) =>
            disposition is EnumDisposition.Total or EnumDisposition.LigneTotal or EnumDisposition.ColonneTotal or EnumDisposition.ColonneTotale or EnumDisposition.TotauxCroise;

        /// <summary>
        /// Vrai quand la cellule a une disposition et qu'elle porte celle-ci.
        /// </summary>
        internal static bool Has(EnumDisposition? disposition, EnumDisposition valeur) => disposition.HasValue && disposition.Value.Has(valeur);

        /// <summary>
        /// Vrai pour un total d'indicateur qui croise l'autre axe.
        /// </summary>
        internal static bool IsTotalAvecCroise(this EnumDisposition disposition) =>
            disposition is EnumDisposition.LigneIndicateurTotal or EnumDisposition.ColonneIndicateurTotal or EnumDisposition.IndicateurTotalCroise or EnumDisposition.IndicateurTotalTotalCroise;

        /// <summary>
        /// Vrai pour un sous-total d'indicateur qui croise l'autre axe.
        /// </summary>
        internal static bool IsSousTotalAvecCroise(this EnumDisposition disposition) =>
            disposition is EnumDisposition.LigneIndicateurSousTotal or EnumDisposition.ColonneIndicateurSousTotal or EnumDisposition.LigneIndicateurSousTotalTotal or EnumDisposition.ColonneIndicateurSousTotalTotal;
    }
}

namespace MyBuilder.Engine.MyEnum
{
    /// <summary>
    /// Valeurs particulières qu'une cellule porte à la place d'une valeur.
    /// </summary>
    internal enum EnumValeurSpeciale
    {
        /// <summary>
        /// L'indicateur est positionné dans la cellule.
        /// </summary>
        IndicateurPositionne
    }
}
