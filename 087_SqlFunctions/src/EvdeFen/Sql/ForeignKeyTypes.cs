namespace EvdeFen.Sql
{
	/// <summary>
	/// Specify the types that could be applied to the Foreign info. The union of the two values
	/// render all keys that is applicable to the tables. 
	/// </summary>
	public class ForeignKeyTypes
	{
		// These types could be combined with bitwise operation to define what keys to be taken
        public const int IMPORT_KEY = 1;
		/// <summary>
		/// Bit flags: IMPORT_KEY | EXPORT_KEY gives 3, which asks for both kinds of key.
		/// </summary>
		public const int EXPORT_KEY = 2;
	}
}
