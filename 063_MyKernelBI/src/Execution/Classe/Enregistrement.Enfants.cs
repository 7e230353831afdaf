/*
 * Lets a record be walked as its detail records, so aggregated and plain records can be treated
 * alike as a sequence of children.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace MyKernel.BI.Execution.Classe;

[DebuggerDisplay("Taille = {Taille}, Debug = {_Debug}")]
public sealed partial class Enregistrement : IReadOnlyEnregistrement, IReadOnlyList<object>
{

	#region Method - IEnumerable - Parcoure des enfants.

	public IEnumerable<Enregistrement> GetEnregistrementsEnfants()
	{
		// A null list and an empty list both count as having no details.
		if (aggregationDetails == null || aggregationDetails.Count == 0)
		{
			// A plain record is its own single child, so the sequence is never empty.
			yield return this;
		}
		else
		{
			using (var e = aggregationDetails.GetEnumerator())
			{
				while (e.MoveNext())
				{
					var child = e.Current;
					yield return child;
				}
			}
		}
	}
	#endregion Method - IEnumerable - Parcoure des enfants.
}
