/*
 * Runs innerOperation on a copy of the input item marked FromRecordsAffected and collects every
 * item it emits through FireItem. It then pushes one item with @affectedrows set to the number
 * collected, or to 1 when countAtLeastOne is set and nothing came back. Each collected item is
 * then copied to the output and pushed.
 */
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	partial class RowDeleter : MelmeTro.MIRORELOperation, MelmeTro.MIRORELCallback
	{
		private readonly bool countAtLeastOne;
		private MelmeTro.MIRORELOperation innerOperation;
		private ItemList<MelmeTro.MIRORELItem> collectedItems;

		public void Exec(MelmeTro.MIRORELContext a)
		{
			MelmeTro.MIRORELItem item = ItemFactory.CreateEmptyItem();
			StringUtil2.Ji(a.GetInputItem(), item, false);

			item.SetAttr("FromRecordsAffected", "true");

			// This object is the callback, so each item the inner operation emits lands in
			// collectedItems.
			a.Call(innerOperation, item, this);

			if (countAtLeastOne && collectedItems.yC() == 0)
				WriteAffectedRows(a, 1);
			else
				WriteAffectedRows(a, collectedItems.yC());

			RowDeleter.PushCollectedItems(a, collectedItems);
		}

		public static void PushCollectedItems(MelmeTro.MIRORELContext a, ItemList<MelmeTro.MIRORELItem> b)
		{
			// Each item is copied into the shared output item and pushed before the next; CopyItem
			// clears the target first, so no attributes carry over between items.
			using (ItemEnumerator<MelmeTro.MIRORELItem> enumerator = b.a())
			{
				while (enumerator.MoveNext())
				{
					MelmeTro.MIRORELItem item = enumerator.Current;
					PipelineHelpers.CopyItem(item, a.GetOutputItem());
					a.PushItem();
				}
			}
		}

		public static void WriteAffectedRows(MelmeTro.MIRORELContext a, int b)
		{
			a.GetOutputItem().SetAttr("@affectedrows", "" + b);
			a.PushItem();
		}

		public string Info()
		{
			return null;
		}

		public void FireItem(MelmeTro.MIRORELItem a)
		{
			this.collectedItems.Add(a);
		}
	}
}
