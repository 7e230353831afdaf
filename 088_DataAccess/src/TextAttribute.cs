/*
 * Wraps one string, "" by default, and clones by shallow copy.
 */
namespace DataAccess
{
	internal sealed class TextAttribute : BaseCommand
	{
		private string text;

		public TextAttribute(string text)
		{
			this.text = text;
		}

		public TextAttribute()
		{
			text = "";
		}

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
