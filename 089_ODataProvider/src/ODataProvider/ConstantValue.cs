/*
 * Row values that carry a display text for ToString; the static instances act as shared constants,
 * such as the null result that ColumnWrapper returns. Bind(object) does nothing, so only BindValue
 * passes a value on to the base.
 */
#region Imports


#endregion

namespace ODataProvider
{
	internal class ConstantValue : ValueHolder
	{
		private string text;

		public static ConstantValue TrueValue = new ConstantValue((object) 1, "1");
		public static ConstantValue NullValue = new ConstantValue(null, "<null>");
		public static ConstantValue UnknownValue = new ConstantValue((object) 0, "0", 11, false);
		public static ConstantValue IndeterminateValue = new ConstantValue((object) 0, "0", 12, false);

		public ConstantValue(object value, string displayText) : this(value, displayText, -99, false)
		{
		}

		public ConstantValue(object value, string displayText, int sortIndex, bool flag) : base(value, sortIndex, flag)
		{
			text = displayText;
		}

		#region implement QueryExpressionBase

		public virtual IRowValue Clone()
		{
			return new ConstantValue(GetValue(), text, GetSortIndex(), false);
		}

		public override void Bind(object value)
		{
		}

		public override void BindValue(object value)
		{
			base.Bind(value);
		}

		public override string ToString()
		{
			if (text != null)
			{
				return text;
			}
			else
			{
				// Without a text, ToString falls back to the null constant's text, "<null>".
				return NullValue.ToString();
			}
		}

		#endregion
	}
}
