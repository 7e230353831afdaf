namespace SqlFunctions
{
	/// <summary>
	/// Packs one choice per category into a bit field: READ in bits 16-23, UPDATE in bits 8-15,
	/// INSERT in bits 0-7.
	/// </summary>
	internal sealed partial class NullHandlingMode
	{
		private static TypedHashtable<string, int> nameToMode;

		private static TypedHashtable<int, string> modeToName;

		public static NullHandlingMode NullDefault;

		public static NullHandlingMode EmptyDefault;

		internal int modeFlags;

		private NullHandlingMode(int P0)
		{
			modeFlags = P0;
		}

		static NullHandlingMode()
		{
			nameToMode = new TypedHashtable<string, int>();
			modeToName = new TypedHashtable<int, string>();
			// 65793 = 65536 + 256 + 1, that is READASNULL, UPDATETONULL and INSERTASNULL together.
			NullDefault = new NullHandlingMode(65793);
			// 131586 = 131072 + 512 + 2, that is READASEMPTY, UPDATETOEMPTY and INSERTASEMPTY
			// together.
			EmptyDefault = new NullHandlingMode(131586);
			// Each value must fall inside its category's byte, or ReadBits, UpdateBits and
			// InsertBits will not see it.
			nameToMode.Put("READASNULL", 65536);
			nameToMode.Put("READASEMPTY", 131072);
			nameToMode.Put("UPDATETONULL", 256);
			nameToMode.Put("UPDATETOEMPTY", 512);
			nameToMode.Put("IGNOREINUPDATE", 1024);
			nameToMode.Put("INSERTASNULL", 1);
			nameToMode.Put("INSERTASEMPTY", 2);
			nameToMode.Put("IGNOREININSERT", 4);
			modeToName.Put(65536, "READASNULL");
			modeToName.Put(131072, "READASEMPTY");
			modeToName.Put(256, "UPDATETONULL");
			modeToName.Put(512, "UPDATETOEMPTY");
			modeToName.Put(1024, "IGNOREINUPDATE");
			modeToName.Put(1, "INSERTASNULL");
			modeToName.Put(2, "INSERTASEMPTY");
			modeToName.Put(4, "IGNOREININSERT");
		}

		/// <summary>
		/// Parses the string and returns the corresponding mode, using the empty modes as defaults.
		/// </summary>
		public static NullHandlingMode ParseEmptyMode(string P0)
		{
			if (P0 == null || P0.Length <= 0)
			{
				return EmptyDefault;
			}
			// The array order must be READ, UPDATE, INSERT, because Parse indexes it by position.
			return Parse(P0, new int[] { nameToMode.Get("READASEMPTY"), nameToMode.Get("UPDATETOEMPTY"), nameToMode.Get("INSERTASEMPTY") });
		}

		/// <summary>
		/// Parses the string and returns the corresponding mode, using the null modes as defaults.
		/// </summary>
		public static NullHandlingMode ParseNullMode(string P0)
		{
			if (P0 == null || P0.Length <= 0)
			{
				return NullDefault;
			}
			return Parse(P0, new int[] { nameToMode.Get("READASNULL"), nameToMode.Get("UPDATETONULL"), nameToMode.Get("INSERTASNULL") });
		}

		/// <summary>
		/// Parses the string mode into individual modes and returns the corresponding mode value.
		/// Throws an exception if more than one value is specified for READ, UPDATE or INSERT;
		/// a category without a value gets its default.
		/// </summary>
		private static NullHandlingMode Parse(string P0, int[] P1)
		{
			// Starts at zero so that only the named modes are set before the defaults are filled
			// in.
			NullHandlingMode mode = new NullHandlingMode(0);
			mode.ParseModes(P0);
			// A category left empty takes its default; two bits in one byte (for example
			// READASNULL,READASEMPTY) throw.
			int num = mode.ReadBits();
			if (num == 0)
			{
				mode.modeFlags |= P1[0];
			}
			else if (CountBits(num) > 1)
			{
				throw ErrorFactory2.CreateException("ConnectionException", "Only one value can be specified. Possible values are ReadAsNull and ReadAsEmpty.");
			}
			int num2 = mode.UpdateBits();
			if (num2 == 0)
			{
				mode.modeFlags |= P1[1];
			}
			else if (CountBits(num2) > 1)
			{
				throw ErrorFactory2.CreateException("ConnectionException", "Only one value can be specified. Possible values are UpdateToNull, UpdateToEmpty, and IgnoreInUpdate.");
			}
			int num3 = mode.InsertBits();
			if (num3 == 0)
			{
				mode.modeFlags |= P1[2];
			}
			else if (CountBits(num3) > 1)
			{
				throw ErrorFactory2.CreateException("ConnectionException", "Only one value can be specified. Possible values are InsertAsNull, InsertAsEmpty, and IgnoreInInsert.");
			}
			return mode;
		}

		/// <summary>
		/// Returns the number of bits set to 1. Thus we can check whether multiple bits are turned on or not.
		/// </summary>
		private static int CountBits(int P0)
		{
			// Each step clears the lowest set bit, so the loop runs once per set bit; 6 (binary
			// 110) gives 2.
			int num = 0;
			for (; P0 != 0; P0 &= P0 - 1)
			{
				num++;
			}
			return num;
		}

		/// <summary>
		/// Parses the string mode and sets the bits corresponding to the individual modes.
		/// Throws an exception if there is any unknown mode.
		/// </summary>
		public void ParseModes(string P0)
		{
			// Separators are commas; repeating the same name just sets the same bit again.
			foreach (string mode in StringUtil2.Split(P0, true, ','))
			{
				AddMode(mode);
			}
		}

		/// <summary>
		/// Checks whether the mode is valid, and sets the corresponding mode bits.
		/// </summary>
		private void AddMode(string P0)
		{
			// Matching is case-insensitive because the map keys are upper case; the message shows
			// the text as the caller gave it.
			string text = P0.ToUpper();
			if (!nameToMode.ContainsKey(text))
			{
				throw ErrorFactory2.CreateException("ConnectionException", "Unknown mode encountered: [{0}]", P0);
			}
			modeFlags |= nameToMode.Get(text);
		}

		/// <summary>
		/// Returns the corresponding bits related to READ mode.
		/// </summary>
		private int ReadBits()
		{
			return (modeFlags >> 16) & 255;
		}

		/// <summary>
		/// Returns the corresponding bits related to UPDATE mode.
		/// </summary>
		private int UpdateBits()
		{
			return (modeFlags >> 8) & 255;
		}

		/// <summary>
		/// Returns the corresponding bits related to INSERT mode.
		/// </summary>
		private int InsertBits()
		{
			return modeFlags & 255;
		}

		/// <summary>
		/// Returns the UPDATE mode as a string.
		/// </summary>
		public string UpdateModeName()
		{
			// 65280 masks bits 8-15; a value with no single name there returns whatever the map
			// gives for a missing key.
			return modeToName.Get(modeFlags & 65280);
		}

		/// <summary>
		/// Returns the INSERT mode as a string.
		/// </summary>
		public string InsertModeName()
		{
			return modeToName.Get(modeFlags & 255);
		}
	}
}
