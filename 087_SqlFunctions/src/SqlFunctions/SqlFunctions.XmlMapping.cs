/*
 * Turns XML text into rows of named columns. WriteCharacters hands raw characters to ReaderCore,
 * while StartElement, AppendText and EndElement keep the current element path in several forms,
 * decide which column each attribute or element text belongs to, and gather values into
 * CurrentRecord, or CurrentRepeat inside a nested repeat, until the repeat element closes and the
 * record joins Records. Failures inside these callbacks are parked in PendingError, which makes
 * later callbacks return at once and is raised by the next WriteCharacters or Finish2. Finish2,
 * and EndElement whenever a page fills, pass Records through EmitRecords to RecordSink or
 * ResultSink. XmlElementNode is a small element tree that writes itself as markup.
 */
#region Using

using System;
using System.Collections;

#endregion

namespace SqlFunctions
{
  #region XmlMappingHandler

  internal class XmlMappingHandler : XmlParserBase, ITextWriter
  {
    private string responseFormat;

    private SynchronizedHashtable columnXPaths;

    /// <summary>
    /// Second-choice element mapping in EndElement, keyed by the plain element path only;
    /// BuildOutputColumns also uses it to rename columns.
    /// </summary>
    private SynchronizedHashtable elementXPaths;

    /// <summary>
    /// Values of mapped attributes or elements met outside any repeat element, keyed by output
    /// column name; every value seen is kept in order, and MergePendingValues copies them all into
    /// each record.
    /// </summary>
    protected internal TypedHashtable<string, TypedList<string>> PendingValues;

    /// <summary>
    /// Element paths, plain or indexed, whose elements each make one record; entering one sets
    /// InContainer.
    /// </summary>
    private ParentList repeatPaths;

    /// <summary>
    /// Paths of repeats inside a container; each occurrence gathers its own row in CurrentRepeat,
    /// which is later merged with the parent record.
    /// </summary>
    private ParentList nestedRepeatPaths;

    private ParentList wildcardRepeatPaths;

    /// <summary>
    /// Paths whose values from all occurrences are joined into one text with aggregateSeparator
    /// instead of being kept as separate values.
    /// </summary>
    private SynchronizedHashtable aggregatePaths;

    private string aggregateSeparator;

    /// <summary>
    /// Paths whose whole element subtree is captured as an XML fragment and stored as one value
    /// under the mapped column name.
    /// </summary>
    private SynchronizedHashtable xmlOutputPaths;

    /// <summary>
    /// Compared with XmlBuildMode; only in that mode does the fragment builder receive values.
    /// </summary>
    private int outputMode;

    private bool jsonOutput;

    private bool generateColumns;

    private bool useIndexedPaths;

    /// <summary>
    /// Replaces each '/', and each '[' unless keepBrackets is set, when BuildColumnName turns a
    /// path into a generated column name.
    /// </summary>
    private char columnSeparator;

    private string columnPrefix;

    private bool trackElementOrder;

    private bool includeRepeatElementName;

    private string repeatElementColumn;

    private bool lowerCaseColumns;

    /// <summary>
    /// When above zero, EndElement emits a page once Records holds more than this many records;
    /// zero or less keeps every record until Finish2.
    /// </summary>
    private int pageSize;

    private bool keepBrackets;

    private bool emitParentRows;

    /// <summary>
    /// Together with generateColumns, keeps elements that had child elements from getting a
    /// generated column for their own text.
    /// </summary>
    private bool skipNonLeafElements;

    /// <summary>
    /// When set, a second value for a cell that already holds a single value is dropped instead of
    /// turning the cell into a list.
    /// </summary>
    private bool ignoreDuplicates;

    /// <summary>
    /// Column key to cell position. A new key gets the next free position, so positions follow the
    /// order in which keys are first seen, and all records share them.
    /// </summary>
    protected internal SynchronizedHashtable ColumnIndexes;

    /// <summary>
    /// Finished records, each an ObjectList of cells indexed through ColumnIndexes; a cell holds
    /// null, a string or an ObjectList of repeated values.
    /// </summary>
    protected internal ObjectList Records;

    /// <summary>
    /// Rows of nested repeats closed inside the current container, waiting to be merged with the
    /// container's record when it closes.
    /// </summary>
    protected internal ObjectList PendingRepeats;

    protected internal ObjectList CurrentRecord;

    protected internal ObjectList CurrentRepeat;

    protected internal TextBuilder CurrentText;

    /// <summary>
    /// The isNil flag of the element being read; while it is set, the element's value is stored as
    /// null, or as "[null]" in aggregates.
    /// </summary>
    protected internal bool NullFlag;

    /// <summary>
    /// Turns the path builders into strings for table lookups; every path lookup in this class goes
    /// through it.
    /// </summary>
    protected internal StringPool2 PathTracker;

    /// <summary>
    /// Element path with sibling indexes such as [1], kept in step only when useIndexedPaths is
    /// set; it is reset to the container path when a repeat element starts.
    /// </summary>
    protected internal TextBuilder AttributePath;

    /// <summary>
    /// Slash-separated path of local names from the root to the current element, without indexes.
    /// </summary>
    protected internal TextBuilder ElementPath;

    protected internal TextBuilder ArrayPath;

    /// <summary>
    /// Path lengths saved per depth before each element adds its segment; EndElement cuts the
    /// matching path back to the saved length. GrowPathArrays grows the three arrays together.
    /// </summary>
    protected internal int[] AttributePathLengths;

    protected internal int[] ElementPathLengths;

    protected internal int[] ArrayPathLengths;

    private int depth;

    /// <summary>
    /// Plain element paths that may not be aggregated through a plain-path match; a match on the
    /// aggregatePath key still applies.
    /// </summary>
    private SynchronizedHashtable aggregateExclusions;

    protected internal string CurrentPrefix;

    /// <summary>
    /// Path of the current element, indexed when useIndexedPaths is set, recomputed after each
    /// start and end; it forms the first-choice aggregate key.
    /// </summary>
    private string aggregatePath;

    /// <summary>
    /// Element path of the repeat element currently open; its end closes the record.
    /// </summary>
    protected internal string ContainerPath;

    /// <summary>
    /// Path of the open nested repeat; set to "" when that repeat closes.
    /// </summary>
    protected internal string SelectionPath;

    protected internal string WildcardPath;

    protected internal bool InContainer;

    protected internal bool InSelection;

    /// <summary>
    /// Aggregates gathered outside any container; they are merged into every record when
    /// hasAggregatePaths is set.
    /// </summary>
    internal TypedHashtable<string, TextBuilder> TextValues;

    /// <summary>
    /// Aggregates gathered inside the container but outside a nested repeat; they are added to the
    /// record as the container closes, then cleared.
    /// </summary>
    internal TypedHashtable<string, TextBuilder> SelectedValues;

    /// <summary>
    /// Aggregates gathered inside a nested repeat; they are added to that repeat's row as it
    /// closes, then cleared.
    /// </summary>
    internal TypedHashtable<string, TextBuilder> SkippedValues;

    /// <summary>
    /// The "[@...=...]" text of a current-element attribute that matched a column mapping;
    /// EndElement adds it to the element's path when looking the element up.
    /// </summary>
    private string attributeFilter;

    /// <summary>
    /// True while an element named in xmlOutputPaths and its descendants are being captured; their
    /// values go to the fragment instead of to columns.
    /// </summary>
    private bool inXmlFragment;

    private XPathXmlBuilder fragmentBuilder;

    /// <summary>
    /// Path of the current element within the captured fragment, used as the XPath given to the
    /// builder.
    /// </summary>
    private TextBuilder fragmentPath;

    /// <summary>
    /// Stack of fragmentPath lengths: one is pushed per element inside the fragment and popped at
    /// its end.
    /// </summary>
    protected internal TypedList<int> NestedDepths;

    /// <summary>
    /// One table per indexing level counting how many earlier siblings of each name were seen.
    /// </summary>
    protected internal ItemList<SynchronizedHashtable> IndexCounters;

