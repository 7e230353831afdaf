/*
 * Merges records from a chain of fusion requests. The constructor runs once and precomputes the
 * data for each boundary between request i and request i+1: which tag fields the accumulated left
 * record and the next request's right record share, and where each field sits. Compare then reads
 * two records through those precomputed field lists, builds typed keys and orders the records
 * field by field. CreerItemVierge and Construire produce blank and concatenated records sized to
 * match those layouts. In the left layout, each request's columns follow the columns of all
 * earlier requests. _requetesParSens is filled only in the constructor and is only read
 * afterwards.
 */
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyCore.FW.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.Engine.Moteur;

public sealed partial class FusionneurEnregistrementGenerique: IFusionneur<Enregistrement, Enregistrement>
{
    #region Champs

    /// <summary>
    /// Ordered fusion requests; request i+1 is merged into the record accumulated from requests 0
    /// to i.
    /// </summary>
    private readonly IReadOnlyList<RequeteFusion> _requetes;
    
    /// <summary>
    /// Holds one SensFusion per boundary and side, keyed by (boundary index, true for left), so n
    /// requests yield 2(n-1) entries.
    /// </summary>
    private readonly MyKeyedCollection<Tuple<int, bool>, SensFusion> _requetesParSens;
    
    #endregion Champs
    
    #region Constructeur

    public FusionneurEnregistrementGenerique(IReadOnlyList<RequeteFusion> requetes, bool isTjrsFusionnable)
    {
        _requetes = requetes;

        _requetesParSens = new MyKeyedCollection<Tuple<int, bool>, SensFusion>();

        SynthetiserTags(isTjrsFusionnable);
    }

    #endregion Constructeur

    #region Méthodes
    
    /// <summary>
    /// For each boundary i, compares the left field set with the right one. Unless
    /// isTjrsFusionnable forces it, a boundary is mergeable only when both sides carry exactly the
    /// same tag Ids. When forced, both sets are cut down to their common Ids. Left fields are
    /// sorted by first position. Right fields follow the left order, where FindIndex gives -1 so
    /// Ids absent on the left sort first, and are then sorted by their own first position.
    /// </summary>
    private void SynthetiserTags(bool isTjrsFusionnable)
    {
        for (int i = 0; i < _requetes.Count - 1; ++i)
        {
            HashSet<ChampFusion> aGauche = SynthetiserTags(i, true);
            HashSet<ChampFusion> aDroite = SynthetiserTags(i, false);
            
            var isFusionnable = isTjrsFusionnable || aGauche.SetEquals(aDroite);
            
            if (isTjrsFusionnable)
            {
                aGauche.IntersectWith(aDroite);
                aDroite.IntersectWith(aGauche);
            }

            // The left side also needs every request up to i to report its expected tags obtained;
            // the right side only checks request i+1.
            var isGaucheTjrsFusionnable = isTjrsFusionnable || (isFusionnable && _requetes.Take(i + 1).All(e => e.IsTagsAttendusObtenus()));
            var isDroiteTjrsFusionnable = isTjrsFusionnable || (isFusionnable && _requetes[i + 1].IsTagsAttendusObtenus());
            
            var champsGauche = aGauche.OrderBy(e => e.GetPositions().First().Item2).ToList();
            _requetesParSens.Add(new SensFusion(i, true, isGaucheTjrsFusionnable,
                            champsGauche));
            _requetesParSens.Add(new SensFusion(i, false, isDroiteTjrsFusionnable,
                            aDroite.OrderBy(e => champsGauche.FindIndex(g => ChampFusion.XFabriqueEqualityComparer.Equals(g, e)))
                                   .ThenBy(e => e.GetPositions().First().Item2).ToList()));
        }
    }
    
