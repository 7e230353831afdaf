namespace ODataProvider {
	//
	// Unsorted term used for comparison values; nested placeholders are added as single items.
	//
		internal class PlaceholderTerm :ExpandableTerm 	{ 

		/// <summary>
		/// Always unsorted with default weights, so Sort never adds a row-count tie-break.
		/// </summary>
		public PlaceholderTerm() :base(true,"",null,null,null)  { }

		public override int Sort(IRecordList o, IQueryContext wars) {
			return CompareTo(o,wars);
		}
		protected override int CompareHash(IRowValue o) {
			// Zero skips the hash shortcut in CompareTo, so columns are always compared.
			return 0;
		}
		public override void AddValue(IRowValue t) {
			if( t is PlaceholderTerm) {
				// Nested placeholders go through Add, not AddValue, so they never count as
				// cursors.
				Add(t);
				return;
			}
			base.AddValue(t);
		}
	}
}
