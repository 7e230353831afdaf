using System;

namespace OAuthClient
{
	/// <summary>
	/// A standalone class to process data type detection.
	/// </summary>
	internal class TypeDetectionCache
	{
		/// <summary>
		/// A K/V-type-pair holding all of the named columns and their handler objects.
		/// </summary>
		private VariableDictionary<string, TypeDetector> columns;
		/// <summary>
		/// An order-sensitive list of column names.
		/// </summary>
		private ItemList<string> columnNames;
		/// <summary>
		/// The options are shared with every detector this cache creates in DetectType.
		/// </summary>
		private TypeDetectionOptions options;
		public TypeDetectionCache()
			: this(new TypeDetectionOptions())
		{
		}

		public TypeDetectionCache(TypeDetectionOptions options)
		{
			columns = new VariableDictionary<string, TypeDetector>();
			columnNames = new ItemList<string>();
			this.options = options;
		}

		/// <summary>
		/// Returns the helper list, of type VariableDictionary&lt;System.String, TypeDetector&gt; for this class
		/// </summary>
		/// <returns>Helper list
		/// </returns>
		public VariableDictionary<string, TypeDetector> GetCache()
		{
			return columns;
		}

		/// <summary>
		/// Returns the helper list, of type ItemList&lt;System.String&gt; for this class.
		/// </summary>
		/// <returns>Returns helper list</returns>
		public ItemList<string> GetKeys()
		{
			return columnNames;
		}

		/// <summary>
		/// Returns the data type of this column, by column name.
		/// </summary>
		/// <param name="colName">The name of the column for which we want the data type</param>
		/// <returns>The data type, or "unknown" if the column cannot be found</returns>
		public string GetTypeName(string colName)
		{
			// A lookup is case-sensitive unless VariableDictionary says otherwise, so "Id" and
			// "id" are separate columns.
			if (columns.ContainsKey((object)colName))
				return columns.N(colName).GetTypeName();
			else
				return "unknown";
		}

		/// <summary>
		/// Returns the preferred output-max-length for a given column.
		/// </summary>
		/// <param name="colName">Name of the column</param>
		/// <returns>The preferred maximum length, or -1 if the column cannot be found.</returns>
		public int GetSize(string colName)
		{
			if (columns.ContainsKey((object)colName))
				return columns.N(colName).GetMaxLength();
			else
				return -1;
		}

		/// <summary>
		/// Add a column to our class, and its corresponding match optimiser.
		/// </summary>
		/// <param name="colName">The name of the column</param>
		/// <param name="colData">The raw string containing the column data</param>
		/// <returns>The data type of the new column</returns>
		public string DetectType(string colName, string colData)
		{
			// Each call narrows the guess for that column further, so the result depends on every
			// value seen so far.
			if (columns.ContainsKey((object)colName))
				return columns.N(colName).InferType(colData);
			else
			{
				var detector = new TypeDetector(colName, options);
				var result = detector.InferType(colData);
				columns.S(colName, detector);
				// columnNames keeps the order in which columns were first seen.
				columnNames.Add(colName);

				return result;
			}
		}

		/// <summary>
		/// Set the data type on a data type match object.
		/// </summary>
		/// <param name="colName">The name of the column for which we want to set the data type</param>
		/// <param name="dataType">"boolean", "long", "date", etc</param>
		public void SetType(string colName, string dataType)
		{
			if (columns.ContainsKey((object)colName))
				columns.N(colName).SetTypeFromName(dataType);
			else
			{
				// This path uses default options instead of the cache's options, and it does not
				// add the name to columnNames, so GetKeys does not list the column.
				var detector = new TypeDetector(colName);
				detector.SetTypeFromName(dataType);
				columns.S(colName, detector);
			}
		}
	}
}
