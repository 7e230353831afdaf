namespace SqlFunctions
{
	/// <summary>How a criteria term or join plan covers a column: one value, a typed value, all, part or loosely.</summary>
	internal enum ColumnKind
	{
		ONE,
		VALUE,
		Full,
		Partial,
		Loose,
		And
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
