namespace MyTableur.FW.FW.MyEnum
{
	public static partial class EnumEpaisseurBordureHelper
	{
		/// <summary>
		/// True when every side is given and all have the same thickness, so one call can set them all.
		/// </summary>
		public static bool IsEpaisseurBordureIdentiques(IEnumerable<EnumEpaisseurBordure?> bordures)
		{
			var liste = bordures.ToList();
			return liste.Count > 0 && liste.All(b => b != null) && liste.Distinct().Count() == 1;
		}
	}
}
