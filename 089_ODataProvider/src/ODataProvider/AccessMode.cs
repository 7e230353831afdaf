/*
 * Parses comma-separated mode names into one bit set with three groups, the same layout
 * GetReadBits, GetUpdateBits and GetInsertBits read back: read modes in bits 16–23, update modes
 * in bits 8–15 and insert modes in bits 0–7. ParseNullMode and ParseEmptyMode return the shared
 * NullMode or EmptyMode for a null or zero-length string. Otherwise they OR in the value of each
 * named mode, fill any group left empty with a default, and throw a ConnectionException when a
 * group holds more than one mode.
 */
using System;

namespace ODataProvider
{
  internal sealed class AccessMode
  {
    private static KeyValueMap<string, int> nameToMode = new KeyValueMap<string, int>();
    private static KeyValueMap<int, string> modeToName = new KeyValueMap<int, string>();
    /// <summary>
    /// 65793 is 65536 + 256 + 1, the READASNULL, UPDATETONULL and INSERTASNULL values; EmptyMode's
    /// 131586 is 131072 + 512 + 2, the three empty-flavoured values.
    /// </summary>
    public static AccessMode NullMode = new AccessMode(65793);
    public static AccessMode EmptyMode = new AccessMode(131586);
    /// <summary>
    /// Every mode value is a single bit, so several modes combine by OR and each group can be
    /// tested on its own.
    /// </summary>
    internal int ModeBits;

    static AccessMode()
    {
      AccessMode.nameToMode.N("READASNULL", 65536);
      AccessMode.nameToMode.N("READASEMPTY", 131072);
      AccessMode.nameToMode.N("UPDATETONULL", 256);
      AccessMode.nameToMode.N("UPDATETOEMPTY", 512);
      AccessMode.nameToMode.N("IGNOREINUPDATE", 1024);
      AccessMode.nameToMode.N("INSERTASNULL", 1);
      AccessMode.nameToMode.N("INSERTASEMPTY", 2);
      AccessMode.nameToMode.N("IGNOREININSERT", 4);
      AccessMode.modeToName.N(65536, "READASNULL");
      AccessMode.modeToName.N(131072, "READASEMPTY");
      AccessMode.modeToName.N(256, "UPDATETONULL");
      AccessMode.modeToName.N(512, "UPDATETOEMPTY");
      AccessMode.modeToName.N(1024, "IGNOREINUPDATE");
      AccessMode.modeToName.N(1, "INSERTASNULL");
      AccessMode.modeToName.N(2, "INSERTASEMPTY");
      AccessMode.modeToName.N(4, "IGNOREININSERT");
    }

    private AccessMode(int modeBits) => this.ModeBits = modeBits;

    public static AccessMode ParseEmptyMode(string modes)
    {
      return modes == null || modes.Length <= 0 ? AccessMode.EmptyMode : AccessMode.ParseWithDefaults(modes, new int[3]
      {
        AccessMode.nameToMode.N("READASEMPTY"),
        AccessMode.nameToMode.N("UPDATETOEMPTY"),
        AccessMode.nameToMode.N("INSERTASEMPTY")
      });
    }

    public static AccessMode ParseNullMode(string modes)
    {
      return modes == null || modes.Length <= 0 ? AccessMode.NullMode : AccessMode.ParseWithDefaults(modes, new int[3]
      {
        AccessMode.nameToMode.N("READASNULL"),
        AccessMode.nameToMode.N("UPDATETONULL"),
        AccessMode.nameToMode.N("INSERTASNULL")
      });
    }

    /// <summary>
    /// The defaults array holds the read, update and insert defaults in that order. For example,
    /// ParseNullMode("ReadAsEmpty") keeps read bit 131072, adds 256 and 1 to the empty groups, and
    /// gives 131329. "ReadAsNull,ReadAsEmpty" gives read bits 3, CountBits returns 2, and the call
    /// throws.
    /// </summary>
    private static AccessMode ParseWithDefaults(string modes, int[] defaults)
    {
      AccessMode mode = new AccessMode(0);
      mode.ParseModes(modes);
      int readBits = mode.GetReadBits();
      if (readBits == 0)
        mode.ModeBits |= defaults[0];
      else if (AccessMode.CountBits(readBits) > 1)
        throw ErrorFactory.N("ConnectionException", "Only one value can be specified. Possible values are ReadAsNull and ReadAsEmpty.");
      int updateBits = mode.GetUpdateBits();
      if (updateBits == 0)
        mode.ModeBits |= defaults[1];
      else if (AccessMode.CountBits(updateBits) > 1)
        throw ErrorFactory.N("ConnectionException", "Only one value can be specified. Possible values are UpdateToNull, UpdateToEmpty, and IgnoreInUpdate.");
      int insertBits = mode.GetInsertBits();
      if (insertBits == 0)
        mode.ModeBits |= defaults[2];
      else if (AccessMode.CountBits(insertBits) > 1)
        throw ErrorFactory.N("ConnectionException", "Only one value can be specified. Possible values are InsertAsNull, InsertAsEmpty, and IgnoreInInsert.");
      return mode;
    }

    /// <summary>
    /// Each pass clears the lowest set bit, so the loop runs once per set bit. For example, 6
    /// (binary 110) becomes 4 and then 0, giving 2.
    /// </summary>
    private static int CountBits(int bits)
    {
      int count = 0;
      while (bits != 0)
      {
        ++count;
        bits &= bits - 1;
      }
      return count;
    }

    public void ParseModes(string modes)
    {
      // Each part that StringUtil.TP yields from the string goes through AddMode, so one unknown
      // part stops the whole parse.
      foreach (string part in StringUtil.TP(modes, true, ','))
        this.AddMode(part);
    }

    private void AddMode(string modeName)
    {
      // Names are upper-cased before lookup because the keys are registered in upper case, which
      // makes "readasnull" and "ReadAsNull" equivalent. A repeated name ORs the same bit again, so
      // duplicates have no effect.
      string key = modeName.ToUpper();
      if (!AccessMode.nameToMode.ContainsKey((object) key))
        throw ErrorFactory.N("ConnectionException", "Unknown mode encountered: [{0}]", (object) modeName);
      this.ModeBits |= AccessMode.nameToMode.N(key);
    }

    private int GetReadBits() => this.ModeBits >> 16 & (int) byte.MaxValue;

    private int GetUpdateBits() => this.ModeBits >> 8 & (int) byte.MaxValue;

    private int GetInsertBits() => this.ModeBits & (int) byte.MaxValue;

    /// <summary>
    /// 65280 masks bits 8–15 and byte.MaxValue masks bits 0–7, so each lookup sees only its own
    /// group's bits.
    /// </summary>
    public string GetUpdateModeName() => AccessMode.modeToName.N(this.ModeBits & 65280);

    public string GetInsertModeName() => AccessMode.modeToName.N(this.ModeBits & (int) byte.MaxValue);
  }
}
