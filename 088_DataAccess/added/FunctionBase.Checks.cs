namespace DataAccess
{
	/// <summary>
	/// The checks that the SQL functions in the build over FunctionBase call, as 087's SqlFunctionBase holds them under readable
	/// names (src/FunctionBase.ValueChecks.cs holds i, U and x): f ValidateArgCount (the number of arguments against the
	/// function's minimum and maximum), and n IsNullValue (null or a SQL NULL).
	/// </summary>
	internal abstract partial class FunctionBase
	{
		protected void f(object[] args)
		{
			int count = args == null ? 0 : args.Length;
			int min = GetMinArgs();
			int max = GetMaxArgs();
			if (min == max)
			{
				string message = null;
				if (count != min)
				{
					switch (min)
					{
					case 0: message = "No parameters are accepted."; break;
					case 1: message = "You must set one parameter."; break;
					case 2: message = "Two parameters are required."; break;
					case 3: message = "You must set three parameters."; break;
					case 4: message = "You must set four parameters."; break;
					case 5: message = "You must set five parameters."; break;
					case 7: message = "You must set seven parameters."; break;
					case 8: message = "Eight parameters are required."; break;
					}
				}
				if (message != null)
				{
					throw ErrorFactory.Y("Function", message);
				}
			}
			else if ((min > -1 && count < min) || (max > -1 && count > max))
			{
				throw ErrorFactory.Y("Function", "You must set {0} to {1} parameters.", min, max);
			}
		}

		/// <summary>Null or a SQL NULL.</summary>
		protected bool n(object value)
		{
			return value == null || (value is EvdeFen.Sql.SqlValue && ((EvdeFen.Sql.SqlValue)value).GetValueType() == EvdeFen.Sql.SqlValueType.NULL);
		}

		/// <summary>The same test under the readable name that most functions call.</summary>
		protected bool IsNullValue(object value)
		{
			return n(value);
		}

		/// <summary>The same check under the readable name that most functions call (CheckRequiredArgument).</summary>
		protected void CheckRequiredArgument(object[] args)
		{
			f(args);
		}
	}
}
