/*
 * Gives a composite term equality and hashing that follow its stored query context, and sends
 * level changes to the parent when there is one.
 */
using System;
using EvdeFen.Sql;
namespace ODataProvider {
	internal class RowValueTerm : CompositeTerm {
		private IQueryContext wars;

		public override void SetLevel(int s)  {
			if(GetParent()!=null)
				GetParent().SetLevel(s);
			else
				base.SetLevel(s);
		}



        public RowValueTerm(string s, IRowNode b, IQueryContext exrc) : base(s, b)
        {
            wars = exrc;
        }
        public RowValueTerm(IQueryContext prev) : this("", null, prev) { }



        public static string RowValueTag = "ROWVALUE";

        public override bool Equals(object o) {
			return CompareTo((IRowValue) o,wars) == 0;
		}

		public  override int GetHashCode() {
            // Outside a correlated context the base hash is used. Inside one, child values are
            // folded as 31 * hash + value hash, with strings lowercased so that values differing
            // only in case hash alike.
            if (!wars.IsCorrelated())
            {
                return base.GetHashCode();
            }
			int dli =1;
			using (ItemEnumerator<IRowValue> q=A()) {
				while(q.MoveNext()) {
					IRowValue sc = q.get_Current();
					if(sc != null) {
						object pp = sc.GetValue();	
						if(pp is string) {
							pp = ((string)pp).ToLower();
						}
						dli = 31 * dli + (pp == null ? 0 : pp.GetHashCode());
					}
				}
			}
			return dli;
		}
	}
}
