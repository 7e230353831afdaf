namespace SqlFunctions
{
	/// <summary>
	/// The base of the driver's toolkit components (the delimited writer, the JSON stream parser, the MIME parser, the UDP
	/// channel): the text encoding (SetEncoding by name, UTF-8 first), the settings given
	/// as "Name=Value" or "Name" (Config) that each kind handles in HandleConfig, a query giving the current value and a set
	/// giving "", and the messages a component reports (OnMessage). The base handles no setting of its own: no caller
	/// names one.
	/// </summary>
	internal abstract partial class JsonReaderBase
	{
		private System.Text.Encoding encoding = System.Text.Encoding.UTF8;

		protected JsonReaderBase(object owner)
		{
		}

		public void SetEncoding(string name)
		{
			this.encoding = System.Text.Encoding.GetEncoding(name);
			this.charsetName = name;
		}

		public string Config(string setting)
		{
			return this.HandleConfig(new ConfigItem(setting));
		}

		protected internal virtual string HandleConfig(ConfigItem item)
		{
			return this.ReadOrWriteProperty(item);
		}

		public virtual void OnMessage(int code, string message)
		{
		}
	}

	/// <summary>A setting given to a component: "Name=Value" sets it, "Name" alone asks for its value; "Name[i]" names an
	/// item of an indexed setting (GetIndex, as 088's SettingRequest).</summary>
	internal sealed class ConfigItem
	{
		private readonly string name;
		private readonly string value;
		private readonly bool query;
		private readonly string argument;

		public ConfigItem(string setting)
		{
			int equals = setting.IndexOf('=');
			this.query = equals < 0;
			string left = this.query ? setting : setting.Substring(0, equals);
			int open = left.IndexOf('[');
			int close = left.LastIndexOf(']');
			bool indexed = open >= 0 && close > open;
			this.argument = indexed ? left.Substring(open + 1, close - open - 1) : "";
			this.name = (indexed ? left.Substring(0, open) : left).Trim();
			this.value = this.query ? "" : setting.Substring(equals + 1);
		}

		// 088's SettingRequest.GetIndex: the bracketed argument as an index (-1 when there is none)
		public int GetIndex()
		{
			int index;
			return int.TryParse(this.argument.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out index) ? index : -1;
		}

		/// <summary>Whether the setting has this name (case ignored).</summary>
		public bool Is(string settingName)
		{
			return string.Equals(this.name, settingName, System.StringComparison.OrdinalIgnoreCase);
		}

		public bool IsQuery()
		{
			return this.query;
		}

		public string GetValue()
		{
			return this.value;
		}

		/// <summary>The value as a flag: "true" (case ignored) or "1".</summary>
		public bool GetBool()
		{
			string text = this.value.Trim();
			return string.Equals(text, "true", System.StringComparison.OrdinalIgnoreCase) || text == "1";
		}
	}

	/// <summary>The owner of a component that hears its messages (a code and a text).</summary>
	internal interface MessageSink
	{
		void OnMessage(int code, string message);
	}

	/// <summary>The state of a writer between two documents; Reset starts it anew. No caller reads a part of it.</summary>
	internal sealed class WriterState
	{
		public void Reset()
		{
		}
	}
}
