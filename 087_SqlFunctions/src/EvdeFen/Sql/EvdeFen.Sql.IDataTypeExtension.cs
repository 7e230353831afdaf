using SqlFunctions;
namespace EvdeFen.Sql
{
	/// <summary>
	/// This interface is used to extend the available types.
	/// As new types become available developers need the ability to decide on their
	/// own when and how new values are converted, retrieved, and otherwise interacted
	/// with by the system.
	/// </summary>
    public interface IDataTypeExtension
    {
        /// <summary>
        /// No other member here receives platform context. Any platform-dependent answer from
        /// GetSupportedDataTypes, GetDataTypeName, CanConvertTo or ConvertTo therefore depends on
        /// the value passed here. Set it before calling them whenever their results depend on the
        /// platform.
        /// </summary>
        void SetPlatform( string value );

		/// <summary>
		/// Retrieves the columns associated with new data types as well as wrapping up
		/// the older datatypes such that all functions of the system can be handled by
		/// these functions alone without other exceptions.
		/// </summary>
		/// <returns>An array of info types for all data types supported by the extension.</returns>
        DataTypeInfo[] GetSupportedDataTypes();
		/// <summary>
		/// Builds the SQL definition for a data type (such as a CREATE TABLE statement or add column operation).
		/// </summary>
		/// <param name="info">The column definition of the column needing a type definition.</param>
		/// <returns>A string reflecting the details of the column with type information such as length and precision.</returns>
        string GetDataTypeName(ColumnInfo info);
		/// <summary>
		/// Tests if the Column informmation passed in can be converted to the new type.
		/// </summary>
		/// <param name="info">The current column information.</param>
		/// <param name="type">The desired type to be converted to.</param>
		/// <returns>True if the type can be converted to the desired type. Else False.</returns>
        bool CanConvertTo(ColumnInfo info, int type);
		/// <summary>
		/// Converts the value to the desired type.
		/// </summary>
		/// <param name="orgValue">the original value to be converted</param>
		/// <param name="info">the original data info</param>
		/// <param name="dataType">the desired type</param>
        object ConvertTo(object orgValue, ColumnInfo info, int dataType);
    }
}
