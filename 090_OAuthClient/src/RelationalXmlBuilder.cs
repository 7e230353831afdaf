/*
 * Adds generated id columns to rows built by XmlStreamAggregate. In RELATIONAL mode every row gets
 * a row id and, when a base path is set, the current base id. In FLATTENEDDOCUMENTS mode each row
 * path keeps its own counter and id column. Any other mode adds an id only for the document root.
 * Counters live in parallel arrays indexed through counterIndex, and SaveState and RestoreState
 * carry them between runs. Handler exceptions are stored in Error, after which all events are
 * ignored.
 */
using System;
using MelmeTro;

namespace OAuthClient {

  internal partial class RelationalXmlBuilder : XmlStreamAggregate
  {
    private string baseName;
    private bool includeIds = true;
    private int outputMode;
    private string idColumn = "_id";
    private string basePath = "";
    private string separator = ":";
    /// <summary>
    /// Slot 0 holds the root or base counter, and in RELATIONAL mode slot 1 holds the row counter.
    /// In FLATTENEDDOCUMENTS further slots follow counterIndex, with counterNames holding each
    /// slot's column name. There are 12 slots at first.
    /// </summary>
    private int[] counters = new int[12];
    private string[] counterNames = new string[12];
    private VariableDictionary<string, int> counterIndex = new VariableDictionary<string, int>();
    public RelationalXmlBuilder(MelmeTro.MIRORELContext b) : base(b) {
    }
    public override void Configure(ItemList<string> b) {
      base.Configure(b);
    }
    public void SetIncludeIds(bool b) {
      includeIds = b;
    }
    public void SetIdColumn(string b)
    {
        if (StringUtil2.Tk(b))
        {
            return;
        }
        else
        {
            idColumn = b;
        }
    }
    public void SetBasePath(string b) {
      if (StringUtil2.Tk(b))
        {
            return;
        }
      else
        {
            // Example: if normalization yields /root/order, baseName is order, and RELATIONAL mode
            // then writes an order_id column.
            basePath = XmlPathBase.NormalizeXPath(b, true);
            baseName = StringHelper.S(basePath, basePath.LastIndexOf('/') + 1);
        }
    }
    public void SetOutputMode(string b) {
      // Matching ignores case. Any text other than RELATIONAL (2) or FLATTENEDDOCUMENTS (1)
      // selects mode 0.
      b = b.ToUpper();
      if (b.ToUpper().Equals("RELATIONAL"))
        {
            outputMode = 2;
            return;
        }
      if (b.ToUpper().Equals("FLATTENEDDOCUMENTS"))
        {
            outputMode = 1;
            return;
        }
      outputMode = 0;
    }
    public void SetSeparator(string b)
    {
        separator = b;
    }
    /// <summary>
    /// Wraps the counter state in a NameIndex so numbering can continue later through RestoreState.
    /// Returns null when ids are off or in mode 0. RELATIONAL passes only counters.
    /// </summary>
    public NameIndex SaveState(){
        if (!includeIds)
        {
            return null;
        }
        if (outputMode == 2)
        {
            return new NameIndex(counters, null, null);
        }
        if (outputMode == 1)
        {
            return new NameIndex(counters, counterNames, counterIndex);
        }
        return null;

    }

