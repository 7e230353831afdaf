using System.Collections;

namespace DataAccess
{
	/// <summary>
	/// The script host's statics that EngineContext, SettingsStore and the event queue read, like 087's readable RequestHost
	/// (089's EventHost at EntityProvider's place): a (PopulateInput) puts a request's values into the run's "_input" item,
	/// which it first empties: a text the value of its name, each text of a list a value of that name, a stream an object
	/// "stream:name" of the run (087's ProcessInputParameters, the "@" commands, waits on the interpreter, as 089's port
	/// says); n, the event that an event's failure is raised as (087's legacyMode), and j, the settings operation that
	/// SettingsStore calls, are configuration texts that nothing sets: "".
	/// </summary>
	internal sealed partial class ContextBinder
	{
		public static string j = "";

		public static string n = "";

		public static void a(ExecutionContext context, IDictionary values)
		{
			DataItem input = context.xG("_input");
			input.XtL("*");
			if (values == null)
			{
				return;
			}
			foreach (DictionaryEntry entry in values)
			{
				string key = (string)entry.Key;
				if (entry.Value is string)
				{
					input.AppendValue(key, (string)entry.Value);
				}
				else if (entry.Value is IList)
				{
					foreach (object element in (IList)entry.Value)
					{
						input.AppendValue(key, (string)element);
					}
				}
				else if (entry.Value is DataStream)
				{
					context.x("stream:" + key, entry.Value);
				}
			}
		}
	}
}
