namespace DataAccess
{
	/// <summary>
	/// A value formatter of the script language ("[attr | name(params)]"): its help text and the
	/// formatted value of an attribute's values.
	/// </summary>
	internal interface IFormatter
	{
		string GetHelp();

		string Evaluate(string[] values, string[] parameters);
	}

	/// <summary>
	/// Base of the one-value formatters: the value is the attribute's first value (null when it has
	/// none). Subclasses override the one-value operation under one of three names (Evaluate, Format,
	/// Invoke); each of these calls the next, so every name reaches the subclass's own.
	/// </summary>
	internal abstract class FormatterBase
	{
		public string Evaluate(string[] values, string[] parameters)
		{
			return Evaluate(values == null || values.Length == 0 ? null : values[0], parameters);
		}

		public virtual string Evaluate(string value, string[] parameters) { return Format(value, parameters); }

		public virtual string Format(string value, string[] parameters) { return Invoke(value, parameters); }

		public virtual string Invoke(string value, string[] parameters) { return Evaluate(value, parameters); }
	}
}