    /// <summary>
    /// Expects a NameIndex saved under the same mode and includeIds setting. In mode 0, or with ids
    /// off, nothing changes.
    /// </summary>
    public void RestoreState(NameIndex b)
    {
        if (!includeIds)
        {
            return;
        }
        if (outputMode == 2)
        {
            counters = b.Codes;
            return;
        }
        if (outputMode == 1)
        {
            counters = b.Codes;
            counterNames = b.Names;
            counterIndex = b.NameToIndex;
        }
    }
    public override void OnCharacters(string b) {
        if (Error != null)
        {
            return;
        }
        try
        {
            base.OnCharacters(b);
        }
        catch (Exception s)
        {
            Error = s;
        }
    }
    public override void OnStartElement(string b, string s, string z, bool aa) {
        if (Error != null)
        {
            return;
        }
        try
        {
            base.OnStartElement(b, s, z, aa);
            // While Output.D() is false nothing is written. In RELATIONAL mode, each element whose
            // path is exactly basePath still advances counters[0], so base ids count every base
            // element.
            if (!Output.D())
            {
                if (outputMode == 2 && PathText.ToString().Equals(basePath))
                {
                    counters[0]++;
                }
                return;
            }
            if (includeIds)
            {
                // Root id, written while HasRootSegment holds and counters[0] is not yet positive;
                // it sets counters[0] to 1. With the defaults, column /_id gets the name xml:_id
                // unless ResultMap names it, and the value 1.
                if (HasRootSegment && counters[0] <= 0)
                {
                    if (outputMode == 1)
                    {
                        if (!counterIndex.ContainsKey(Output.H()))
                        {
                            counterIndex.S(Output.H(), 0);
                            counterNames[0] = "xml" + separator + idColumn;
                        }
                        counters[0] = 1;
                    }
                    else
                    {
                        counters[0] = 1;
                    }
                    string ab = "/" + idColumn;
                    if (ResultMap.ContainsKey(ab))
                    {
                        Output.H(ab, (string)ResultMap.k(ab), "1");
                    }
                    else
                    {
                        Output.H(ab, "xml" + separator + idColumn, "1");
                    }
                }
                else if (outputMode == 2)
                {
                    // RELATIONAL row, when Y.t() equals the length of Output.H(). The row gets
                    // baseName+idColumn set to the current counters[0], then idColumn set to
                    // counters[1] after that counter is advanced, so row ids keep counting across
                    // bases.
                    if (Output.D() && Y.t() == Output.H().Length)
                    {
                        string af = Y.ToString();
                        string ag;
                        if (!StringUtil2.Tk(baseName))
                        {
                            string ai = af + "/" + baseName + idColumn;
                            if (ResultMap.ContainsKey(ai))
                            {
                                Output.H(ai, (string)ResultMap.k(ai), StringUtil2.TE(counters[0]));
                            }
                            else
                            {
                                Output.H(ai, baseName + idColumn, StringUtil2.TE(counters[0]));
                            }
                        }
                        counters[1]++;
                        ag = af + "/" + idColumn;
                        if (ResultMap.ContainsKey(ag))
                        {
                            Output.H(ag, (string)ResultMap.k(ag), StringUtil2.TE(counters[1]));
                        }
                        else
                        {
                            Output.H(ag, idColumn, StringUtil2.TE(counters[1]));
                        }
                    }
                }
                else if (outputMode == 1 && Y.t() == Output.H().Length)
                {
                    int aj;
                    if (!counterIndex.ContainsKey(Output.H()))
                    {
                        aj = counterIndex.V();
                        counterIndex.S(Output.H(), aj);
                        if (aj >= counters.Length)
                        {
                            GrowCounters();
                        }
                        counters[aj] = 0;
                        counterNames[aj] = Output.H().Substring(Output.H().LastIndexOf('/') + 1) + separator + idColumn;
                    }
                    else
                    {
                        aj = counterIndex.N(Output.H());
                    }
                    counters[aj]++;
                    string ak = Y.ToString() + "/" + idColumn;
                    if (ResultMap.ContainsKey(ak))
                    {
                        Output.H(ak, (string)ResultMap.k(ak), StringUtil2.TE(counters[aj]));
                    }
                    else
                    {
                        Output.H(ak, counterNames[aj], StringUtil2.TE(counters[aj]));
                    }
                }
            }
        }
        catch (Exception al)
        {
            Error = al;
        }
    }
    public override void OnEndElement(string b, string s, string z, bool aa) {
        if (Error != null)
        {
            return;
        }
        try
        {
            base.OnEndElement(b, s, z, aa);
        }
        catch (Exception ab)
        {
            Error = ab;
        }
    }
    /// <summary>
    /// Called after the new path was added, so counterIndex.V() - 1 equals the old length and every
    /// old entry is copied. For example, 12 slots become 24.
    /// </summary>
    private void GrowCounters() {
        int aa = counters.Length * 2;
        int[] b = new int[aa];
        string[] s = new string[aa];
        for (int z = 0; z < counterIndex.V() - 1; z++)
        {
            b[z] = counters[z];
            s[z] = counterNames[z];
        }
        counters = b;
        counterNames = s;
    }
    /// <summary>
    /// Looks b up in Output.g() for an int position. If that position is below s.D(), returns the
    /// string there, or the first entry when the slot holds a nested ItemList2. Otherwise returns
    /// null.
    /// </summary>
    public string AppendOutput(string b) {
      if (Output.g().ContainsKey(b)) {
        ItemList2 s = Output.a();
        if (s.D() > 0) {
          int z = (int) Output.g().k(b);
          if (z < s.D()) {
            if (s.q(z) is ItemList2) {
              return (String)((ItemList2) s.q(z)).q(0);
            }
            return (String) s.q(z);
          }
        }
      }
      return null;
    }
  }
}
