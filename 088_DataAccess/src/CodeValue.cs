/*
 * Holds one code entry: a code string, a description and a minimum and maximum integer. All four
 * are set at construction and read only through getters.
 */
namespace DataAccess
{



	internal sealed class CodeValue : BaseCommand
	{
		/// <summary>
		/// The default entry has code "0" and both bounds at zero; the description stays empty from
		/// its field initializer.
		/// </summary>
		public CodeValue()
		{
			code = "0";
            minimum = 0;
            maximum = 0;
		}
		public CodeValue(string code, string description, int minimum, int maximum)
		{
			this.code = code;
			this.description = description;
			this.minimum = minimum;
            this.maximum = maximum;
		}
		public string GetCode()
		{
			return code;
		}
		public string GetDescription()
		{
			return description;
		}
		public int GetMinimum()
		{
			return minimum;
		}
		public int GetMaximum()
		{
			return maximum;
		}
		private string code = "0";
		private string description = "";
        private int minimum;
        private int maximum;
	}
}
