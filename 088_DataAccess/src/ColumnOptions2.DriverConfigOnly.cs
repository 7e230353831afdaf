namespace DataAccess
{
	partial class ColumnOptions2
	{
		// SetDriverConfigOnly/GetDriverConfigOnly: ConnectionPool sets the connection settings' one boolean from its "DriverConfigOnly" setting
		// and copies it from a stale connection to its replacement; ColumnOptions2 holds that one unnamed boolean (SetFlag/GetFlag).
		public void SetDriverConfigOnly(bool value) { SetFlag(value); }

		public bool GetDriverConfigOnly() { return GetFlag(); }
	}
}
