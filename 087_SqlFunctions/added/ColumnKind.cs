namespace SqlFunctions
{
	/// <summary>How firmly a criteria term ties a column, weakest first (a term passes a kind it is at least at: IsAtLeast):
	/// Loose (a sub-query or outer-join term), ONE (the level at which a column's range terms are merged; FilterCondition
	/// conjoins two filters at it, And), Partial (a non-equality or OR term, "at most Partial"), Full (an equality) and
	/// VALUE (a comparison with a constant), as 089's twin JoinStrength orders them.</summary>
	internal enum ColumnKind
	{
		Loose,
		ONE,
		Partial,
		Full,
		VALUE,
		And = ONE
	}

	/// <summary>The outcome of looking a name or value up in a plan or list.</summary>
	internal enum ComparisonResult
	{
		None,
		NotFound,
		Found,
		Contained,
		Unsupported
	}

	/// <summary>Whether a range or set is inside another one.</summary>
	internal enum Inclusion
	{
		Included,
		Excluded,
		Partial
	}
}