    protected internal int indexDepth;

    protected internal int ChildCount;

    protected internal int CurrentIndex;

    protected internal bool useNamespacePrefix;

    private string repeatElementName;

    /// <summary>
    /// Paths of elements that have had a child element; filled in StartElement only when
    /// skipNonLeafElements and generateColumns are both set.
    /// </summary>
    private SynchronizedHashtable nonLeafPaths;

    private bool hasNestedRepeats;

    private bool hasWildcardRepeats;

    private bool hasColumnXPaths;

    private bool hasElementXPaths;

    private bool hasXmlOutputPaths;

    private bool hasAggregatePaths;

    private bool hasAttributeFilters;

    private bool valuesMerged;

    private int mergedCount;

    /// <summary>
    /// Output name to position table, kept between calls, so a name keeps the position it was first
    /// given across pages.
    /// </summary>
    private SynchronizedHashtable outputColumns;

    /// <summary>
    /// Supplies the row objects that EmitRecords fills.
    /// </summary>
    protected internal ConnectionProperties RecordSink;

    internal XmlNavigator ReaderCore;

    /// <summary>
    /// Receives emitted rows; when it is null, EmitRecords calls RecordSink.BW after each row
    /// instead.
    /// </summary>
    protected internal IPacketHandler ResultSink;

    /// <summary>
    /// First failure raised inside a callback; once it is set, every callback returns at once and
    /// ThrowPendingError raises it.
    /// </summary>
    protected internal Exception PendingError;

    internal ItemList<DataRow2> RecordBatch;

    /// <summary>
    /// Cell positions in the current row that were given a null value; hasNullIndexes shows whether
    /// the list is non-empty and lets StoreValue skip the search.
    /// </summary>
    internal TypedList<int> NullIndexes;

    internal bool hasNullIndexes;

    /// <summary>
    /// Rejects input when responseFormat is set and does not contain "xml", so a body in another
    /// format fails with a clear message before parsing. Otherwise the characters go to
    /// ReaderCore.b. An exception whose QA text contains "Invalid XML" is reported as an unparsable
    /// response; any other becomes a ProviderException with code "500".
    /// </summary>
    public void WriteCharacters(char[] buffer, int offset, int count)
    {
      // A failure parked by an earlier callback surfaces here, before more input is read.
      this.ThrowPendingError();
      if (this.responseFormat != null && (!this.responseFormat.Contains("xml")))
      {
        throw ErrorMessageProvider.CreateError("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[1]
        {
          (object) this.responseFormat
        });
      }
      try
      {
        this.ReaderCore.b(buffer, offset, count);
      }
      catch (Exception ex)
      {
        if (StringUtil2.QA(ex).Contains("Invalid XML"))
        {
          throw ErrorMessageProvider.CreateError("500", "{0} Expected xml, but could not parse the response.", new object[1]
          {
            (object) StringUtil2.QA(ex)
          });
        }
        else
        {
          throw new ProviderException("500", StringUtil2.QA(ex));
        }
      }
    }

    /// <summary>
    /// Ends the parse. A record still holding values is moved into Records, every record is emitted
    /// with none held back, and ReaderCore is disposed and set to null.
    /// </summary>
    public void Finish2()
    {
      this.ThrowPendingError();
      if (this.CurrentRecord.GetCount() > 0)
      {
        // A copy goes into Records because CurrentRecord is cleared right after and would
        // otherwise empty the stored record.
        ObjectList object1 = new ObjectList();
        object1.AppendAll((ICollection) this.CurrentRecord);
        this.Records.Add((object) object1);
        this.CurrentRecord.Clear();
      }
      this.EmitRecords(false);
      if (this.ReaderCore != null)
      {
        this.ReaderCore.Dispose();
        this.ReaderCore = (XmlNavigator) null;
      }
    }

    public bool IsJsonOutput()
    {
      return this.jsonOutput;
    }

    /// <summary>
    /// Raises the parked failure: a ProviderException as it is, anything else wrapped with the
    /// message "XML parsing error.". PendingError is not cleared here, so each later call raises it
    /// again.
    /// </summary>
    private void ThrowPendingError()
    {
      if (!(this.PendingError != null))
        return;
      else
      {
        if (!(this.PendingError is ProviderException))
          throw new ProviderException("XML parsing error.", StringUtil2.QA(this.PendingError));
        else
          throw (ProviderException) this.PendingError;
      }
    }

    /// <summary>
    /// Builds the output name for every key in ColumnIndexes. The first of columnXPaths,
    /// elementXPaths, xmlOutputPaths and aggregatePaths that holds the key supplies the name;
    /// otherwise the key itself is the name. A name is added only if it is not yet present, so when
    /// two keys resolve to the same name, the position of the key enumerated first is kept.
    /// </summary>
    private SynchronizedHashtable BuildOutputColumns()
    {
      ItemEnumerator object1 = this.ColumnIndexes.GetKeyReader();
      while (object1.lA())
      {
        string key = (string) object1.lV();
        int num = (int) this.ColumnIndexes.GetValue((object) key);
        string outputColumnName;
        if (this.hasColumnXPaths && this.columnXPaths.ContainsKey((object) key))
          outputColumnName = (string) this.columnXPaths.GetValue((object) key);
        else if (this.hasElementXPaths && this.elementXPaths.ContainsKey((object) key))
          outputColumnName = (string) this.elementXPaths.GetValue((object) key);
        else if (this.hasXmlOutputPaths && this.xmlOutputPaths.ContainsKey((object) key))
          outputColumnName = (string) this.xmlOutputPaths.GetValue((object) key);
        else if (this.hasAggregatePaths && this.aggregatePaths.ContainsKey((object) key))
          outputColumnName = (string) this.aggregatePaths.GetValue((object) key);
        else
          outputColumnName = key;
        if (!this.IsJsonOutput())
        {
          // A name with '@' after its first character is split at '@', each part goes through gz,
          // and the parts are rejoined with '@', so the separator between element and attribute
          // stays as it is.
          if (outputColumnName.IndexOf('@') > 0)
          {
            string[] batStrs = StringUtil2.SG(outputColumnName, "@");
            TextBuilder outputColumnName1 = new TextBuilder();
            int index = 0;
            while (index < batStrs.Length)
            {
              outputColumnName1.oS(StringUtil2.gz(batStrs[index]));
              if (index < batStrs.Length - 1)
                outputColumnName1.oS("@");
              ++index;
            }
            outputColumnName = outputColumnName1.ToString();
          }
          else
          {
            outputColumnName = StringUtil2.gz(outputColumnName);
          }
        }
        // A name that already contains ':' keeps its own prefix. For example, with columnPrefix
        // "p", "name" becomes "p:name", while "x:name" stays as it is.
        if (!StringUtil2.ge(this.columnPrefix) && outputColumnName.IndexOf(':') < 0)
          outputColumnName = this.columnPrefix + ":" + outputColumnName;
        // Lower-casing applies to JSON output only.
        if (this.lowerCaseColumns && this.IsJsonOutput())
          outputColumnName = outputColumnName.ToLower();
        if (!this.outputColumns.ContainsKey((object) outputColumnName))
          this.outputColumns.Put(outputColumnName, (object) num);
      }
      return this.outputColumns;
    }

    /// <summary>
    /// Copies values gathered outside any repeat element (document-level mappings and aggregates)
    /// into every record, so each row carries them. The valuesMerged flag keeps them from being
    /// added twice to the same page, and mergedCount skips a record held back from the last page,
    /// which has them already.
    /// </summary>
    private void MergePendingValues()
    {
      if (this.valuesMerged)
        return;
      for (int index = this.mergedCount; index < this.Records.GetCount(); ++index)
      {
        // NullIndexes tracks one row at a time, so it is cleared before each record is filled.
        this.NullIndexes.Clear();
        ItemEnumerator object1 = this.PendingValues.GetKeyReader();
        while (object1.lA())
        {
          string str = (string) object1.lV();
          // Every gathered value for a name is stored, so a name seen twice before any repeat
          // gives each record a list cell holding both values, unless ignoreDuplicates is set.
          foreach (string elementValue in this.PendingValues.Get(str))
            this.StoreValue((ObjectList) this.Records.Fetch(index), str, elementValue);
        }
        // Document-level aggregates are stored as one joined string per key, the text of each
        // TextValues builder.
        if (this.hasAggregatePaths)
        {
          object1 = this.TextValues.GetKeyReader();
          while (object1.lA())
          {
            string key = (string) object1.lV();
            this.StoreValue((ObjectList) this.Records.Fetch(index), key, this.TextValues.Get(key).ToString());
          }
        }
      }
      this.valuesMerged = true;
    }

