using MelmeTro;

using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>
	/// The casters provided by the data access layer.
	/// </summary>
	internal sealed class CastFactory
	{
		/// <summary>
		/// Initializes a new instance of the Casters class.
		/// </summary>
		public CastFactory()
		{
		}
		
		/// <summary>
		/// Returns the appropriate caster for the given Column.
		/// </summary>
		/// <param name="dstCol">The column being casted from.</param>
		/// <param name="srcCol">The column being casted to.</param>
		/// <param name="se">The settings data relevant to the casters.</param>
		public static ValueCast GetCast(ColumnInfo dstCol, ColumnInfo srcCol, CastContext se)
		{
			int fromDataType = dstCol.GetDataType();
			int toDataType = srcCol.GetDataType();
			switch (fromDataType)
			{
				case 6:
					if (toDataType == 16 || toDataType == 23) {
						return new TimestampCast();
					}
					return null;
					
				case 17:
					if (toDataType == 16 || toDataType == 23) {
						return new TimeCast();
					}
					return null;					
					
				case 5:
					if (toDataType == 16 || toDataType == 23) {
						return new DateCast();
					}
					return null;
					
				case 2:
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
				case 21:					
					if (toDataType == 16 || toDataType == 23) {
						return new NumberCast();
					}
					if (fromDataType == toDataType) {
						return null;
					}
					if (toDataType == 11 || toDataType == 12 || toDataType == 2 || toDataType == 10 || toDataType == 15 || toDataType == 8 ||
						toDataType == 7 || toDataType == 21 ) {
						return new NumericCast(toDataType);
					}
					return null;
				case 9:
					if (toDataType == 16 || toDataType == 23) {
						return new UuidCast();
					}
					return null;
				default:
					return null;
		}
	}
}
}