    /// <summary>
    /// On the left, merges the tags of requests 0..index by Id, shifting each index by the sizes of
    /// earlier requests. For example, request 0 of size 3 and request 1 both carrying Id 5, at
    /// index 1 and index 2, give one field with positions 1 and 5. On the right, only request
    /// index+1 is read, with unshifted positions.
    /// </summary>
    private HashSet<ChampFusion> SynthetiserTags(int index, bool isGauche)
    {
        var dicoIdChamp = new Dictionary<int, ChampFusion>();

        if (isGauche)
        {
            var startIndex = 0;
            for (var i = 0; i <= index; ++i)
            {
                foreach (var tag in _requetes[i].GetTags())
                {
                    ChampFusion champ = null;
                    // The first request does no lookup, so each of its tags creates a new field.
                    if (i != 0)
                        dicoIdChamp.TryGetValue(tag.Id, out champ);
                
                    if (champ == null)
                    {
                        champ = new ChampFusion(tag.Id, tag.Type, tag.Index + startIndex);
                        dicoIdChamp.Add(tag.Id, champ);
                    }
                    else
                        champ.GetPositions().Add(Tuple.Create(tag.Type, tag.Index + startIndex));
                }
                
                startIndex += _requetes[i].GetTailleEnregistrement();
            }
        }
        else
        {
            foreach (var tag in _requetes[index + 1].GetTags())
            {
                var champ = new ChampFusion(tag.Id, tag.Type, tag.Index);
                dicoIdChamp.Add(tag.Id, champ);
            }
        }
        
        // The set uses the Id comparer, so the later SetEquals and IntersectWith match fields by
        // Id only.
        return new HashSet<ChampFusion>(dicoIdChamp.Values, ChampFusion.XFabriqueEqualityComparer);
    }
    
    public Enregistrement Construire(Enregistrement element1, Enregistrement element2)
    {
        return Enregistrement.Concatener(element1, element2);
    }

    /// <summary>
    /// The left blank record spans all requests up to indexFusion: sizes 3 and 4 at indexFusion 1
    /// give 7 slots. The right blank record has the size of request indexFusion+1 alone.
    /// </summary>
    public Enregistrement CreerItemVierge(int indexFusion, bool isGauche)
    {
        return isGauche
                    ? new Enregistrement(_requetes.Take(indexFusion + 1).Sum(e => e.GetTailleEnregistrement()))
                    : new Enregistrement(_requetes[indexFusion + 1].GetTailleEnregistrement());
    }

    /// <summary>
    /// Builds one key per field in the side's order. The first position sets the key's type and
    /// value; each further position of the same Id is folded in through ReplierValeur.
    /// </summary>
    private static List<Clef> SynthetiserClefs(Enregistrement enregistrement, SensFusion sens)
    {
        List<Clef> clefs = new();
        foreach (var element in sens.GetChamps())
        {
            Clef clef = null;
            foreach (var epsilon in element.GetPositions())
            {
                if (clef == null)
                {
                    clef = new Clef(epsilon.Item1, enregistrement[epsilon.Item2]);
                    continue;
                }

                clef.ReplierValeur(epsilon.Item1, enregistrement[epsilon.Item2]);
            }

            if (clef != null)
                clefs.Add(clef);
        }

        return clefs;
    }
    
    /// <summary>
    /// Null sorts before any value. Equal types use that type's own comparison. Mixed numeric types
    /// compare as Decimal after converting the Entier side. Anything else falls back to ordinal
    /// string comparison.
    /// </summary>
    private static int Compare(EnumChamp typeReference, EnumChamp type, object reference, object valeur)
    {
        if (reference == null && valeur == null)
            return 0;

        if (reference == null)
            return -1;

        if (valeur == null)
            return 1;
        
        if (typeReference == type)
        {
            return ChampTypeHelper.CompareTo(typeReference, reference, valeur);
        }
        if (EnumChampHelper.IsNumerique(typeReference) && EnumChampHelper.IsNumerique(type))
        {
            if (typeReference == EnumChamp.Entier)
            {
                return ChampTypeHelper.CompareTo(EnumChamp.Decimal, ChampTypeHelper.IntToType(EnumChamp.Decimal, (int) reference), valeur);
            }
            
            // Here the value side is the one converted from int to Decimal.
            return ChampTypeHelper.CompareTo(EnumChamp.Decimal, reference, ChampTypeHelper.IntToType(EnumChamp.Decimal, (int) valeur));
        }
        
        return string.Compare(reference.ToString(), valeur.ToString(), StringComparison.Ordinal);
    }
 