    /// <summary>
    /// Sends Records to the sinks. With keepLast, the last record stays behind and becomes the
    /// first record of the next page; when pageSize is above zero, Records is then emptied. Example
    /// with pageSize 100: when EndElement sees 101 records, 100 are emitted, 1 is kept, and
    /// mergedCount becomes 1.
    /// </summary>
    private void EmitRecords(bool keepLast)
    {
      // Batching applies only when a ResultSink exists and pages are in use; rows then come from
      // Bq and are handed over together by one HandleBatch call after the loop.
      bool flag = this.ResultSink != null && this.pageSize > 0;
      this.MergePendingValues();
      SynchronizedHashtable columnMap = this.BuildOutputColumns();
      if (flag)
        this.RecordBatch = new ItemList<DataRow2>();
      object rowWithNull = (object) null;
      int parentRowCount = this.Records.GetCount();
      // An empty list has nothing to hold back; without this reset, the record at index -1 would
      // be fetched.
      if (parentRowCount == 0 && keepLast)
        keepLast = false;
      if (keepLast)
      {
        rowWithNull = this.Records.Fetch(this.Records.GetCount() - 1);
        --parentRowCount;
      }
      for (int index = 0; index < parentRowCount; ++index)
      {
        DataRow2 elementRow;
        if (flag)
        {
          elementRow = this.RecordSink.Bq();
        }
        else
        {
          elementRow = this.RecordSink.Bg();
        }
        // A JSON row receives the raw cell list and the whole column map. Any other row has each
        // mapped cell copied by name into a second row, a list cell through pg and a string
        // through pU, and that row is then copied into the emitted one.
        if (this.IsJsonOutput())
        {
          elementRow.SetDirty(true);
          elementRow.SetValues((ObjectList) this.Records.Fetch(index));
          elementRow.SetAttributes(columnMap);
        }
        else
        {
          elementRow.SetContext("*");
          DataRow2 target = this.RecordSink.Bq();
          ItemEnumerator object1 = columnMap.GetKeyReader();
          ObjectList parent = (ObjectList) this.Records.Fetch(index);
          int count = parent.GetCount();
          while (object1.lA())
          {
            string key = (string) object1.lV();
            int int32_1 = (int) columnMap.GetValue((object) key);
            // Records filled before a column first appeared are shorter than the map, so positions
            // past their end are skipped instead of fetched.
            if (int32_1 < count)
            {
              if (parent.Fetch(int32_1) is ObjectList)
                target.pg(key, (ObjectList) parent.Fetch(int32_1));
              else
                target.pU(key, (string) parent.Fetch(int32_1));
            }
          }
          elementRow.CopyFrom(target);
        }
        // Without a ResultSink each row goes on through RecordSink.BW; with a sink but no paging,
        // Handle is called once per row.
        if (this.ResultSink == null)
        {
          this.RecordSink.BW();
        }
        else
        {
          if (!flag)
          {
            this.ResultSink.Handle(this.RecordSink);
          }
          else
          {
            this.RecordBatch.Add(elementRow);
          }
        }
      }
      if (flag)
        this.ResultSink.HandleBatch(this.RecordBatch);
      // Entries of the output map whose position is at or past the count of ColumnIndexes are
      // added to ColumnIndexes under their output name.
      if (columnMap.GetCount() > this.ColumnIndexes.GetCount())
      {
        ItemEnumerator columnKeys = columnMap.GetKeyReader();
        while (columnKeys.lA())
        {
          string key = (string) columnKeys.lV();
          if (columnMap.GetValue((object) key) != null)
          {
            int int32_1 = (int) columnMap.GetValue((object) key);
            if (int32_1 >= this.ColumnIndexes.GetCount())
            {
              this.ColumnIndexes.Put(key, (object) int32_1);
            }
          }
        }
      }
      // Only paged parsing clears Records; valuesMerged is reset so the next page gets the
      // document-level values merged.
      if (this.pageSize > 0)
      {
        this.Records.Clear();
        this.valuesMerged = false;
        if (keepLast)
          this.Records.Add(rowWithNull);
        this.mergedCount = this.Records.GetCount();
      }
    }

    /// <summary>
    /// Works out the sibling index of the element just entered. When CM reports fewer tables than
    /// indexDepth, a table is added; when it reports more, the tables from indexDepth on are
    /// cleared, so counts under a new parent start again. The container and nested repeat paths
    /// always get index 0. Other elements count by name, with their prefix when useNamespacePrefix
    /// is set: the first &lt;item&gt; under a parent gets 0, the second 1, the third 2.
    /// </summary>
    private void UpdateIndex(string elementName)
    {
      ++this.indexDepth;
      int int32 = this.IndexCounters.CM();
      if (int32 < this.indexDepth)
      {
        this.IndexCounters.Add(new SynchronizedHashtable());
      }
      else
      {
        if (this.indexDepth < int32)
        {
          for (int k = this.indexDepth; k < int32; ++k)
            this.IndexCounters.hx(k).Clear();
        }
      }
      string label = this.PathTracker.Intern(!this.useIndexedPaths ? this.ElementPath : this.AttributePath);
      if (label.Equals(this.ContainerPath) || this.nestedRepeatPaths.Contains((object) label))
      {
        this.CurrentIndex = 0;
      }
      else
      {
        if (this.useNamespacePrefix && !StringUtil2.ge(this.CurrentPrefix))
          elementName = this.CurrentPrefix + ":" + elementName;
        int num = 0;
        SynchronizedHashtable par = this.IndexCounters.hx(this.indexDepth - 1);
        if (par.ContainsKey((object) elementName))
        {
          int count = (int) par.GetValue((object) elementName);
          num = count + 1;
          par.Put(elementName, (object) num);
        }
        else
        {
          par.Put(elementName, (object) num);
        }
        this.CurrentIndex = num;
        // Index 0 adds nothing, so the first sibling keeps the bare name and only later ones get
        // "[1]", "[2]" and so on, in AttributePath and, inside a fragment, in fragmentPath.
        if (this.CurrentIndex >= 1)
        {
          if (this.useIndexedPaths)
            this.AttributePath.oS("[").oS((object) this.CurrentIndex).oS("]");
          if (this.inXmlFragment)
            this.fragmentPath.oS("[").oS((object) this.CurrentIndex).oS("]");
        }
      }
    }

    /// <summary>
    /// Turns a path into a generated column name. Inside a nested repeat or a container, the
    /// caller's "/" is replaced by the current path from just past ContainerPath and its slash, or
    /// past the lone "/" when the container is the root. If the current path is not longer than the
    /// container's, the given path is kept.
    /// </summary>
    private string BuildColumnName(string path)
    {
      if (this.InSelection)
      {
        if (this.SelectionPath.Length <= this.ElementPath.P())
          path = this.PathTracker.InternTail(this.ElementPath, this.ContainerPath.Length + 1);
      }
      else
      {
        if (this.InContainer)
        {
          int length = this.ContainerPath.Length;
          if (length == 1 && this.ContainerPath.Equals("/"))
            path = this.PathTracker.InternTail(!this.useIndexedPaths ? this.ElementPath : this.AttributePath, length);
          else if (length < (!this.useIndexedPaths ? this.ElementPath.P() : this.AttributePath.P()))
            path = this.PathTracker.InternTail(!this.useIndexedPaths ? this.ElementPath : this.AttributePath, length + 1);
        }
      }
      // Each '/' becomes columnSeparator, and so does '[' unless keepBrackets is set; '.' is
      // dropped, and so is ']' unless keepBrackets is set. With separator '_' and keepBrackets
      // off, "b/c[1]" becomes "b_c_1"; with keepBrackets on, it becomes "b_c[1]". A path left as
      // "/" yields one separator. The array is path-sized because the result is never longer.
      char[] chArray = new char[path.Length];
      int num = 0;
      for (int index = 0; index < path.Length; ++index)
      {
        char ch = path[index];
        if (ch == '/' || ch == '[' && !this.keepBrackets)
        {
          chArray[num] = this.columnSeparator;
          ++num;
        }
        else
        {
          if (ch != '.')
          {
            if (ch != ']' || this.keepBrackets)
            {
              chArray[num] = ch;
              ++num;
            }
          }
        }
      }

      return new string(chArray, 0, num);
    }

