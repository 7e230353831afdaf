namespace OAuthClient
{
	/// <summary>
	/// The sizes and precisions of the driver's column types (its subclass is ColumnSizeRules; the
	/// twins' DataTypeDescriptor in 087/088 does the same): the connection's configured sizes, -1 when not set (date, time,
	/// datetime, binary default and maximum), the key column limit, and the type rules that the subclass gives.
	/// d is the rules without a connection.
	/// </summary>
	internal abstract partial class ColumnSizeBase
	{
		protected internal static ColumnSizeBase d;

		/// <summary>The configured sizes: date (ivv), time (a), datetime (ivu), binary default (ivs) and maximum (O); -1 when not set.</summary>
		protected internal int ivv = -1;
		protected internal int a = -1;
		protected internal int ivu = -1;
		protected internal int ivs = -1;
		protected internal int O = -1;
		private int maxKeyColumnSize = -1;

		protected internal ColumnSizeBase(IConnection connection)
		{
			if (connection != null)
			{
				this.ivv = connection.GetIntProperty("datecolumnsize", -1);
				this.a = connection.GetIntProperty("timecolumnsize", -1);
				this.ivu = connection.GetIntProperty("datetimecolumnsize", -1);
				this.O = connection.GetIntProperty("maxbinarysize", -1);
				this.ivs = connection.GetIntProperty("defaultbinarysize", -1);
				// The default binary size never exceeds the maximum.
				if (this.O != -1 && this.O < this.ivs)
				{
					this.ivs = this.O;
				}
				this.maxKeyColumnSize = connection.GetIntProperty("MaxKeyColumnSize", -1);
			}
		}

		/// <summary>The size of a key column: the configured limit, else 255.</summary>
		protected internal int c()
		{
			return this.maxKeyColumnSize != -1 ? this.maxKeyColumnSize : 255;
		}

		/// <summary>The column size of a type, from the size given (-1: none); limit caps a key column.</summary>
		public abstract int GetColumnSize(int type, int size, bool limit);

		protected internal abstract int GetDefaultSize(int type);

		protected internal abstract int GetDefaultPrecision(int type);
	}
}
