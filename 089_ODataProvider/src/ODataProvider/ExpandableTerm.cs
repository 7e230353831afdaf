/*
 * Adds cursor tracking to the composite term. AddValue records whether any child is a cursor and
 * keeps the largest cursor position as the expansion depth. Expand is called first with true to
 * restart and then with false to step, returning one row group per position until that depth is
 * reached. PrepareScope removes from a row set any group that holds an exhausted cursor.
 */
using ODataProvider;
namespace ODataProvider {
	//
	// Composite term whose children may be multi-row cursors.  Expand steps through
	// the cursor positions and builds one row for each of them.
	//

	internal class ExpandableTerm : CompositeTerm , RowKeyGroup{

		private int maxDepth = 0;
		private bool hasCursor = false;

		private  int  position;
		protected ExpandableTerm (string l,IRowNode p) : base(l,p) {
		}

		public ExpandableTerm (bool ns, string c, IRowNode w,int[] r, int[]o) :
            base(c, w, ns, r, o)
        {
		}

		public override void AddValue(IRowValue  i) {
			base.AddValue(i);
			if(i is IRowCursor) {
				hasCursor =true;
				int depth = ((IRowCursor)i).GetPosition();
				if (maxDepth< depth) { maxDepth = depth;}
			}
		}

		public  override void SetJoin(IJoinNode s, IJoinNode p) {
			base.SetJoin(s,p);
			hasCursor=hasCursor||p is WindowFunction;
		}
		public override  bool HasChildren () {
			return hasCursor;
		}
		public override bool HasParent() {
			return false;
		}

		public RowKeyGroup Expand(bool p) {
			if( !HasChildren() ) {
				if(p)
					return this;
				return null;
			}
			if (p)
				position =0;
			// Once position reaches maxDepth, expansion ends; with maxDepth 0, even the restarting
			// call returns null.
			if (position >= maxDepth) {
				return null;
			}
		
			bool multiLayer = maxDepth > 1;
			// When the depth is above one, each step refills a separate new term with cursor
			// values skipped to the current position; otherwise this term itself is returned.
			ExpandableTerm target = multiLayer ? CompositeTerm.CreateTerm(GetOrdered(),GetText(),GetParent(),GetWeights(),GetNullWeights()) : this;
			ExpandableTerm ex;
			do { 
				ex = target;
				if( multiLayer )
					ex.Clear();
				using(ItemEnumerator<IRowValue> qe = A()) {
					while(qe.MoveNext()) {
						IRowValue c = qe.get_Current();
						IRowValue sh = c;
						if(c is IRowCursor) {
							IRowCursor ss = (IRowCursor) c;
							sh = ss.Skip(position);
							// A cursor at its end voids this step, and the loop moves on to the
							// next position.
							if(ss.IsAtEnd()) {
								ex = null;
								break;
							}
						}
						if( multiLayer )
							ex.AddValue(sh);
					}
				}

				position++;
			} while(position < maxDepth && ex == null);
			return ex;
		}

		public override void PrepareScope(RowSet v ) {
			if(v!=null) {
				if(HasChildren()) {
					foreach(RowKeyGroup group in v.Uh()) {
						foreach(IRowValue o in group) {
							if(o is IRowCursor) {
								if(((IRowCursor)o).IsAtEnd()) {
									v.VL(group).UY();
									break;
								}
							}
						}
					}
				}
			}
		}
	}
}
