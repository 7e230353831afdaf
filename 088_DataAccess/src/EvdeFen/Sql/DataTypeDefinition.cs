/*
 * Holds a data type name as text together with an array of factor strings. Both are stored and
 * returned exactly as given, with no checks.
 */
namespace EvdeFen.Sql
{
	public class DataTypeDefinition
	{
		private string _dataType;

		private string[] _factors;

		public DataTypeDefinition(string dataType, string[] factors)
		{
			_dataType = dataType;
			_factors = factors;
		}

		public string GetDataType()
		{
			return _dataType;
		}

		public string[] GetFactors()
		{
			return _factors;
		}
	}
}