    /// <summary>
    /// Collects the current element's text into CurrentText, which EndElement reads as the value; a
    /// failure is parked instead of thrown.
    /// </summary>
    public void AppendText(string text)
    {
      if (this.PendingError != null)
        return;
      try
      {
        this.CurrentText.oS(text);
      }
      catch (Exception ex)
      {
        this.PendingError = ex;
      }
    }

    /// <summary>
    /// Handles an element start. It extends the paths, updates sibling indexes, decides whether the
    /// element opens a container, nested repeat or XML fragment, and files each attribute under a
    /// key of the form path@ plus k(index). The order of checks decides which mapping wins: column
    /// mapping, column mapping inside a nested repeat, aggregate, then generated name.
    /// </summary>
    public void StartElement(string namespaceUri, string localName, string elementLabel, bool isNil)
    {
      if (this.PendingError != null)
        return;
      this.NullFlag = isNil;
      // The arrays grow one slot early, because depth is raised and its slot is written below.
      if (this.depth == this.AttributePathLengths.Length - 1)
        this.GrowPathArrays();
      // The qualified name's prefix is kept for generated column names and fragment paths, while
      // the local name loses any prefix so that paths use local names only.
      if (this.useNamespacePrefix)
      {
        var index = elementLabel.IndexOf(':');
        if (index > 0)
          this.CurrentPrefix = StringHelper.e(elementLabel, 0, index);
        else
          this.CurrentPrefix = "";
      }
      int index1 = localName.IndexOf(':');
      if (index1 > 0)
        localName = StringHelper.Y(localName, index1 + 1);
      try
      {
        // At this point the path is still the parent's, so this marks the parent as having a child
        // element.
        if (this.skipNonLeafElements && this.generateColumns)
        {
          string label = this.PathTracker.Intern(!this.useIndexedPaths ? this.ElementPath : this.AttributePath);
          if (!this.nonLeafPaths.Contains((object) label))
            this.nonLeafPaths.Put(label, (object) "");
        }
        string str1 = "";
        if (this.hasWildcardRepeats)
          str1 = this.PathTracker.Intern(!this.useIndexedPaths ? this.ElementPath : this.AttributePath) + "/*";
        ++this.depth;
        this.ChildCount = this.ReaderCore.b();
        // Saves the path lengths for this depth before the segment is added; EndElement cuts back
        // to them.
        this.ElementPathLengths[this.depth] = this.ElementPath.P();
        this.ElementPath.oS("/").oS(localName);
        if (this.useIndexedPaths)
        {
          this.AttributePathLengths[this.depth] = this.AttributePath.P();
          this.AttributePath.oS("/").oS(localName);
        }
        if (this.hasWildcardRepeats)
        {
          this.ArrayPathLengths[this.depth] = this.ArrayPath.P();
          this.ArrayPath.oS("/").oS(localName);
        }
        if (this.inXmlFragment)
        {
          this.NestedDepths.Add((object) this.fragmentPath.P());
          this.fragmentPath.oS("/").oS((this.useNamespacePrefix && !StringUtil2.ge(this.CurrentPrefix) ? this.CurrentPrefix + ":" : "")).oS(localName);
        }
        if (this.hasAggregatePaths)
          this.aggregatePath = this.PathTracker.Intern(!this.useIndexedPaths ? this.ElementPath : this.AttributePath);
        // Sibling indexing runs only when indexed paths are on or a fragment is being captured.
        if (this.useIndexedPaths || this.inXmlFragment)
          this.UpdateIndex(localName);
        string str2 = this.PathTracker.Intern(this.ElementPath);
        // A container opens only when none is open, so repeat elements inside a container do not
        // start new records.
        if (!this.InContainer)
        {
          if (this.hasWildcardRepeats && this.wildcardRepeatPaths.Contains((object) str1))
          {
            this.WildcardPath = str1;
            this.ArrayPath.n(0);
            this.ArrayPathLengths = new int[this.AttributePathLengths.Length];
            for (int index2 = 0; index2 <= this.depth; ++index2)
              this.ArrayPathLengths[index2] = this.AttributePathLengths[index2];
            this.ArrayPath.oS(str1);
            this.ContainerPath = str2;
            this.CurrentIndex = 0;
            this.InContainer = true;
            this.repeatElementName = localName;
          }
          else
          {
            // An element counts as a repeat when its plain path, or with useIndexedPaths its
            // indexed path, is listed; AttributePath then restarts from the plain path, so indexes
            // inside the record count from this element.
            if (this.repeatPaths.Contains((object) str2) || this.useIndexedPaths && this.repeatPaths.Contains((object) this.PathTracker.Intern(this.AttributePath)))
            {
              this.InContainer = true;
              this.repeatElementName = localName;
              this.ContainerPath = str2;
              this.AttributePath.n(0);
              this.AttributePath.oS(str2);
              this.CurrentIndex = 0;
            }
          }
        }
        // Nested repeats are checked even inside a container; the row they start is gathered in
        // CurrentRepeat.
        if (this.hasNestedRepeats && this.nestedRepeatPaths.Contains((object) str2))
        {
          this.InSelection = true;
          this.SelectionPath = str2;
          this.CurrentIndex = 0;
        }
        // Fragment capture starts only inside a container and never inside another fragment; the
        // fragment path restarts at this element.
        if (this.hasXmlOutputPaths && !this.inXmlFragment && this.InContainer && (this.xmlOutputPaths.ContainsKey((object) str2) || this.xmlOutputPaths.ContainsKey((object) this.PathTracker.Intern(this.ArrayPath))))
        {
          this.inXmlFragment = true;
          this.fragmentPath.n(0);
          this.NestedDepths.Clear();
          this.NestedDepths.Add((object) this.fragmentPath.P());
          this.fragmentPath.oS("/").oS((this.useNamespacePrefix && !StringUtil2.ge(this.CurrentPrefix) ? this.CurrentPrefix + ":" : "")).oS(localName);
          // With indexed paths, UpdateIndex already ran above; otherwise it runs here so the
          // fragment root gets its sibling index.
          if (!this.useIndexedPaths)
            this.UpdateIndex(localName);
          if (this.outputMode == XmlMappingHandler.XmlBuildMode)
          {
            if (this.fragmentBuilder == null)
              this.fragmentBuilder = new XPathXmlBuilder();
            else
              this.fragmentBuilder.Reset();
            this.fragmentBuilder.SetWriteDeclaration(false);
          }
        }
        // Reset for each element, so a filter from an earlier element cannot apply to this one.
        this.attributeFilter = "";
        for (int index2 = 0; index2 < this.ChildCount; ++index2)
        {
          string s1 = (string) null;
          string key1 = (!this.useIndexedPaths ? str2 : this.PathTracker.Intern(this.AttributePath)) + "@" + this.ReaderCore.k(index2);
          string key2 = str2 + "@" + this.ReaderCore.k(index2);
          string key3 = this.hasAggregatePaths ? this.aggregatePath + "@" + this.ReaderCore.k(index2) : "";
          // Outside a container a mapped attribute goes straight to PendingValues, which reach
          // every record; inside a container its key becomes the column key.
          if (this.hasColumnXPaths && this.columnXPaths.ContainsKey((object) key1))
          {
            if (!this.InContainer)
            {
              string name = (string) this.columnXPaths.GetValue((object) key1);
              if (!this.PendingValues.ContainsKey((object) name))
              {
                this.PendingValues.Put(name, new TypedList<string>());
              }
              this.PendingValues.Get(name).Add((object) this.ReaderCore.L(index2));
              s1 = (string) null;
            }
            else
            {
              s1 = key1;
            }
          }
          else
          {
            if (this.hasColumnXPaths && this.InSelection && this.columnXPaths.ContainsKey((object) key2))
            {
              s1 = key2;
            }
            else
            {
              // The aggregate key is aggregatePath@ plus k(index), unless ge holds for that key's
              // mapping, in which case the plain path key is used. Values are joined with
              // aggregateSeparator into SkippedValues, SelectedValues or TextValues, depending on
              // where the element is, and s1 becomes null so nothing is stored per value.
              if (this.hasAggregatePaths && (this.aggregatePaths.ContainsKey((object) key3) || this.aggregatePaths.ContainsKey((object) key2) && !this.aggregateExclusions.ContainsKey((object) key2)))
              {
                s1 = key3;
                if (StringUtil2.ge((string) this.aggregatePaths.GetValue((object) key3)))
                  s1 = key2;
                if (this.InSelection)
                {
                  if (this.SkippedValues.ContainsKey((object) s1))
                  {
                    this.SkippedValues.Get(s1).oS(this.aggregateSeparator).oS(this.ReaderCore.L(index2));
                  }
                  else
                  {
                    this.SkippedValues.Put(s1, new TextBuilder(this.ReaderCore.L(index2)));
                  }
                }
                else if (this.InContainer)
                {
                  if (this.SelectedValues.ContainsKey((object) s1))
                  {
                    this.SelectedValues.Get(s1).oS(this.aggregateSeparator).oS(this.ReaderCore.L(index2));
                  }
                  else
                  {
                    this.SelectedValues.Put(s1, new TextBuilder(this.ReaderCore.L(index2)));
                  }
                }
                else if (this.TextValues.ContainsKey((object) s1))
                {
                  this.TextValues.Get(s1).oS(this.aggregateSeparator).oS(this.ReaderCore.L(index2));
                }
                else
                {
                  this.TextValues.Put(s1, new TextBuilder(this.ReaderCore.L(index2)));
                }
                s1 = (string) null;
              }
              else
              {
                // Unmapped attributes get a generated column only inside a container, named from
                // the element's relative path plus "@" and k(index), for example "b_c@" followed
                // by that text.
                if (this.generateColumns || this.inXmlFragment)
                {
                  if (this.InContainer)
                  {
                    s1 = this.BuildColumnName("/") + "@" + this.ReaderCore.k(index2);
                    if (this.useNamespacePrefix && !StringUtil2.ge(this.CurrentPrefix))
                      s1 = this.CurrentPrefix + ":" + s1;
                  }
                }
              }
            }
          }
          // Inside a fragment, in XmlBuildMode, the attribute goes to the builder under
          // fragmentPath plus "@", with the G prefix when useNamespacePrefix is set; outside a
          // fragment it is stored in the row.
          if (s1 != null)
          {
            if (this.inXmlFragment)
            {
              if (this.outputMode == XmlMappingHandler.XmlBuildMode)
              {
                string str3 = this.fragmentPath.ToString() + "@";
                if (this.useNamespacePrefix && !StringUtil2.ge(this.ReaderCore.G(index2)))
                  str3 = str3 + this.ReaderCore.G(index2) + ":" + this.ReaderCore.k(index2);
                else
                  str3 += this.ReaderCore.k(index2);
                this.AppendFragment(str3, this.ReaderCore.L(index2));
              }
            }
            else
            {
              this.AppendValue(s1, this.ReaderCore.L(index2));
            }
          }
          // The "[@...=...]" text built from k and L is kept when a column mapping uses it with
          // this element's plain or indexed path, so EndElement can look the element's text up
          // under that key.
          if (this.hasAttributeFilters)
          {
            string str3 = "[@" + this.ReaderCore.k(index2) + "=" + this.ReaderCore.L(index2) + "]";
            key1 = (!this.useIndexedPaths ? str2 : this.PathTracker.Intern(this.AttributePath)) + str3;
            key2 = str2 + str3;
            if (this.columnXPaths.ContainsKey((object) key1) || this.columnXPaths.ContainsKey((object) key2))
              this.attributeFilter = str3;
          }
        }
      }
      catch (Exception ex)
      {
        this.PendingError = ex;
      }
      this.CurrentText.n(0);
    }

