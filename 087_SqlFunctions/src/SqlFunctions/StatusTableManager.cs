namespace SqlFunctions {
  using System;
  using EvdeFen.Sql;

  /// <summary>
  /// Keeps the status table in the destination database at the current layout, moving an older
  /// layout aside to the backup table and carrying each job's row over on first use.
  /// </summary>
  internal class StatusTableManager {

    static string STATUS_TABLE = "EVDEFEN_SYNC_STATUS";
    static string STATUS_TABLE_BACKUP = "EVDEFEN_SYNC_STATUS_BACKUP";

    /// <summary>
    /// Order matters: GetTypeHandler returns the first entry whose columns match, and
    /// GetCurrentVersion treats entry 0 as the current layout, so a new layout must be put first.
    /// </summary>
    static StatusTableVersion[] TYPES = new StatusTableVersion[] { new StatusTableV4(), new StatusTableV3(), new StatusTableV2(), new StatusTableV1() };

    private ProviderConnection2 License;
    private IDataAccess Dest;
    private SqlTable TableRecent;
    private SqlTable TableBackup;
    private ReplicationOptions ProjectConfig;

    public StatusTableManager(ProviderConnection2 l, IDataAccess d, ReplicationOptions pjc) {
      this.License = l;
      this.ProjectConfig = pjc;
      this.Dest = d;
      String catalog = this.License.GetCacheCatalog();
      String schema = this.License.GetCacheSchema();
      this.TableRecent = new SqlTable(catalog, schema, STATUS_TABLE);
      this.TableBackup = new SqlTable(catalog, schema, STATUS_TABLE_BACKUP);
    }

    /// <summary>
    /// Returns 1 when a row was found in the backup table and copied into the current table,
    /// otherwise 0.
    /// </summary>
    public int UpdateStatus(SqlReplicateStatement s, String src, String dest) {
      int c = 0;

      // Null here means the status table is missing, its columns could not be read, or it matches
      // no known layout.
      StatusTableVersion ch_status = GetTypeHandler(TableRecent);
      if (ch_status == null) {
        StatusTableVersion ch_bkup = GetTypeHandler(TableBackup);
        if (ch_bkup != null) {
          StatusRow row;
          try {
            row = ch_bkup.FindRow(s, src, dest);
          }
          catch (Exception e) {
            // Unable to query the old table.
            throw new Exception("Unable to query the status table.", e);
          }
          if (row != null) {
            try {
              // ch_status is null on this path, so UpdateStatusTable creates the current table
              // before inserting.
              c += UpdateStatusTable(ch_status, row, s, src, dest);
            }
            catch (Exception e) {
              // Unable to write to the table.
              throw new Exception("Unable to update the 'EVDEFEN_SYNC_STATUS' table.", e);
            }
          }
        }
      }
      else if (ch_status.IsLatestVersion()) {
        // The current table already exists; a row is copied only while a backup table is still
        // present to supply one.
        StatusTableVersion ch_bkup2 = GetTypeHandler(TableBackup);
        if (ch_bkup2 != null) {
          StatusRow row;
          try {
            row = ch_bkup2.FindRow(s, src, dest);
          }
          catch (Exception e) {
            // Unable to query the old table.
            throw new Exception("Unable to query the status table.", e);
          }
          if (row != null) {
            try {
              c += UpdateStatusTable(ch_status, row, s, src, dest);
            }
            catch (Exception e) {
              // Unable to write to the table.
              throw new Exception("Unable to update the 'EVDEFEN_SYNC_STATUS' table.", e);
            }
          }
        }
      }
      else {
        // 0) Drop the old backup table.
        StatusTableVersion ch_bkup2 = GetTypeHandler(TableBackup);
        if (ch_bkup2 != null) {
          // Only one backup is kept, so an older backup is dropped to free the name before the
          // rename.
          ch_bkup2.DropTable();
          ch_bkup2 = null;
        }
        // 1) Move the outdated table to the backup table.
        try {
          ch_bkup2 = UpgradeTable(ch_status);
          // Cleared so that UpdateStatusTable creates a fresh current table, since the old one was
          // renamed away.
          ch_status = null;
        }
        catch (Exception e) {
          throw new Exception("Failed to backup the old status row.", e);
        }

        // 2) Continue with the method.
        StatusRow row;
        try {
          row = ch_bkup2.FindRow(s, src, dest);
        }
        catch (Exception e) {
          // Unable to query the old table.
          throw new Exception("Unable to query the status table.", e);
        }
        if (row != null) {
          try {
            c += UpdateStatusTable(ch_status, row, s, src, dest);
          }
          catch (Exception e) {
            // Unable to write to the table.
            throw new Exception("Unable to update the 'EVDEFEN_SYNC_STATUS' table.", e);
          }
        }
      }

      return c;
    }

    /// <summary>
    /// True only when a status table exists under a known but outdated layout; a missing or
    /// unrecognised table gives false.
    /// </summary>
    public Boolean NeedsUpgrade() {
      StatusTableVersion h = GetTypeHandler(TableRecent);
      return h != null && !h.IsLatestVersion();
    }

    internal static StatusTableVersion GetCurrentVersion() {
      return TYPES[0];
    }

    /// <summary>
    /// Any failure to read the columns is treated as "no table" rather than raised.
    /// </summary>
    private StatusTableVersion GetTypeHandler(SqlTable table) {

      ColumnInfo[] cols;
      try {
        cols = this.Dest.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
      }
      catch (Exception) {
        return null;
      }

      foreach (StatusTableVersion ch in TYPES) {
        if (ch.MatchesColumns(cols)) {
          // Returns a new handler bound to this table; the shared entries in TYPES are used only
          // as templates.
          return ch.CreateVersion(License, Dest, table, ProjectConfig);
        }
      }
      return null;
    }

    /// <summary>
    /// A null handler means the current table is missing: it is created and the row inserted.
    /// Otherwise the row is updated when its key is found, and inserted when not.
    /// </summary>
    private int UpdateStatusTable(StatusTableVersion handlerLatest, StatusRow row, SqlReplicateStatement s, String src, String dest) {

      if (handlerLatest == null) {
        // The new table does not exists: this is probably the first time
        // after an upgrade.

        // Create the table and insert the row.
        handlerLatest = GetCurrentVersion().CreateVersion(License, Dest, TableRecent, ProjectConfig);

        handlerLatest.CreateTable();
        handlerLatest.InsertRow(row);
      }
      else { // Target Table exists.

        if (handlerLatest.IsLatestVersion()) {
          // The new version table exists.
          // Overrite status row with new status values (no replaces of other
          // warning or metric information).
          if (handlerLatest.FindRow(s, src, dest) != null)
            handlerLatest.UpdateRow(row);
          else
            handlerLatest.InsertRow(row);
        }
        else {
          // Shouldn't happen...
          throw new Exception("Internal error: The 'EVDEFEN_SYNC_STATUS' table is not the latest version.");
        }
      }

      return 1; // one row updated.
    }

    /// <summary>
    /// Renames the status table to the backup name and returns a handler for the same layout at its
    /// new location.
    /// </summary>
    private StatusTableVersion UpgradeTable(StatusTableVersion ch) {

      if (ch == null)
        throw new Exception("Internal error: The 'EVDEFEN_SYNC_STATUS' table does not exist.");

      if (ch.IsLatestVersion())
        throw new Exception("Internal error: The 'EVDEFEN_SYNC_STATUS' table is already the latest version.");

      // Rename the current table to the backup table.
      TableOperations2.RenameTable(Dest, TableRecent, TableBackup);

      // Create a new handle for the released backup table.
      return ch.CreateVersion(License, Dest, TableBackup, ProjectConfig);
    }
  }
}
