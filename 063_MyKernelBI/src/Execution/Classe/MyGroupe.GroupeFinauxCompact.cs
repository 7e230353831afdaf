/*
 * Flattens the group tree to its leaf groups by depth-first recursion.
 */
using System.Diagnostics;

namespace MyKernel.BI.Execution.Classe;

[DebuggerDisplay("DebugCurrentCle = {DebugCurrentCle}, Key = {Key}")]
public sealed partial class MyGroupe : IGrouping<Enregistrement, Enregistrement>
{
	#region Method - Outils

	public IEnumerable<MyGroupe> GetGroupeFinaux()
	{
		// Only groups without subgroups are yielded; for A holding B (leaf) and C (holding D and
		// E) the result is B, D, E.
		if (Groupes.Count > 0)
			foreach (var groupe in Groupes)
				foreach (var value in groupe.GetGroupeFinaux())
					yield return value;
		else
			yield return this;
	}
	#endregion Method - Outils
}
