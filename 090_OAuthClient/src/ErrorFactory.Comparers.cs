using MelmeTro;

namespace OAuthClient
{
	internal abstract partial class IndexedList<T>
	{
		// the name OAuthClient_ErrorFactory.cs's comparers override for Compare (the order of the items)
		public virtual int sp(T left, T right) { return this.Compare(left, right); }

		// their name for GetKey (the item's name)
		protected internal virtual string nnT(T item) { return this.GetKey(item); }

		// their name for ThrowInvalidIndex
		protected internal virtual void nns(int index) { this.ThrowInvalidIndex(index); }

		// their name for ThrowInvalidName
		protected internal virtual void nnf(string name) { this.ThrowInvalidName(name); }
	}

	internal partial class CategoryNameComparer
	{
		// IndexedList's constructor: the items (as SchemaList's)
		internal CategoryNameComparer(MIRORELItem[] items) : base(items) { }

		// IndexedList's slots, on the file's overrides
		public override int Compare(MIRORELItem left, MIRORELItem right) { return this.sp(left, right); }

		protected internal override string GetKey(MIRORELItem item) { return this.nnT(item); }

		protected internal override void ThrowInvalidIndex(int index) { this.nns(index); }

		protected internal override void ThrowInvalidName(string name) { this.nnf(name); }
	}

	internal partial class ColumnNameComparer
	{
		// IndexedList's constructor: the items (as SchemaList's)
		internal ColumnNameComparer(MIRORELItem[] items) : base(items) { }

		// IndexedList's slots, on the file's overrides
		public override int Compare(MIRORELItem left, MIRORELItem right) { return this.sp(left, right); }

		protected internal override string GetKey(MIRORELItem item) { return this.nnT(item); }
	}
}
