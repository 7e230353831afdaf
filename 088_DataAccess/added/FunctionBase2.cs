using System.Collections.Generic;

namespace DataAccess
{
	/// <summary>
	/// Base of the SQL functions that run as formatters: the attribute values and the parameters are joined into one
	/// argument list and given to Evaluate.
	/// </summary>
	internal abstract class FunctionBase2
	{
		public string Evaluate(string[] values, string[] parameters)
		{
			List<string> args = new List<string>();
			if (values != null)
			{
				args.AddRange(values);
			}
			if (parameters != null)
			{
				args.AddRange(parameters);
			}
			return Evaluate(args.ToArray());
		}

		public abstract string Evaluate(string[] args);
	}
}