    /// <summary>
    /// Orders two records at boundary indexFusion. With DroiteUnique, both records are read through
    /// the right field list. With GaucheEtDroite, current1 is read as a left record and current2 as
    /// a right one. Otherwise, both are read as left records.
    /// </summary>
    public int Compare(Enregistrement current1, Enregistrement current2, int indexFusion, EnumFusionZalralin zalralin)
    {
        // Fewer than two requests leave the collection empty, so every pair compares equal.
        if (!_requetesParSens.Any())
            return 0;
        
        var xGauche = _requetesParSens[Tuple.Create<int, bool>(indexFusion, true)];
        var xDroite = _requetesParSens[Tuple.Create<int, bool>(indexFusion, false)];

        if (zalralin == EnumFusionZalralin.GaucheEtDroite)
        {
            // A cross-side comparison returns -1 unless both sides were marked always mergeable at
            // construction.
            if (!xGauche.IsToujoursFusionnable() || !xDroite.IsToujoursFusionnable())
                return -1;
        }
        
        var reference = SynthetiserClefs(current1, zalralin == EnumFusionZalralin.DroiteUnique ? xDroite : xGauche);
        var valeur = SynthetiserClefs(current2, zalralin == EnumFusionZalralin.DroiteUnique || zalralin == EnumFusionZalralin.GaucheEtDroite ? xDroite : xGauche);

        // With no shared fields, cross-side pairs get -1 and same-side pairs are equal.
        if (reference.Count == 0)
            return zalralin == EnumFusionZalralin.GaucheEtDroite ? -1 : 0;
        
        foreach (var tuple in EnumerableHelper.EnumererMultiple(reference, valeur))
        {
            Clef u1 = tuple.Item1;
            Clef u2 = tuple.Item2;
            
            // A field that is null on both records does not decide the order; the loop moves to
            // the next field.
            if (u1.GetValeur() == null && u2.GetValeur() == null)
                continue;
            
            var compare = Compare(u1.GetTypeValeur(), u2.GetTypeValeur(), u1.GetValeur(), u2.GetValeur());
            
            // The first differing field decides, so the field order set in the constructor acts as
            // key priority.
            if (compare != 0)
                return compare;
        }
        
        return 0;
    }
    
    #endregion Méthodes
    
    #region Sous-classes

    private sealed partial class Clef
    {
        private EnumChamp _type;

        private object _valeur;

        #region Constructeur

        /// <summary>
        /// The first value also goes through ReplierValeur, the same call SynthetiserClefs uses for
        /// later positions.
        /// </summary>
        internal Clef(EnumChamp type, object valeur)
        {
            SetTypeValeur(type);
            ReplierValeur(type, valeur);
        }

        #endregion Constructeur
    }

    private sealed partial class ChampFusion
    {
        #region Champs

        private readonly int _id;

        /// <summary>
        /// Positions of this Id as (type, index in the record); the constructor seeds the first
        /// one.
        /// </summary>
        private readonly List<Tuple<EnumChamp, int>> _types;

        #endregion Champs

        #region Constructeur

        internal ChampFusion(int id, EnumChamp type, int index)
        {
            _id = id;
            _types = new List<Tuple<EnumChamp, int>> { Tuple.Create(type, index) };
        }

        #endregion Constructeur

        #region Méthodes

        /// <summary>
        /// Equality rests on _id alone and ignores positions.
        /// </summary>
        internal static readonly IEqualityComparer<ChampFusion> XFabriqueEqualityComparer = FabriqueEqualityComparer<ChampFusion>.Fabriquer(e => e._id);
        #endregion Méthodes
    }

    private sealed partial class SensFusion : IMyKeyedItem<Tuple<int, bool>>
    {
        #region Champs

        /// <summary>
        /// Key read by MyKeyedCollection through GetKey.
        /// </summary>
        private readonly Tuple<int, bool> _item;
        
        private readonly bool _isTjrsFusionnable;

        /// <summary>
        /// Fields in comparison order for this side.
        /// </summary>
        private readonly IReadOnlyList<ChampFusion> _tuples;

        #endregion Champs

        #region Constructeur

        public SensFusion(int index, bool isGauche, bool isTjrsFusionnable, IReadOnlyList<ChampFusion> tuples)
        {
            _item = Tuple.Create<int, bool>(index, isGauche);
            _isTjrsFusionnable = isTjrsFusionnable;
            _tuples = tuples;
        }

        #endregion Constructeur

        #region Méthodes

        public Tuple<int, bool> GetKey()
        {
            return _item;
        }

        #endregion Méthodes
    }

    #endregion Sous-classes
}
