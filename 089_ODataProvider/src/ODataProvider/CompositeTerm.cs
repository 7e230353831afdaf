/*
 * Represents an ordered list of child values that acts both as a tree node and as a row value.
 * Each instance takes a sequential id from a static counter and passes it to the base list. Bind
 * pads the sort weight arrays to the child count and binds every child, which Sort relies on when
 * it indexes weights per column. FindRow and EvaluateEach build a fresh ExpandableTerm through
 * CreateEmpty, with this term's name and weights, and fill it with one result per child.
 * Selection, expansion and similar tree-state queries go to the parent and report false when there
 * is none.
 */
using System;
using EvdeFen.Sql;
using System.Collections.Generic;
using System.Collections;
namespace ODataProvider {
	//
	// A term made of an ordered list of child values, with per-column sort
	// direction weights and null-ordering weights.
	//
	internal abstract class  CompositeTerm :ExpressionList, IJoinNode, IRowNode, IValueSink, IRowValue, IRecordList, IList<IRowValue> {
        /// <summary>
        /// Shared counter with no locking; each constructor call takes its current value and then
        /// increments it.
        /// </summary>
        private static int  nextId;

        public IRowNode GetParent() {
			return parent;
		}
		protected int[] GetWeights() {
			return weights;
		}
		protected int[] GetNullWeights() {
			return nullWeights;
		}
		private IRowNode parent;
		/// <summary>
		/// GetOrdered returns this flag and SetReadOnly assigns it; when it is false, Sort breaks
		/// column ties by row count.
		/// </summary>
		private bool unsorted;		// Unsorted
		private string name;
		/// <summary>
		/// Per-column multipliers for non-zero comparison results in Sort; they may be null or
		/// short until Bind pads them.
		/// </summary>
		private int[]	weights;
		private int[] nullWeights;

		public static ExpandableTerm CreateTerm(bool p,string name, IRowNode parent, int[] ro, int[] os) {
			return new ExpandableTerm(p,name, parent, ro, os);
		}

		public void SetReadOnly(bool p) {
		unsorted = p;
		}

		protected CompositeTerm (string s,IRowNode p,bool ns, int[] ro, int[] os) :base(nextId++) {
			parent =p;
			this.unsorted=ns;
			this.name=s;
			this.weights = ro;
			this.nullWeights = os;
		}
	
		protected CompositeTerm (string s,IRowNode p):this(s,p,false,null,null) {}

		protected CompositeTerm (string s,IRowNode p,bool ns):this(s,p,ns,null,null) {}
		//
		// Generate an array large enough for all children, padding missing entries with 1.
		//
		private int[] PadWeights(int[] o) {
			// Example: with three children and o = {-1}, the result is {-1, 1, 1}, and a null o
			// gives {1, 1, 1}. An array at least as long as the child count comes back unchanged,
			// even if it is longer.
			if( o == null || o.Length < Ux()) {
				int[] sor = new int[Ux()];
				int i = 0;
				if( o !=null) {
					for( i=0;i<o.Length;i++)
					{
						sor[i] =o[i];
					}
				}
				for( ;i<sor.Length;)
				{
					sor[i++]=1;
				}
				return sor;
			}
			return o;
		}

		protected bool GetOrdered() {
			return unsorted;
		}

		/// <summary>
		/// Offers the value to each child in order and stops at the first one that accepts it; a
		/// null value is rejected before any child is asked.
		/// </summary>
		public bool TryWriteValue(object o) {
			if (o == null)
				return false;
			using (ItemEnumerator<IJoinNode> itr =this.GetChildren().A()) {
			   while(itr.MoveNext()) {
				  if(((IValueSink)itr.get_Current()).TryWriteValue(o)) {
					  return true;
				  }
			   }
			   return false;
			}
		 }
		//
		// Container object is not a literal object
		//
		public void WriteValue(object p) {}

