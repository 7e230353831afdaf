/*
 * Undoable change to the column and line reference flags of a report field, for four settings:
 * Pourcentage, Cumul, Rang and VariationDifference. The constructor reads each setting's two flags
 * as the before state and computes the after state. Do writes the after state and UnDo writes the
 * before state back. The field is left untouched until Do runs.
 */
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;

internal sealed class ReferenceFlagsUndo : UndoRedoBase
{
	#region VariablesMembres
	private readonly ChampReport _champsReport;
	/// <summary>
	/// Snapshot taken at construction. UnDo writes these values back.
	/// </summary>
	private readonly        bool _isReferenceColonneAvant;
	private readonly        bool _isReferenceLigneAvant;
	private readonly        bool _isReferenceCumulColonneAvant;
	private readonly        bool _isReferenceCumulLigneAvant;
	private readonly        bool _isReferenceRangColonneAvant;
	private readonly        bool _isReferenceRangLigneAvant;
	private readonly        bool _isReferenceVariationColonneAvant;
	private readonly        bool _isReferenceVariationLigneAvant;
	/// <summary>
	/// Target values computed once in the constructor and written by Do.
	/// </summary>
	private readonly        bool _isReferenceColonneApres;
	private readonly        bool _isReferenceLigneApres;
	private readonly        bool _isReferenceCumulColonneApres;
	private readonly        bool _isReferenceCumulLigneApres;
	private readonly        bool _isReferenceRangColonneApres;
	private readonly        bool _isReferenceRangLigneApres;
	private readonly        bool _isReferenceVariationColonneApres;
	private readonly        bool _isReferenceVariationLigneApres;
	#endregion

	public ReferenceFlagsUndo(ChampReport champsReport)
	{
		_champsReport                          = champsReport;
		_isReferenceColonneAvant               = champsReport.Pourcentage.IsReferenceColonne;
		_isReferenceLigneAvant                 = champsReport.Pourcentage.IsReferenceLigne;
		_isReferenceCumulColonneAvant          = champsReport.Cumul.IsReferenceColonne;
		_isReferenceCumulLigneAvant            = champsReport.Cumul.IsReferenceLigne;
		_isReferenceRangColonneAvant           = champsReport.Rang.IsReferenceColonne;
		_isReferenceRangLigneAvant             = champsReport.Rang.IsReferenceLigne;
		_isReferenceVariationColonneAvant      = champsReport.VariationDifference.IsReferenceColonne;
		_isReferenceVariationLigneAvant        = champsReport.VariationDifference.IsReferenceLigne;
		// A column reference becomes a line reference: column true gives column false and line
		// true, whatever the line flag was. Otherwise both flags are kept, so Do leaves that
		// setting unchanged. Example: column=true, line=false becomes column=false, line=true,
		// while column=false, line=true stays as is.
		if (champsReport.Pourcentage.IsReferenceColonne)
		{
			_isReferenceColonneApres = false;
			_isReferenceLigneApres   = true;
		}
		else
		{
			// Column is false on this branch, so this copies false and the current line flag.
			_isReferenceColonneApres = champsReport.Pourcentage.IsReferenceColonne;
			_isReferenceLigneApres   = champsReport.Pourcentage.IsReferenceLigne;
		}

		// The same swap rule repeats for Cumul, Rang and VariationDifference, each one decided
		// independently of the others.
		if (champsReport.Cumul.IsReferenceColonne)
		{
			_isReferenceCumulColonneApres = false;
			_isReferenceCumulLigneApres   = true;
		}
		else
		{
			_isReferenceCumulColonneApres = champsReport.Cumul.IsReferenceColonne;
			_isReferenceCumulLigneApres   = champsReport.Cumul.IsReferenceLigne;
		}

		if (champsReport.Rang.IsReferenceColonne)
		{
			_isReferenceRangColonneApres = false;
			_isReferenceRangLigneApres   = true;
		}
		else
		{
			_isReferenceRangColonneApres = champsReport.Rang.IsReferenceColonne;
			_isReferenceRangLigneApres   = champsReport.Rang.IsReferenceLigne;
		}

		if (champsReport.VariationDifference.IsReferenceColonne)
		{
			_isReferenceVariationColonneApres = false;
			_isReferenceVariationLigneApres   = true;
		}
		else
		{
			_isReferenceVariationColonneApres = champsReport.VariationDifference.IsReferenceColonne;
			_isReferenceVariationLigneApres   = champsReport.VariationDifference.IsReferenceLigne;
		}
	}
	
	protected override void InternalDo()
	{
		// Writes all eight flags, including those of settings that had no column reference.
		_champsReport.Pourcentage.IsReferenceColonne = _isReferenceColonneApres;
		_champsReport.Pourcentage.IsReferenceLigne   = _isReferenceLigneApres;
		_champsReport.Cumul.IsReferenceColonne       = _isReferenceCumulColonneApres;
		_champsReport.Cumul.IsReferenceLigne         = _isReferenceCumulLigneApres;
		_champsReport.Rang.IsReferenceColonne        = _isReferenceRangColonneApres;
		_champsReport.Rang.IsReferenceLigne          = _isReferenceRangLigneApres;
		_champsReport.VariationDifference.IsReferenceColonne  = _isReferenceVariationColonneApres;
		_champsReport.VariationDifference.IsReferenceLigne    = _isReferenceVariationLigneApres;
	}

	protected override void InternalUnDo()
	{
		// Overwrites all eight flags with the construction-time snapshot, discarding any change
		// made to them after the action was built.
		_champsReport.Pourcentage.IsReferenceColonne = _isReferenceColonneAvant;
		_champsReport.Pourcentage.IsReferenceLigne   = _isReferenceLigneAvant;
		_champsReport.Cumul.IsReferenceColonne       = _isReferenceCumulColonneAvant;
		_champsReport.Cumul.IsReferenceLigne         = _isReferenceCumulLigneAvant;
		_champsReport.Rang.IsReferenceColonne        = _isReferenceRangColonneAvant;
		_champsReport.Rang.IsReferenceLigne          = _isReferenceRangLigneAvant;
		_champsReport.VariationDifference.IsReferenceColonne  = _isReferenceVariationColonneAvant;
		_champsReport.VariationDifference.IsReferenceLigne    = _isReferenceVariationLigneAvant;
	}
	/// <summary>
	/// Reports itself useful even when no setting had a column reference. In that case Do and UnDo
	/// both write back the same values.
	/// </summary>
	protected override bool InternalIsUtile()
	{
		return true;
	}

	public override string GetLibelle()
	{
		// The label is a literal string, not a Traduction resource.
		return "changement référence colonne et ligne";
	}
}
