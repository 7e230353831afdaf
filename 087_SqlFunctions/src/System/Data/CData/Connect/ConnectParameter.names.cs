namespace System.Data.CData.Connect
{
	/// <summary>The names that ConnectCommand calls on its parameters.</summary>
	public partial class ConnectParameter
	{
		/// <summary>The name under which the statement refers to the parameter: the engine's parser keeps the marker
		/// of a parameter (@id), so a name given without one gets "@".</summary>
		internal string GetQueryName()
		{
			string name = this.ParameterName;
			if (string.IsNullOrEmpty(name) || name[0] == '@' || name[0] == ':' || name[0] == '?')
			{
				return name;
			}
			return "@" + name;
		}

		/// <summary>Whether the caller chose the parameter's DbType.</summary>
		internal bool IsDbTypeSet()
		{
			return this.IsTypeExplicit();
		}
	}
}
