/*
 * Produces a forward-only result set that pairs each row of a source result set with every
 * combination of values from a set of cursors. Next loads a source row through NextSourceRow, and
 * Advance then moves cursors between the pending and active ItemStacks, advancing with IsQuoted
 * and rewinding a spent cursor with SetIndented(false). Values come from the source through an
 * accessor, or as cursor text converted to the column's type.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
  internal sealed class CrossApplyResultSet : PagedResultSetBase {
    private IResultSet source;

    private IValueFormatter[] accessors;

    private ISqlRenderer[] cursors;

    /// <summary>
    /// True only before the first Next, so that call loads a source row.
    /// </summary>
    private bool needsSourceRow;

    private ItemStack<ISqlRenderer> pending;

    private ItemStack<ISqlRenderer> active;

    private int rowIndex;

    private bool convertDateTimeToGmt;

    public CrossApplyResultSet(IResultSet source, IDataContext context, IValueFormatter[] accessors, ISqlRenderer[] cursors) : base(context, null) {
      this.source = source;
      this.accessors = accessors;
      this.cursors = cursors;
      needsSourceRow = true;
      pending = new ItemStack<ISqlRenderer>();
      active = new ItemStack<ISqlRenderer>();
      rowIndex = -1;
      columns = BuildColumnInfos();
      BuildConverters();
      convertDateTimeToGmt = context.GetBoolOption("convertdatetimetogmt", false);
    }

    public override bool Previous() {
      return false;
    }

    public override bool Next() {
      if (needsSourceRow && !NextSourceRow()) {
        return false;
      }

      bool found = Advance();
      // A source row for which Advance finds no combination is skipped; the loop ends when the
      // source has no more rows.
      while (!found) {
        if (!NextSourceRow()) {
          break;
        }
        found = Advance();
      }
      if (found) {
        rowIndex++;
      }
      return found;
    }

    public override bool Absolute(int row) {
      return false;
    }

    public override void Close() {
      if (!base.isClosed) {
        source.Close();
        base.Close();
      }
    }

    public override int GetRow() {
      return rowIndex;
    }

    public override int GetRowsAffected() {
      return source.GetRowsAffected();
    }

    public override void AddNextPageWatcher(INextPageWatcher watcher) {
      source.AddNextPageWatcher(watcher);
    }

    public override object GetValue(int index) {
      return GetValue(index, -99);
    }

    public override object GetValue(int index, int dataType) {
      return GetConvertedValue(index, dataType);
    }

    /// <summary>
    /// -99 means no type was asked for, so the column's own type is used; an index outside the
    /// accessors gives null.
    /// </summary>
    private object GetConvertedValue(int index, int requestedType) {
      if (index < 0 || index >= accessors.Length) {
        return null;
      }

      int dataType;
      if (requestedType == -99) {
        dataType = 16;
      }
      else {
        dataType = requestedType;
      }

      int scale = 0;
      if (index > -1 && columns != null) {
        ColumnInfo column = columns[index];
        if (requestedType == -99) {
          dataType = column.GetDataType();
        }
        // Only type codes 7, 8 and 15 pass the column scale to the converter; otherwise scale
        // stays 0.
        switch (dataType) {
          case 7:
          case 8:
          case 15:
            scale = column.GetScale();
            break;
        }
      }

      IValueFormatter accessor = accessors[index];
      if (accessor.HasValue()) {
        return accessor.ReadValue(source, dataType);
      }

      string text = accessor.ReadName(source);
      if (dataType == -99) {
        dataType = columns[index].GetDataType();
      }
      try {
        return converters[index].p.v(text, dataType, scale, convertDateTimeToGmt);
      } catch (Exception ex) when (IsColumnSelected(dataType)) {
        if (connection != null) {
          ILogger logger = connection.GetLogger();
          if (!(logger is null)) {
            logger.Log(0, "", ProviderException2.GetExceptionMessage(ex));
          }
        }
        return null;
      }
    }

    private ColumnInfo[] BuildColumnInfos() {
      ColumnInfo[] result = new ColumnInfo[accessors.Length];
      for (var i = 0; i < result.Length; i++) {
        result[i] = accessors[i].GetColumn();
      }
      return result;
    }

    /// <summary>
    /// Takes cursors from active until one still advances, which goes back to active; each spent
    /// one is rewound without reloading and moved to pending.
    /// </summary>
    private bool ResumeActive() {
      while (!active.b()) {
        ISqlRenderer cursor = active.m();
        if (cursor.IsQuoted()) {
          active.f(cursor);
          return true;
        }

        cursor.SetIndented(false);
        pending.f(cursor);
      }
      return false;
    }

    /// <summary>
    /// True only once every cursor stands on a value; a pending cursor that cannot advance forces
    /// an earlier active one forward first.
    /// </summary>
    private bool Advance() {
      if (pending.b() && !ResumeActive()) {
        return false;
      }

      while (pending.i() > 0) {
        ISqlRenderer cursor = pending.m();
        if (!cursor.IsQuoted()) {
          cursor.SetIndented(false);
          pending.f(cursor);
          if (!ResumeActive()) {
            return false;
          }
          continue;
        }

        active.f(cursor);
      }
      return true;
    }

    /// <summary>
    /// Cursors are reset with SetIndented(true) even when the source has no row, so the next Next
    /// starts them over.
    /// </summary>
    private bool NextSourceRow() {
      needsSourceRow = false;
      bool hasRow = source.Next();
      pending.v();
      active.v();
      for (var i = cursors.Length - 1; i >= 0; i--) {
        cursors[i].SetIndented(true);
        pending.f(cursors[i]);
      }
      return hasRow;
    }
  }
}