    /// <summary>
    /// Handles an element end. It finds the column for the element's text, stores the text, closes
    /// a container or nested repeat whose path ends here, then checks that the tag balances and
    /// cuts the paths back. Mapping order: column mapping by key1, element mapping, aggregate,
    /// column mapping by plain path inside a nested repeat, wildcard ArrayPath mapping, attribute
    /// filter, then generated name.
    /// </summary>
    public void EndElement(string namespaceUri, string localName, string elementLabel, bool isNil)
    {
      if (this.PendingError != null)
        return;
      if (this.useIndexedPaths || this.inXmlFragment)
        --this.indexDepth;
      if (localName.IndexOf(':') > 0)
        localName = StringHelper.Y(localName, localName.IndexOf(':') + 1);
      // label is the plain path; key1 is the indexed path when useIndexedPaths is set and the
      // plain path otherwise.
      string label = this.PathTracker.Intern(this.ElementPath);
      string key1 = !this.useIndexedPaths ? label : this.PathTracker.Intern(this.AttributePath);
      string name = "";
      try
      {
        string outputColumnName = (string) null;
        if (this.hasColumnXPaths && this.columnXPaths.ContainsKey((object) key1))
        {
          // Outside a container, ResolveMapping saves the value in PendingValues and returns null,
          // so nothing is stored in the row.
          outputColumnName = this.ResolveMapping(this.columnXPaths, key1);
          // name holds the mapped column name, stored in the xml:repeatElementOrder column next to
          // the value.
          if (this.trackElementOrder)
          {
            name = (string) this.columnXPaths.GetValue((object) key1);
          }
        }
        else
        {
          if (this.hasElementXPaths && this.elementXPaths.ContainsKey((object) label))
          {
            outputColumnName = this.ResolveMapping(this.elementXPaths, label);
            if (this.trackElementOrder)
            {
              name = (string) this.elementXPaths.GetValue((object) label);
            }
          }
          else
          {
            // Aggregated text uses "[null]" for a nil element, since a joined string has no place
            // for a null.
            if (this.hasAggregatePaths && (this.aggregatePaths.ContainsKey((object) this.aggregatePath) || this.aggregatePaths.ContainsKey((object) label) && !this.aggregateExclusions.ContainsKey((object) label)))
            {
              outputColumnName = this.aggregatePath;
              if (StringUtil2.ge((string) this.aggregatePaths.GetValue((object) this.aggregatePath)))
                outputColumnName = label;
              if (this.InSelection)
              {
                if (this.SkippedValues.ContainsKey((object) outputColumnName))
                {
                  this.SkippedValues.Get(outputColumnName).oS(this.aggregateSeparator).oS(this.NullFlag ? "[null]" : this.CurrentText.ToString());
                }
                else
                {
                  this.SkippedValues.Put(outputColumnName, new TextBuilder(this.NullFlag ? "[null]" : this.CurrentText.ToString()));
                }
              }
              else if (this.InContainer)
              {
                if (this.SelectedValues.ContainsKey((object) outputColumnName))
                {
                  this.SelectedValues.Get(outputColumnName).oS(this.aggregateSeparator).oS(this.NullFlag ? "[null]" : this.CurrentText.ToString());
                }
                else
                {
                  this.SelectedValues.Put(outputColumnName, new TextBuilder(this.NullFlag ? "[null]" : this.CurrentText.ToString()));
                }
              }
              else if (this.TextValues.ContainsKey((object) outputColumnName))
              {
                this.TextValues.Get(outputColumnName).oS(this.aggregateSeparator).oS(this.NullFlag ? "[null]" : this.CurrentText.ToString());
              }
              else
              {
                this.TextValues.Put(outputColumnName, new TextBuilder(this.NullFlag ? "[null]" : this.CurrentText.ToString()));
              }
              outputColumnName = (string) null;
            } 
            else
            {
              if (this.hasColumnXPaths && this.InSelection && this.columnXPaths.ContainsKey((object) label))
              {
                outputColumnName = label;
                if (this.trackElementOrder)
                {
                  name = (string) this.columnXPaths.GetValue((object) label);
                }
              }
              else
              {
                if (this.hasColumnXPaths && this.InContainer && (!StringUtil2.ge(this.WildcardPath) && this.columnXPaths.ContainsKey((object) this.PathTracker.Intern(this.ArrayPath))))
                {
                  outputColumnName = this.PathTracker.Intern(this.ArrayPath);
                  if (this.trackElementOrder)
                  {
                    name = (string) this.columnXPaths.GetValue((object) this.PathTracker.Intern(this.ArrayPath));
                  }
                }
                else
                {
                  if (this.hasAttributeFilters && (this.columnXPaths.ContainsKey((object) (key1 + this.attributeFilter)) || this.columnXPaths.ContainsKey((object) (label + this.attributeFilter))))
                  {
                    if (this.columnXPaths.ContainsKey((object) (key1 + this.attributeFilter)))
                    {
                      outputColumnName = this.ResolveMapping(this.columnXPaths, key1 + this.attributeFilter);
                      if (this.trackElementOrder)
                      {
                        name = (string) this.columnXPaths.GetValue((object) (key1 + this.attributeFilter));
                      }
                    }
                    else
                    {
                      outputColumnName = this.ResolveMapping(this.columnXPaths, label + this.attributeFilter);
                      if (this.trackElementOrder)
                      {
                        name = (string) this.columnXPaths.GetValue((object) (label + this.attributeFilter));
                      }
                    }
                  }
                  else
                  {
                    // Generated columns need generateColumns and an open container; when
                    // skipNonLeafElements is set, elements marked as having children are skipped.
                    if (this.generateColumns && this.InContainer && !(this.skipNonLeafElements && this.nonLeafPaths.ContainsKey((object) key1)))
                    {
                      outputColumnName = this.BuildColumnName("/");
                      // When the element has text and CurrentIndex is above 0, a trailing "_" plus
                      // gN(CurrentIndex) is removed from the name.
                      if (this.CurrentText.P() > 0)
                      {
                        string str1 = "_" + StringUtil2.gN(this.CurrentIndex);
                        if (this.CurrentIndex > 0 && outputColumnName.EndsWith(str1))
                        {
                          outputColumnName = StringHelper.e(outputColumnName, 0, outputColumnName.Length - str1.Length);
                        }
                      }
                      if (this.useNamespacePrefix && !StringUtil2.ge(this.CurrentPrefix))
                        outputColumnName = this.CurrentPrefix + ":" + outputColumnName;
                      if (this.trackElementOrder)
                      {
                        name = outputColumnName;
                      }
                    }
                  }
                }
              }
            }
          }
        }
        // Inside a fragment, the element's text goes to AppendFragment, which also ends the
        // capture at the fragment root.
        if (this.inXmlFragment)
        {
          this.AppendFragment(this.fragmentPath.ToString(), this.NullFlag ? (string) null : this.CurrentText.ToString());
        }
        else
        {
          if (outputColumnName != null)
          {
            this.AppendValue(outputColumnName, this.NullFlag ? (string) null : this.CurrentText.ToString());
            if (this.trackElementOrder)
            {
              this.AppendValue("xml:repeatElementOrder", name);
            }
          }
        }
        // When the container closes, its aggregates join the record, then the record, or one
        // record per nested row, goes to Records.
        if (this.InContainer && label.Equals(this.ContainerPath))
        {
          ItemEnumerator object1 = this.SelectedValues.GetKeyReader();
          while (object1.lA())
          {
            string key2 = (string) object1.lV();
            this.AppendValue(key2, this.SelectedValues.Get(key2).ToString());
          }
          this.SelectedValues.Clear();
          this.InContainer = false;
          if (this.PendingRepeats.GetCount() > 0)
          {
            this.CurrentRecord.Resize(this.ColumnIndexes.GetCount());
            if (this.includeRepeatElementName)
            {
              this.AppendValue(this.repeatElementColumn, this.repeatElementName);
            }
            // Each nested row becomes its own record. The parent record is copied, empty cells
            // take the nested value, and where both hold a value the cell becomes a list with the
            // parent's values first. Example: parent "A" with nested "x" gives ["A", "x"]; parent
            // null with nested "x" gives "x".
            for (int index = 0; index < this.PendingRepeats.GetCount(); ++index)
            {
              ObjectList object2 = new ObjectList();
              ObjectList object3 = (ObjectList) this.PendingRepeats.Fetch(index);
              object2.AppendAll((ICollection) this.CurrentRecord);
              int num = object3.GetCount();
              // A nested row can be longer than the parent record when its columns appeared later,
              // so the copy is widened first.
              if (num > this.CurrentRecord.GetCount())
                object2.Resize(num);
              for (int index2 = 0; index2 < num; ++index2)
              {
                if (object2.Fetch(index2) == null)
                {
                  object2.SetAt(object3.Fetch(index2), index2);
                }
                else
                {
                  if (object3.Fetch(index2) != null)
                  {
                    object k = object2.Fetch(index2);
                    if (k is ObjectList)
                    {
                      // The parent's list is copied first, so one nested row's values do not reach
                      // the parent and the other rows.
                      ObjectList copy = new ObjectList();
                      copy.AppendAll((ICollection) (ObjectList) k);
                      object2.SetAt((object) copy, index2);
                      if (object3.Fetch(index2) is ObjectList)
                        copy.AppendAll((ICollection) (ObjectList) object3.Fetch(index2));
                      else
                        copy.Add((object) (string) object3.Fetch(index2));
                    }
                    else
                    {
                      ObjectList merged = new ObjectList();
                      merged.Add((object) (string) k);
                      if (object3.Fetch(index2) is ObjectList)
                        merged.AppendAll((ICollection) (ObjectList) object3.Fetch(index2));
                      else
                        merged.Add((object) (string) object3.Fetch(index2));
                      object2.SetAt((object) merged, index2);
                    }
                  }
                }
              }
              this.Records.Add((object) object2);
            }
            // A new list is made, because the merged rows already sit in Records.
            this.PendingRepeats = new ObjectList();
          }
          else
          {
            // Without nested rows the record is added only when parent rows are wanted or no
            // nested repeats exist, so otherwise a container without nested rows gives no record.
            if (this.emitParentRows || !this.hasNestedRepeats)
            {
              if (StringUtil2.ge(this.WildcardPath) || !(this.ContainerPath + "/*").Equals(this.WildcardPath))
              {
                this.CurrentRecord.Resize(this.ColumnIndexes.GetCount());
                if (this.includeRepeatElementName)
                {
                  this.AppendValue(this.repeatElementColumn, this.repeatElementName);
                }
                this.Records.Add((object) this.CurrentRecord);
              }
            }
          }
          // The page is emitted with the last record held back.
          if (this.pageSize > 0 && this.Records.GetCount() > this.pageSize)
          {
            this.EmitRecords(true);
          }
          // A fresh list is needed because Records now refers to the old one.
          this.CurrentRecord = new ObjectList();
          this.NullIndexes.Clear();
          this.hasNullIndexes = false;
          if (!StringUtil2.ge(this.WildcardPath))
            this.ContainerPath = StringHelper.e(this.WildcardPath, 0, this.WildcardPath.Length - 2);
        }
        else
        {
          // When a nested repeat closes, its aggregates are added to its row, and the row moves to
          // PendingRepeats.
          if (this.InSelection)
          {
            if (label.Equals(this.SelectionPath))
            {
              ItemEnumerator object1 = this.SkippedValues.GetKeyReader();
              while (object1.lA())
              {
                string key = (string) object1.lV();
                this.AppendValue(key, this.SkippedValues.Get(key).ToString());
              }
              this.SkippedValues.Clear();
              this.InSelection = false;
              this.SelectionPath = "";
              this.PendingRepeats.Add((object) this.CurrentRepeat);
              this.CurrentRepeat = new ObjectList();
              this.NullIndexes.Clear();
              this.hasNullIndexes = false;
            }
          }
        }
      }
      catch (Exception ex)
      {
        this.PendingError = ex;
      }
      // The part of ElementPath after this depth's saved length and slash must equal the closing
      // local name; if it does not, an unbalanced-tag error replaces any parked failure.
      if (!this.PathTracker.InternTail(this.ElementPath, this.ElementPathLengths[this.depth] + 1).Equals(localName))
      {
        this.PendingError = new ProviderException("MIRORELXmlBaseFireEndElement", "Unbalanced element tag: " + this.PathTracker.InternTail(this.ElementPath, this.ElementPathLengths[this.depth] + 1));
      }
      // Paths are cut back to the lengths saved for this depth even after a failure in the block
      // above, so depth and paths stay paired.
      this.ElementPath.n(this.ElementPathLengths[this.depth]);
      if (this.useIndexedPaths)
        this.AttributePath.n(this.AttributePathLengths[this.depth]);
      if (this.hasWildcardRepeats)
        this.ArrayPath.n(this.ArrayPathLengths[this.depth]);
      --this.depth;
      if (this.inXmlFragment)
      {
        int num = this.NestedDepths.GetCount() - 1;
        if (num >= 0)
        {
          this.fragmentPath.n(this.NestedDepths.ItemAt(num));
          this.NestedDepths.TakeAt(num);
        }
      }
      // aggregatePath again names the parent, which is now the current element.
      if (this.hasAggregatePaths)
        this.aggregatePath = this.PathTracker.Intern(!this.useIndexedPaths ? this.ElementPath : this.AttributePath);
      this.CurrentPrefix = "";
      this.NullFlag = false;
      this.CurrentText.n(0);
    }

