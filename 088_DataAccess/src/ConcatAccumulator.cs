/*
 * Joins row values into one delimited string. Each value is turned into text, and a separator is
 * written before every value except the first. The separator is the first separator item, or ","
 * when there is none or it is null. The buffer stays null until the first append, so IsNull
 * reports whether anything was added. SetValue2 is ignored, so values arrive only through
 * AppendValue.
 */
using System.Data;
namespace DataAccess {
internal sealed class ConcatAccumulator : SequenceCounter
{
	private TextBuffer buffer;

	public ConcatAccumulator():base(null)
	{}

	private string ToText(IRowItem item, IQueryContext context)
	{
		if (item.IsNull())
		{
			return null;
		}
		else if (item.GetHashPart() != ColumnValueHelper.DataTypeCodes.Text.GetCode())
		{
			// Values whose hash part is not the text type code are formatted through the context's
			// evaluator. Text values are cast directly.
			return context.GetEvaluator(true).FormatForOutput(item.GetValue());
		}
		return (string)item.GetValue();
	}

	public void AppendValue(IRowItem item, ItemList2<IRowItem> separators, IQueryContext context)
	{
		string text = ToText(item, context);
		// The first append only creates the buffer, so no separator comes before the first value.
		// Example: "a", "b", "c" with separator "; " give "a; b; c".
		if (buffer == null)
		{
			buffer = new TextBuffer();
		}
		else
		{
			string separator = null;
			if ((separators != null && separators.GetCount() > 0))
			{
				IRowItem separatorItem = separators.GetAt(0);
				separator = ToText(separatorItem, context);
				if (separator == null)
				{
					separator = ",";
				}
			}
			buffer.Append(((separator == null) ? "," : separator));
		}
		buffer.Append(text);
	}

	public override SequenceCounter CreateInstance()
	{
		// The text is copied into a new buffer, so appending to the copy leaves this instance
		// unchanged.
		ConcatAccumulator copy = new ConcatAccumulator();
		if (buffer != null)
		{
			copy.buffer = new TextBuffer();
			copy.buffer.Append(buffer.ToString());
		}
		return copy;
	}

	protected override void OnReset()
	{
		if (buffer != null)
		{
			buffer.Truncate(0);
		}
	}

	public override bool IsNull()
	{
		return (buffer == null);
	}

	public override void SetValue2(object value)
	{}

	public override object GetValue()
	{
		if (!IsNull())
		{
			return buffer.ToString();
		}
		return null;
	}
}
}
