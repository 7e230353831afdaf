namespace DataAccess
{
	/// <summary>
	/// A value formatter of the script language ("[attr | name(params)]"): the formatted value of
	/// an attribute's values. (Each formatter also has a help text, under several names; no caller
	/// reads it through this interface.)
	/// </summary>
	internal interface IFormatter
	{
		// A formatter runs under one of three names (the array formatters' Invoke, ImplodeFormatter's Implode); each leads to the
		// next, so the name a formatter declares is the one run.
		string Evaluate(string[] values, string[] parameters) { return Invoke(values, parameters); }

		string Invoke(string[] values, string[] parameters) { return Implode(values, parameters); }

		string Implode(string[] values, string[] parameters) { return Evaluate(values, parameters); }
	}

	internal static class FormatterExtensions
	{
		/// <summary>The name under which the script code runs a formatter.</summary>
		public static string cB(this IFormatter a, string[] values, string[] parameters) { return a.Evaluate(values, parameters); }

		/// <summary>The same with one value (CurrentTimestampFunction2 runs its date formatter so).</summary>
		public static string cB(this FormatterBase a, string value, string[] parameters) { return a.Evaluate(value, parameters); }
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

		public virtual string Format(string value, params string[] parameters) { return Invoke(value, parameters); }

		public virtual string Invoke(string value, params string[] parameters) { return Evaluate(value, parameters); }
	}
}

namespace DataAccess
{
	/// <summary>
	/// The same one-value formatter base, under the name that some formatters use.
	/// </summary>
	internal abstract class FormatterBaseTwo : FormatterBase
	{
	}
}