    public void WriteAttribute(string name, string value)
    {
      if (this.PendingError != null)
        return;
      this.CurrentText.oS(value);
    }

    public void WriteComment(string text)
    {
    }

    public void WriteEntityReference(int code, string name)
    {
    }

    public void WriteDeclaration(string version, string[] attributes)
    {
    }

    public void WriteEvdeFen(string text)
    {
    }

    public void WriteDocumentType(string text)
    {
    }

    public void WriteWhitespace(string text)
    {
    }

    public void WriteProcessingInstruction(string target, string data)
    {
    }

    public void WriteEntity(string name)
    {
    }

    /// <summary>
    /// Outside a container, the element's value, or null when it is nil, is added to PendingValues
    /// under the mapped name, and null is returned so the caller stores nothing. Inside a container
    /// the key itself is returned, and BuildOutputColumns renames it later.
    /// </summary>
    private string ResolveMapping(SynchronizedHashtable mappings, string key)
    {
      if (!this.InContainer)
      {
        string name = (string) mappings.GetValue((object) key);
        if (!this.PendingValues.ContainsKey((object) name))
        {
          this.PendingValues.Put(name, new TypedList<string>());
        }
        this.PendingValues.Get(name).Add((object) (this.NullFlag ? (string) null : this.CurrentText.ToString()));
        return (string) null;
      }
      return key;
    }