		/// <summary>
		/// Returns true if any of the given values can be written to one of the children.
		/// </summary>
		public bool TryWriteValues(ItemList2<object> o) {
			if (o == null)
				return false;
			using(ItemEnumerator<object> i=o.A()) {
				while(i.MoveNext()) {
					object set = i.get_Current();
					if(TryWriteValue(set))
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Create a new empty instance with the same name and weights.
		/// </summary>
		/// <param name="ns">Unsorted if true</param>
		/// <returns></returns>
		public virtual IRecordList CreateEmpty(bool ns) {
			return  CreateTerm(ns,name, null,weights,nullWeights); 
		}
		/// <summary>
		/// Replaces the first child that is reference-identical to o with p, at the same index; if
		/// no child matches, nothing changes. A null o appends p instead.
		/// </summary>
		public virtual void SetJoin(IJoinNode o,IJoinNode p) {
			if ( o != null ) {
				int id = 0;
				using(ItemEnumerator<IRowValue> wI=A()) {
					while(wI.MoveNext()) {
						if(((object) wI.get_Current() ==(object) o)) {
							Remove(o);
							N(id,(IRowValue)p);
							break;
						}
						id++;
					}
				}
			}
			else
			{
				Add(p);
			}
		}
		/// <summary>
		/// True when every child is a leaf, which includes having no children.
		/// </summary>
		public  bool IsLeaf () {
			using(ItemEnumerator<IRowValue> x=A()) {
			 while(x.MoveNext())
			 {
			 	if(!((IRowNode) x.get_Current()).IsLeaf()) return false;
			 }
			}
			return true;
		}

		public virtual bool IsRoot() {
			return false;
		}
		public virtual bool IsEmpty() {
			return false;
		}

		public bool IsVisible() {
			return false;
		}

		public bool IsEnabled() {
			return false;
		}

		public bool IsSelected() {
			return GetParent()!=null && GetParent().IsSelected();
		}
		public bool IsExpanded() {
			return GetParent()!=null && GetParent().IsExpanded();
		}
		public virtual bool HasChildren() {
			return GetParent() != null && GetParent().HasChildren();
		}
		public virtual bool HasParent() {
			return GetParent() != null && GetParent().HasParent();
		}
		public virtual void SetState(RowSet v) {
		}

		public virtual void Bind(IQueryContext pm) {
			// Padding here is what lets Sort read weights[i] and nullWeights[i] for every column
			// without going out of bounds.
			weights = PadWeights(weights);
			nullWeights = PadWeights(nullWeights);
			using (ItemEnumerator<IRowValue> wI=A()) {
				while(wI.MoveNext())
				{
					((IJoinNode) wI.get_Current()).Bind(pm);
				}
			}
		}

		/// <summary>
		/// The new result is ordered or not to match this term, whereas EvaluateEach always passes
		/// false to CreateEmpty.
		/// </summary>
		public virtual IRowValue FindRow(IRowCollection p) {
			IRecordList f =CreateEmpty(GetOrdered());
			using(ItemEnumerator<IRowValue> wI = A()) {
				while(wI.MoveNext())
				{
					IRowValue childVal = ((IRowNode)(IJoinNode) wI.get_Current()).FindRow(p);
					f.AddValue(childVal);
				}
			}
			return f;
		}

		public virtual IRowValue GetRow(IRowCollection p) {
			return this;
		}
		//
		// Evaluate each child in the context of the given rows
		//
		public IRowValue EvaluateEach(IRowCollection p) {
			IRecordList f = CreateEmpty(false);
			using (ItemEnumerator<IRowValue> wI=A()) {
				while(wI.MoveNext()) {
					IRowValue pl = wI.get_Current();
					f.AddValue(((IJoinNode)pl).GetRow(p));
				}
			}
			return f;
		}

		public void SetValue(object p) {}

		public void SetRawValue(object p) {}

		/// <summary>
		/// True when every child is null, which includes having no children.
		/// </summary>
		public bool IsNull() {
			using(ItemEnumerator<IRowValue> i=A()) {
				while(i.MoveNext()) {
					IRowValue vv = i.get_Current();
					if(!vv.IsNull()) return false;
				}
			}
			return true;
		}
		protected virtual int CompareHash(IRowValue o) {
			return GetHashCode()-o.GetHashCode();
		}

		//
		// Return negative value if this object orders before the comparison object,
		// positive value if it orders after it,
		// return 0 if the column values are the same
		//

		public virtual int CompareTo(IRowValue o,IQueryContext g) {
			if (o == null)
				return int.MaxValue;
			if(this == o)
				return 0;

            // Outside a correlated context the hash difference decides first, so terms with equal
            // columns but different hashes still compare unequal; only equal hashes go on to the
            // column-by-column comparison.
            if (!g.IsCorrelated())
            {
                int R = CompareHash(o);
                if (R != 0)
                    return R;
            }
			// Treats o as an IRecordList with at least as many columns as this term, because the
			// loop walks this term's size.
			IRecordList s =(IRecordList) o;
			int size = Ux();
			for(int i=0;i<size;i++) {
				IRowValue me = GetRowAt(i);
				IRowValue ti = s.GetRowAt(i);
				int fm = me.CompareTo(ti,g);

				if(fm != 0)
					return fm;
			}
			return 0;			
		}
	
		//
		// Compare column by column, applying the sort direction weight and, when a null is
		// involved, the null-ordering weight.  If all columns are equal and the term is sorted,
		// order by row count.
		//

		public virtual int Sort(IRecordList o,IQueryContext p) {
			if(o == null)
				return int.MaxValue;
			if(this == o)
				return 0;
			int size = Ux();
			for(int i=0;i<size;i++) {
				IRowValue mc = GetRowAt(i);
				IRowValue tr = o.GetRowAt(i);
				// Example: a column result of 1 with weights[i] = -1 becomes -1, and if either
				// value is null and nullWeights[i] = -1 it flips back to 1.
				int c = mc.CompareTo(tr,p);
				if(c != 0) {
					c *= weights[i];
					if(tr.IsNull()||mc.IsNull()) {
						c *= nullWeights[i];
					}
					return c;
				}
			}
			// When every column ties and the term is not flagged unsorted, the term with fewer
			// rows orders first.
			if( !unsorted )
				return this.GetRowCount() - o.GetRowCount();
			return 0;
		}

		public int GetKeyIndex() {
			return AppConfig.KeyKind.X.S();
		}

		public int GetSortIndex() {
			return -99;
		}
		//
		// Return a new list holding the children
		//
		public ItemList2<IJoinNode> GetChildren() {
			ItemList2<IJoinNode> temp = new ItemList2<IJoinNode>();
			using(ItemEnumerator<IRowValue> wI=A()) {
				while(wI.MoveNext()) {
					IRowValue trm = wI.get_Current();
					temp.Add((IJoinNode)trm);
				}
			}
			return temp;
		}


		public string GetName2() { return null ;}


		public string GetAlias2() { return null ;}

		private int level = -1;


		public int GetLevel() {
			return level;
		}

		public virtual void SetLevel(int p) {
			level = p;
		}

		public void SetIndex(int a) {
		}

		public int GetIndex() {
			return int.MaxValue;
		}

		/// <summary>
		/// An out-of-range column index yields metadata for the term as a whole, built from its
		/// text and child count; any other index asks that child for column 0.
		/// </summary>
		public virtual ColumnInfo GetColumnInfo (int p,int o) {
			if (o <0 || o >=Ux()) {
				string lp = GetAlias2();
				if(lp == null)
					lp = "";
				return new MetaInfo(p,"","",lp,lp,GetText(),GetName2(),13,0,Ux(),0,0,false,false,false,true,true,false,false,null,null,null);
			};
			return ((IJoinNode)GetRowAt(o)).GetColumnInfo(p,0);
		}
	
		public string GetText() {
			return name;
		}

		//
		// Collect the nodes of all children
		//
		public virtual IRowNode[] GetArray() {
			ItemList2<IRowNode> nodes = new ItemList2<IRowNode>();
			using(ItemEnumerator<IJoinNode> children = this.GetChildren().A()) {
				while(children.MoveNext()) {
					IRowNode[] childNodes = children.get_Current().GetArray();
					foreach(IRowNode node in childNodes)
						nodes.Add(node);
				}
			}
			return nodes.K(typeof(IRowNode));
		}

		/// <summary>
		/// Two terms match only if StringUtil.TL accepts their texts and QuerySource.AreEquivalent
		/// agrees.
		/// </summary>
		public bool Matches(IRowNode of, IQueryContext wars) {
			
			if(!StringUtil.TL(GetText(),of.GetText())) {
				return false;
			}

            return QuerySource.AreEquivalent((IRowNode)this, of, wars);
		}

		public void AddItem(IRowValue xColVal) {}



		public IRowValue GetItem() {
			return null;
		}

		public virtual bool IsExternal() {
			return false;
		}
		public bool IsDerived() {
			return false;
		}
		public void SetWeights(int[] p,int[] r) {
			weights = p;
			nullWeights = r;
		}

		public virtual void PrepareScope(RowSet f) {}

		public virtual void Detach() {}
	}
}
