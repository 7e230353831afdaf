using System.Collections;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

/// <summary>
/// Comparer pour trier par nom
/// </summary>
internal sealed class NomComparer : IComparer
{   
    /// <summary>
    /// Constructeur
    /// </summary>
    public NomComparer()
    {
    }

    /// <summary>
    /// Compare the values of the nodes.
    /// </summary>
    /// <param name="x">Object to compare</param>
    /// <param name="y">Object to compare</param>
    /// <returns>Comparison result</returns>
    public int Compare(object x, object y)
    {
        // Try to convert the values to INom.
        var firstNode = x as INom;
        // Objects that are not INom (null included) compare as equal, so mixed lists keep no
        // defined order for them.
        var secondNode = y as INom;

        // If any value can't be converted, return 0.
        if (firstNode == null || secondNode == null) return 0;

        // Compare the values of the nodes and return the result.
        return string.Compare(firstNode.Nom, secondNode.Nom, System.StringComparison.OrdinalIgnoreCase);
    }
}
