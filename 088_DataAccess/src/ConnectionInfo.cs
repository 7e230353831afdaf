/*
 * Holds three strings, either given in order or all "", with no accessors; Clone returns a shallow
 * MemberwiseClone copy.
 */
namespace DataAccess
{
	internal sealed class ConnectionInfo : BaseCommand
	{
		private string third;

		private string first;

		private string second;

		public ConnectionInfo()
		{
			first = "";
			second = "";
			third = "";
		}

		public ConnectionInfo(string first, string second, string third)
		{
			this.first = first;
			this.second = second;
			this.third = third;
		}

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
