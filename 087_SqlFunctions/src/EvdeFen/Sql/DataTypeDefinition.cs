/*
 * Holds a data type name and its factor strings; both are stored and returned as given, with no
 * checks or copies.
 */
using EvdeFen.Sql;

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
