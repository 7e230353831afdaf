namespace DataAccess
{
	internal static partial class StringUtil
	{
		// 089's StringUtil.GH (UserViewDataAccess's meta-query filter): a name quoted in [] or "" without its quotes, a doubled closing quote as one
		public static string sa(string name)
		{
			if (name == null || name.Length < 2) return name;
			char open = name[0], close = name[name.Length - 1];
			if ((open == '[' && close == ']') || (open == '"' && close == '"'))
			{
				return name.Substring(1, name.Length - 2).Replace(new string(close, 2), close.ToString());
			}
			return name;
		}
	}
}
