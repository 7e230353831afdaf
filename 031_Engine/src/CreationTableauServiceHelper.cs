using MyBuilder.Engine.Interface;
using MyBuilder.Engine.Moteur;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class HierarchicalSortComparer : IComparer<IReadOnlyList<object>>
{
    /// <summary>
    /// Each entry pairs a column index in the record with the comparison for that column, kept in
    /// the order of the key fields.
    /// </summary>
    private readonly IReadOnlyCollection<Tuple<int, Comparison<object>>> _comparaisons;

    internal HierarchicalSortComparer(IEnumerable<IMyIndex<IReadOnlyChampTriHierarchique>> pChampCle)
    {
        this._comparaisons = pChampCle.Select(x => CreerComparaison(x)).ToList();
    }

    /// <summary>
    /// This is a lexicographic comparison: the first column that differs decides. With no key
    /// fields, or all columns equal, records compare as 0. Every index must lie within both
    /// records.
    /// </summary>
    public int Compare(IReadOnlyList<object> x, IReadOnlyList<object> y)
    {
        foreach (Tuple<int, Comparison<object>> comparaison in this._comparaisons)
        {
            int resultat = comparaison.Item2(x[comparaison.Item1], y[comparaison.Item1]);
            if (resultat != 0)
            {
                return resultat;
            }
        }
        return 0;
    }
}

internal readonly partial struct TableurFieldSpec
{
    private readonly string _valeurEncodee;

    private readonly List<string> _valeurs;

    private readonly bool _isValeurNumerique;

    private readonly bool _isValeurAffichee;

    internal TableurFieldSpec(string valeurEncodee, bool isValeurNumerique, bool isValeurAffichee)
    {
        this._valeurEncodee = valeurEncodee;
        this._isValeurNumerique = isValeurNumerique;
        this._isValeurAffichee = isValeurAffichee;
        // The field list is derived once, at construction, from the display value without
        // position. The struct is readonly, so it never changes afterwards.
#if PIECE_MANQUANTE
        this._valeurs = RegexHelper.GetChampPourTableur(GetValeurAffichageNoPosition());
#endif
    }
}

#if AUTRE_VERSION_REPORT
internal sealed partial class CelluleComparer : IComparer<Cellule>
{
    private readonly List<Func<object, object, IItemTriIndicateur, int>> _funcTraitementType;

    private readonly bool _hierStyleAscii;

    private readonly int _triStyleAsciiIndice;

    private readonly ChampTriDescriptor _cleProprePlatHierarchiqueEnregistrement;

    private readonly IReadOnlyCollection<IMyIndex<IItemTriIndicateur>> _tousIndicateurs;

    public CelluleComparer(IReadOnlyCollection<IMyIndex<IItemTriIndicateur>> indicateurs, bool hierarchiqueStyleAscii, int ordreStyleAsciiIndice, ChampTriDescriptor cleProprePlatHierarchiqueEnregistrement)
    {
        this._tousIndicateurs = indicateurs;
        this._hierStyleAscii = hierarchiqueStyleAscii;
        this._triStyleAsciiIndice = ordreStyleAsciiIndice;
        this._cleProprePlatHierarchiqueEnregistrement = cleProprePlatHierarchiqueEnregistrement;
        this._funcTraitementType = new List<Func<object, object, IItemTriIndicateur, int>>();
        // One comparison is added per indicator, in the same order GetIndicateurs returns them.
        // Compare indexes this list by position, so both must iterate the same sequence.
        foreach (IMyIndex<IItemTriIndicateur> tousIndicateur in GetIndicateurs())
        {
            MyKernel.BI.BI.MyEnum.EnumTri typeTri = tousIndicateur.Element.TypeTri;
            // A sort type of 0 means text comparison using the indicator's Ascii setting. Index
            // and break sorts get their own comparers. Any other non-zero type adds no entry,
            // which would shift the positions used by Compare.
            if (typeTri != 0)
            {
                if (typeTri == MyKernel.BI.BI.MyEnum.EnumTri.Indice)
                {
                    this._funcTraitementType.Add((object x, object y, IItemTriIndicateur z) => TriParValeurNumeriqueLibelle(x, y, z.TypeNum));
                }
                else if (typeTri == MyKernel.BI.BI.MyEnum.EnumTri.Rupture)
                {
                    this._funcTraitementType.Add((object x, object y, IItemTriIndicateur z) => TriParValeurRupture(x, y, MyKernel.BI.BI.Classe.Rupture.GetComparer(z.TypeRupture)));
                }
            }
            else
            {
                this._funcTraitementType.Add((object x, object y, IItemTriIndicateur z) => TriParValeurTexteLibelle(x, y, z.Ascii));
            }
        }
    }

    public int Compare(Cellule x, Cellule y)
    {
        int num = 0;
        object obj;
        object obj2;
        foreach (IMyIndex<IItemTriIndicateur> indicateur in GetIndicateurs())
        {
            // Both cells read their value from the same indicator index, so the comparison always
            // sees matching columns.
            obj = GetValeurVraieOuAffichee(x, indicateur.Index, indicateur.Element.Valeurs, 0);
            obj2 = GetValeurVraieOuAffichee(y, indicateur.Index, indicateur.Element.Valeurs, 0);
            int num2 = this._funcTraitementType[num](obj, obj2, indicateur.Element);
            if (num2 != 0)
            {
                return num2;
            }
            num++;
        }
        // When every indicator ties, the records' technical key breaks the tie, so distinct
        // records get a stable order.
        obj = x.Enregistrement[this._cleProprePlatHierarchiqueEnregistrement.GetPositionCleTechniqueEnregistrement()];
        obj2 = y.Enregistrement[this._cleProprePlatHierarchiqueEnregistrement.GetPositionCleTechniqueEnregistrement()];
        return TriParValeurRupture(obj, obj2, this._cleProprePlatHierarchiqueEnregistrement.GetTriStyleAsciiIndice(), this._cleProprePlatHierarchiqueEnregistrement.IsTriHierarchiqueStyleAscii());
    }
}
#endif

internal readonly struct TableauRuptureLayout
{
    private readonly MyTableur.FW.FW.Classe.TableauBiDimension<Tuple<ITableauTableur<CelluleTableur>, ValeurRupture>> _tabFusion;

    private readonly int[] _positionDansTabFusionX;

    private readonly int[] _positionDansTabFusionY;

    public TableauRuptureLayout(MyTableur.FW.FW.Classe.TableauBiDimension<Tuple<ITableauTableur<CelluleTableur>, ValeurRupture>> tabFusion, int[] posdanstabfusionX, int[] posdanstabfusionY)
    {
        this._tabFusion = tabFusion;
        this._positionDansTabFusionX = posdanstabfusionX;
        this._positionDansTabFusionY = posdanstabfusionY;
    }
}

/// <summary>
/// Equality is element-wise using object.Equals, so arrays with equal contents match even when they
/// are different instances. Neither array may be null.
/// </summary>
internal sealed class ObjectArrayComparer : IEqualityComparer<object[]>
{
    public bool Equals(object[] x, object[] y)
    {
        if (x.Length != y.Length)
        {
            return false;
        }
        for (int i = 0; i < x.Length; i++)
        {
            if (!object.Equals(x[i], y[i]))
            {
                return false;
            }
        }
        return true;
    }

    public int GetHashCode(object[] x)
    {
        // The hash must agree with Equals, meaning it should depend only on the element values.
        return HashCodeHelper.GetHashCode(x);
    }
}