    /// <summary>
    /// Values inside a nested repeat go to that repeat's row; all others go to the container's
    /// record.
    /// </summary>
    protected internal virtual void AppendValue(string columnName, string value)
    {
      if (this.InSelection)
      {
        this.StoreValue(this.CurrentRepeat, columnName, value);
      }
      else
        this.StoreValue(this.CurrentRecord, columnName, value);
    }

    /// <summary>
    /// Stores one value in a row. The position comes from ColumnIndexes, where a new column takes
    /// the next position, and the row is widened to reach it. An empty cell takes the value, a
    /// second value turns the cell into a list unless ignoreDuplicates is set, and a list cell
    /// simply grows.
    /// </summary>
    private void StoreValue(ObjectList row, string columnName, string value)
    {
      object int32_1 = this.ColumnIndexes.GetValue((object) columnName);
      int num;
      if (int32_1 == null)
      {
        num = this.ColumnIndexes.GetCount();
        this.ColumnIndexes.Put(columnName, (object) num);
      }
      else
        num = (int) int32_1;
      if (num >= row.GetCount())
      {
        row.Resize(num + 1);
      }
      object obj = row.Fetch(num);
      if (obj == null)
      {
        // A null cell may be unfilled or may hold a stored null, and NullIndexes tells the two
        // apart. A stored null followed by a value becomes [null, value], so the null is not lost:
        // a nil element and then one with text 5 give [null, "5"].
        int index = this.hasNullIndexes ? this.NullIndexes.IndexOf((object) num) : -1;
        if (index >= 0)
        {
          ObjectList object1 = new ObjectList();
          object1.Add((object) null);
          object1.Add((object) value);
          row.SetAt((object) object1, num);
          this.NullIndexes.TakeAt(index);
          if (this.NullIndexes.GetCount() != 0)
            return;
          this.hasNullIndexes = false;
        }
        else
        {
          // A null value is recorded in NullIndexes, so the next value for this cell keeps it.
          row.SetAt((object) value, num);
          if (value != null)
            return;
          this.NullIndexes.Add((object) num);
          this.hasNullIndexes = true;
        }
      }
      else
      {
        if (obj is ObjectList)
        {
          ((ObjectList) obj).Add((object) value);
        }
        else
        {
          if (this.ignoreDuplicates)
          {
            return;
          }
          ObjectList object1 = new ObjectList();
          object1.Add((object) (string) obj);
          object1.Add((object) value);
          row.SetAt((object) object1, num);
        }
      }
    }

    private void AppendFragment(string path, string value)
    {
      int int32_1 = path.IndexOf('[', 1);
      int int32_2 = path.IndexOf('/', 1);
      int int32_3 = path.IndexOf('@', 1);
      if (int32_1 > 0 && (int32_2 < 0 || int32_1 < int32_2))
      {
        if (int32_3 > 0 && int32_2 < 0)
        {
          path = StringHelper.e(path, 0, int32_1) + StringHelper.Y(path, int32_3);
        }
        else
        {
          path = StringHelper.e(path, 0, int32_1) + (int32_2 > 0 ? StringHelper.Y(path, int32_2) : "");
        }
      }
      if (this.outputMode == XmlMappingHandler.XmlBuildMode)
        this.fragmentBuilder.AddXPathWithValue(path, value);
      string key1 = this.PathTracker.Intern(this.ElementPath);
      string key2 = this.PathTracker.Intern(this.ArrayPath);
      // Only the end of the element whose own path, plain or ArrayPath, is listed in
      // xmlOutputPaths stores the result; attribute paths containing '@' and other elements return
      // here.
      if (!this.InContainer || (!this.xmlOutputPaths.ContainsKey((object) key1) && !this.xmlOutputPaths.ContainsKey((object) key2)) || int32_3 >= 0)
        return;
      // In XmlBuildMode the built fragment text is stored under the mapped column and the builder
      // is reset; capture ends in either mode.
      if (this.outputMode == XmlMappingHandler.XmlBuildMode)
      {
        if (this.xmlOutputPaths.ContainsKey((object) key1))
        {
          this.AppendValue((string) this.xmlOutputPaths.GetValue((object) key1), this.fragmentBuilder.ToString());
        }
        else
        {
          this.AppendValue((string) this.xmlOutputPaths.GetValue((object) key2), this.fragmentBuilder.ToString());
        }
        this.fragmentBuilder.Reset();
      }
      this.inXmlFragment = false;
    }

