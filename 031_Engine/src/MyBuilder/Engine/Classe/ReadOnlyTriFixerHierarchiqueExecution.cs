/*
 * Holds a read-only view of a hierarchical fixed sort node, copying its depth, empty-occurrence
 * flag, children, flattened node sequence and name when the view is built. Public members expose
 * the children, depth and name. Internal accessors give the engine the remaining values and the
 * original node.
 */
using System.Collections.Generic;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Interface;
using MyKernel.BI.BI.Interface;

namespace MyBuilder.Engine.Classe;

public sealed class ReadOnlyTriFixerHierarchiqueExecution : IReadOnlyNoeudFixerExecution, INom
{
    private readonly bool showEmptyOccurrence;

    private readonly IReadOnlyList<IReadOnlyNoeudFixerExecution> enfants;
    private readonly int profondeur;
    private readonly IReadOnlyNoeudFixerExecution source;
    /// <summary>
    /// Holds whatever MiseAPlat returned at construction; it is not called again later.
    /// </summary>
    private readonly IEnumerable<IReadOnlyNoeudFixerExecution> flattened;
    private readonly string nom;

    /// <summary>
    /// The constructor is the only place these fields are set, so later changes to the node's
    /// depth, flag or name are not seen here.
    /// </summary>
    internal ReadOnlyTriFixerHierarchiqueExecution(TriFixerHierarchique tri)
    {
        source = tri;
        profondeur = tri.Profondeur;
        showEmptyOccurrence = tri.AfficherOccurenceSansValeur;
        enfants = tri.GetEnfants;
        flattened = tri.MiseAPlat();
        nom = tri.Nom;
    }

    internal bool GetShowEmptyOccurrence()
    {
        return showEmptyOccurrence;
    }

    public IReadOnlyList<IReadOnlyNoeudFixerExecution> GetEnfants
    {
        get
        {
            return enfants;
        }
    }

    public int Profondeur
    {
        get
        {
            return profondeur;
        }
    }

    /// <summary>
    /// Returns the node this view was built from, for engine code that needs more than the copied
    /// values.
    /// </summary>
    internal IReadOnlyNoeudFixerExecution GetSource()
    {
        return source;
    }

    internal IEnumerable<IReadOnlyNoeudFixerExecution> GetFlattened()
    {
        return flattened;
    }

    public string Nom
    {
        get
        {
            return nom;
        }
    }
}
