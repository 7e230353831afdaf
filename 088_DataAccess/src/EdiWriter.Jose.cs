namespace DataAccess
{
	/// <summary>EdiWriter's JSON writing under the short names JoseHeaderBase.ToString calls: Dr opens the header object, T writes a field of an encoding kind, DG closes it and x gives the text.</summary>
	internal sealed partial class EdiWriter
	{
		public void Dr() { BeginObject(); }

		public void T(string name, string value, int kind) { WriteValue(name, value, kind); }

		public void DG() { EndObject(); }

		public string x() { return GetText(false); }
	}
}