    /// <summary>
    /// Doubles all three length arrays together, so they always stay the same size. The entries up
    /// to and including depth are copied, since the entry above depth is written next.
    /// </summary>
    private void GrowPathArrays()
    {
      int num = this.AttributePathLengths.Length * 2;
      int[] numArray1 = new int[num];
      int[] numArray2 = new int[num];
      int[] numArray3 = new int[num];
      for (int index = 0; index <= this.depth; ++index)
      {
        numArray1[index] = this.AttributePathLengths[index];
        numArray2[index] = this.ElementPathLengths[index];
        numArray3[index] = this.ArrayPathLengths[index];
      }
      this.AttributePathLengths = numArray1;
      this.ElementPathLengths = numArray2;
      this.ArrayPathLengths = numArray3;
    }

    /// <summary>
    /// Both overloads forward to WriteCharacters, so the format check and error handling apply to
    /// them too.
    /// </summary>
    public void WriteBuffer(char[] buffer)
    {
      this.WriteCharacters(buffer, 0, buffer.Length);
    }

    public void WriteCharRange(char[] buffer, int offset, int count)
    {
      this.WriteCharacters(buffer, offset, count);
    }

    public void Flush()
    {
    }

    /// <summary>
    /// Forwards to Finish2, where ThrowPendingError runs first, so a parked failure stops the
    /// emitting.
    /// </summary>
    public void Finish()
    {
      this.Finish2();
    }

    public static string XmlMarker = "xml";

    public static string JsonMarker = "json";

    /// <summary>
    /// The outputMode value in which fragments are built through XPathXmlBuilder.
    /// </summary>
    private static int XmlBuildMode = 0;

    private static int TextBuildMode = 1;
  }

  #endregion

  #region XmlElementNode
  /// <summary>
  /// An XML element with a name, a text value, attribute name and value lists kept in step by
  /// index, child nodes and a parent link; it can write itself as markup.
  /// </summary>
  internal class XmlElementNode
  {
    public XmlElementNode(string name) : this(name, (string) null, (string) null, (ObjectList) null, true)
    {
    }

    public XmlElementNode(string name, string text) : this(name, text, (string) null, (ObjectList) null, true)
    {
    }

    /// <summary>
    /// When attributeName is given, text becomes that attribute's value and the element's own value
    /// is set to ""; otherwise text is the value. A null children argument is replaced by a new
    /// empty list.
    /// </summary>
    public XmlElementNode(string name, string text, string attributeName, ObjectList children, bool escape)
    {
      this.SetElementName(name);
      if (this.attributeNames == null)
      {
        this.attributeNames = new ObjectList();
        this.attributeValues = new ObjectList();
      }
      if (!StringUtil2.ge(attributeName))
      {
        this.attributeNames.Add((object) attributeName);
        this.attributeValues.Add((object) text);
        this.SetValue("");
      }
      else
        this.SetValue(text);
      this.escapeValue = escape;
      if (children == null)
      {
        this.childNodes = new ObjectList();
      }
      else
        this.childNodes = children;
    }

    public string GetElementName()
    {
      return this.elementName;
    }

    /// <summary>
    /// A name for which ge holds is refused with a ProviderException, so every node written has a
    /// name to put in its tags.
    /// </summary>
    public void SetElementName(string name)
    {
      if (StringUtil2.ge(name))
      {
        throw new ProviderException("XmlNode Error", "You must specify an element name.");
      }
      else
        this.elementName = name;
    }

    public string GetValue()
    {
      return this.value;
    }

    /// <summary>
    /// The value is passed through oo for output, except when ge holds for it.
    /// </summary>
    public string GetEscapedValue()
    {
      if (StringUtil2.ge(this.value))
        return this.value;
      else
        return StringUtil2.oo(this.value);
    }

    /// <summary>
    /// Text for which ge holds is stored as "".
    /// </summary>
    public void SetValue(string text)
    {
      if (StringUtil2.ge(text))
        this.value = "";
      else
        this.value = text;
    }

    /// <summary>
    /// Sets whether WriteNodeContent passes the value through oo.
    /// </summary>
    public void SetCompact(bool escape)
    {
      this.escapeValue = escape;
    }

    public ObjectList GetAttributeNames()
    {
      return this.attributeNames;
    }

    public void SetParent(XmlElementNode node)
    {
      this.parent = node;
    }

    public XmlElementNode GetParent()
    {
      return this.parent;
    }

    public ObjectList GetChildNodes()
    {
      return this.childNodes;
    }

    public XmlElementNode GetChild(int index)
    {
      return (XmlElementNode) this.childNodes.Fetch(index);
    }

    public void AddChild(XmlElementNode node)
    {
      this.GetChildNodes().Add((object) node);
    }

    public void ClearChildren()
    {
      this.GetChildNodes().Clear();
    }

    /// <summary>
    /// Names for which ge holds are ignored, which keeps the name and value lists the same length.
    /// </summary>
    public void AddAttribute(string name, string text)
    {
      if (!StringUtil2.ge(name))
      {
        this.attributeNames.Add((object) name);
        this.attributeValues.Add((object) text);
      }
    }

    /// <summary>
    /// Clears the node for reuse; escaping is turned off, while the one- and two-argument
    /// constructors turn it on.
    /// </summary>
    public void Reset()
    {
      this.elementName = "";
      this.value = "";
      this.attributeNames.Clear();
      this.attributeValues.Clear();
      this.parent = (XmlElementNode) null;
      this.childNodes.Clear();
      this.escapeValue = false;
    }

    public void WriteNode(string indent, TextBuilder output)
    {
      this.WriteNodeContent(indent, output, true);
    }

    /// <summary>
    /// Writes the node and its subtree. With pretty, each node starts on a new line, except at the
    /// very start of the output, and children are indented two spaces deeper; a node with children
    /// closes on its own line, while a leaf writes its value between tags on one line. Without
    /// pretty, children get no indent. The name JsonNode3.G is left out of both tags.
    /// </summary>
    public void WriteNodeContent(string indent, TextBuilder output, bool pretty)
    {
      if (pretty && output.P() > 0)
      {
        output.oS("\r\n");
      }
      output.oS(indent).oS("<");
      if (!this.GetElementName().Equals(JsonNode3.G))
        output.oS(this.GetElementName());
      int index1 = 0;
      while (index1 < this.GetAttributeNames().GetCount())
      {
        string r = (string) this.attributeNames.Fetch(index1);
        string a1 = (string) this.attributeValues.Fetch(index1);
        // Attribute values are passed through oo only when ge does not hold for them.
        if (!StringUtil2.ge(a1))
        {
          a1 = StringUtil2.oo(a1);
        }
        output.oS(" ").oS(r).oS("=");
        output.oS("\"").oS(a1).oS("\"");
        ++index1;
      }
      output.oS(">");
      if (this.GetChildNodes().GetCount() > 0)
      {
        for (int index2 = 0; index2 < this.GetChildNodes().GetCount(); ++index2)
        {
          if (!pretty)
          {
            this.GetChild(index2).WriteNodeContent("", output, pretty);
          }
          else
            this.GetChild(index2).WriteNodeContent(indent + "  ", output, pretty);
        }
        if (pretty)
          output.oS("\r\n");
        output.oS(indent).oS("</");
        if (!this.GetElementName().Equals(JsonNode3.G))
          output.oS(this.GetElementName());
        output.oS(">");
      }
      else
      {
        if (this.escapeValue)
        {
          output.oS(this.GetEscapedValue());
        }
        else
          output.oS(this.GetValue());
        output.oS("</");
        if (!this.GetElementName().Equals(JsonNode3.G))
          output.oS(this.GetElementName());
        output.oS(">");
      }
    }

    ObjectList childNodes;

    ObjectList attributeValues;

    ObjectList attributeNames;

    XmlElementNode parent;

    string value;

    bool escapeValue;

    string elementName;
  }

  #endregion
}
