/*
 * Serves query results from an in-memory list of DataRow2 rows, each cast to ODataEntryReader when
 * read. After Initialize or SetSource, BuildSlots gives every result column a ColumnSlot that
 * holds either a position in the row's value list or a key for a lookup by name, and ReadRawValue
 * uses that slot at the base class's Cursor. The Set* flags change how slot keys are built, so
 * they take effect only if set before Initialize or SetSource. SaveState and RestoreState snapshot
 * the rows and slots so that PagingResultSet can return to an earlier page.
 */
using System;
using System.Collections;

using EvdeFen.Sql;

namespace ODataProvider {
  internal sealed class ListResultSet : ResultSetBase2 {
    /// <summary>
    /// One slot per entry of Columns, in the same order. Slots are rebuilt whenever the rows
    /// change, because positions are taken from the first row.
    /// </summary>
    private ColumnSlot[] slots;
    private ItemList2<DataRow2> rows;
    /// <summary>
    /// When non-null, ReadRawValue returns null for any value equal to this object under the ==
    /// operator.
    /// </summary>
    private object suppressedValue;
    private bool bareNames;
    private bool useTableAlias;
    private bool qualifyColumns;

    internal sealed class ColumnSlot {
      /// <summary>
      /// A value of 0 or more is a position in the row's value list, -1 means read by Key, and -2
      /// marks an extension column.
      /// </summary>
      public int Index;
      public ColumnDescriptor Key;

      public ColumnSlot() {

      }
    }

    internal sealed class CursorState {
      public ItemList2<DataRow2> Rows;
      public ColumnSlot[] Slots;

      public CursorState() {

      }
    }

    public ListResultSet(IDataConnection2 connection, SqlStatement statement, ItemList2<DataRow2> rows) : base(connection, statement) {
      this.rows = rows;
      bareNames = false;
      useTableAlias = true;
      qualifyColumns = false;
    }

    public override void Initialize(KeyValueMap<string, ColumnSet> columnSets) {
      base.Initialize(columnSets);
      BuildSlots();
    }

    internal override void SetSource(object source) {
      rows = (ItemList2<DataRow2>)source;
      slots = null;
      BuildSlots();
      // Moves the cursor to before the first row of the new list, so the next Next lands on row 0.
      Absolute(-1);
    }

    public void SetSuppressedValue(object value) {
      suppressedValue = value;
    }

    public void SetQualifyColumns(bool value) {
      qualifyColumns = value;
    }

    public void SetBareNames(bool value) {
      bareNames = value;
    }

    public void SetUseTableAlias(bool value) {
      useTableAlias = value;
    }

    public override int GetRowCount() {
      if (rows == null) {
        return 0;
      }
      return rows.Ux();
    }

    public override object SaveState() {
      CursorState state = new CursorState();
      state.Slots = slots;
      state.Rows = rows;
      return state;
    }

    public override void RestoreState(object state) {
      CursorState saved = (CursorState)state;
      slots = saved.Slots;
      rows = saved.Rows;
      // The base call then sets Cursor back to -1 and drops binary state, so the caller must move
      // the cursor again.
      base.RestoreState(state);
    }

    public override bool Previous() {
      if (rows == null) {
        return false;
      }
      return base.Previous();
    }

    public override bool Next() {
      if (rows == null) {
        return false;
      }
      return base.Next();
    }

    public override void Close() {
      if (!U) {
        slots = null;
        rows = null;
        base.Close();
      }
    }

    protected internal override string ReadRawValue(int column) {
      ColumnSlot slot = slots[column];
      int index = slot.Index;
      string value = null;
      DataRow2 row = rows.VI(Cursor);
      if (row == null) {
        return null;
      }
      // An Index of 0 or more reads by position and yields null if the row's list is too short.
      // Any negative Index, including -2, falls to the keyed lookup, which is skipped when
      // row.px() holds.
      if (index > -1) {
        ArrayList values = ((ODataEntryReader)row).pp();
        if (values.Count > index) { 
          value = (string)values[index];
        }
      }
      else if (!row.px()) {
        value = ((ODataEntryReader)row).K().nF(slot.Key, true);
      }
      if (suppressedValue != null && suppressedValue == value) {
        return null;
      }
      return value;
    }

    private void BuildSlots() {
      Hashtable indexes = null;
      // Positions are read only from the first row's pk() table, and only when its px() holds.
      // They are then applied to every row.
      if (rows != null && rows.Ux() > 0 && ((ODataEntryReader)rows.VI(0)).px()) {
        indexes = ((ODataEntryReader)rows.VI(0)).pk();
      }
      if (Columns == null) {
        slots = new ColumnSlot[0];
        return;
      }
      slots = new ColumnSlot[Columns.Size()];
      for (int i = 0; i < Columns.Size(); ++i) {
        ColumnSlot slot = new ColumnSlot();
        SqlColumnMeta meta = Columns.Get(i).GetMetadata();
        if (!StringUtil.Nm(meta.ExtensionType)) {
          slot.Index = -2;
          slot.Key = KeyFactory.ry(meta.OriginalName);
        }
        else if (indexes != null && meta.OriginalName != null) {
          string key;
          object index;
          // Keys are lowercased. With qualifyColumns on and bareNames off they take the form
          // table.column: alias O and column Name give o.name. Otherwise the key is just name. A
          // miss retries with the unlowered OriginalName.
          if (!bareNames && qualifyColumns) {
            string tableName = (useTableAlias ? meta.GetInfo().GetTableAlias() : meta.GetInfo().GetTableName());
            if (StringUtil.Nm(tableName)) {
              key = meta.OriginalName.ToLower();
            }
            else {
              key = (tableName + "." + meta.OriginalName).ToLower();
            }
          }
          else {
            key = meta.OriginalName.ToLower();
          }
          index = null;
          if (indexes.ContainsKey(key)) {
            index = indexes[key];
          }
          else if (indexes.ContainsKey(meta.OriginalName)) {
            index = indexes[meta.OriginalName];
          }
          if (index != null) {
            slot.Index = (int)index;
          }
          else {
            slot.Index = -1;
          }
        }
        else {
          slot.Index = -1;
          string name;
          // This branch ignores bareNames and useTableAlias and always uses the table name,
          // falling back to Table's name.
          if (qualifyColumns) {
            string tableName = meta.GetInfo().GetTableName();
            if (tableName == null && Table != null) {
              tableName = Table.GetName();
            }
            name = tableName + "." + meta.OriginalName;
          }
          else {
            name = meta.OriginalName;
          }
          if (name != null) {
            name = StringUtil.Nr(name, true);
            if (meta != null) {
              // If no key can be made from the name, OriginalName on the shared column metadata is
              // rewritten with StringUtil.Ny, and the key is rebuilt from it without a table
              // prefix.
              if ((slot.Key = KeyFactory.ry(name)) == null) {
                meta.OriginalName = StringUtil.Ny(meta.OriginalName);
                slot.Key = KeyFactory.ry(meta.OriginalName);
              }
            }
          }
        }
        slots[i] = slot;
      }
    }

  }

}
