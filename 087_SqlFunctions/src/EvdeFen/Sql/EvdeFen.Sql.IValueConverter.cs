using SqlFunctions;
namespace EvdeFen.Sql
{
	/// <summary>
	/// Interface for all data type conversions. Most all Cdata engine data type conversions are
	/// broken down into objects storage and back implementations, which are then used to return
	/// the data back in various forms. This interface contains all the conversion methods used
	/// to convert objects back to primitive types.  An implementation of this will provide all
	/// the conversions required by the engine for intercommunication as is required of the
	/// engine to morph the data in toto.
	/// </summary>
	public interface IValueConverter
	{
		/// <summary>
		/// The last argument of each method is what a null input becomes. A value type such as int
		/// has no null, so callers choose a sentinel, for example GetValueAsInt(value, -1).
		/// </summary>
		string GetValueAsString(object objVal, string nullValue);
		long GetValueAsLong(object objVal, long nullVal);
		int GetValueAsInt(object objVal, int nullVal);
		short GetValueAsShort(object objVal, short nullVal);
		byte GetValueAsByte(object objVal, byte nullVal);
		bool GetValueAsBoolean(object objVal, bool nullVal);
		double GetValueAsDouble(object objVal, double nullVal);
		float GetValueAsFloat(object objVal, float nullVal);
		decimal GetValueAsDecimal(object objVal, decimal nullVal);
		DateValue GetValueAsMIRORELDateTime(object objVal, DateValue nullVal);
		/// <summary>
		/// dataType and scale pick the target type, and nullValue stands in for a null input, as in
		/// the typed methods above.
		/// </summary>
		object GetValueAsObject(object objVal, int dataType, int scale, object nullValue);
	}
}
