namespace DataAccess
{
	internal partial class DataItem
	{
		// jO(attribute, lookup) (GetValue) with the name already parsed by AttributeKeys.oY (ListResultSet's column keys): "name#n" the n-th value
		public string jO(AttributeFilter spec, bool lookup) => spec.X && spec.o > 0 ? GetNthValue(spec.D, lookup, spec.o) : GetValue(spec.D, lookup);
	}
}
