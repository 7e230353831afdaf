namespace DataAccess
{
	/// <summary>A text being built (DNS names read label by label, MIME header values and file names): appended to, read and changed by position.</summary>
	internal sealed class TextBuilder
	{
		private readonly System.Text.StringBuilder text;

		public TextBuilder() { text = new System.Text.StringBuilder(); }

		public TextBuilder(string value) { text = new System.Text.StringBuilder(value ?? ""); }

		public TextBuilder Append(string value) { text.Append(value); return this; }

		public TextBuilder Append(char value) { text.Append(value); return this; }

		public int Length() { return text.Length; }

		public char CharAt(int index) { return text[index]; }

		public void SetCharAt(int index, char value) { text[index] = value; }

		public string ToText() { return text.ToString(); }

		public override string ToString() { return text.ToString(); }
	}
}
