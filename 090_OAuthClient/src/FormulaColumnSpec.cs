/*
 * Describes a computed column: its name, display name, type code, size, an optional formula and an
 * optional default value.
 */
using EvdeFen.Sql;

namespace OAuthClient
{
	internal sealed class FormulaColumnSpec
	{
		public string Name;

		public int DataType;

		public int Size;

		public string DisplayName;

		public IFormula Formula;

		public string DefaultValue;

		/// <summary>
		/// The name doubles as the display name.
		/// </summary>
		public FormulaColumnSpec(string name, int dataType, int size)
			: this(name, name, dataType, size)
		{
		}

		/// <summary>
		/// The formula and default value stay null.
		/// </summary>
		public FormulaColumnSpec(string name, string displayName, int dataType, int size)
			: this(name, displayName, dataType, size, (IFormula)null, (string)null)
		{
		}

		public FormulaColumnSpec(string name, string displayName, int dataType, int size, IFormula formula, string defaultValue)
		{
			Name = name;
			Size = size;
			DataType = dataType;
			DisplayName = displayName;
			Formula = formula;
			DefaultValue = defaultValue;
		}
	}
}
