using System.Globalization;
using System.Numerics;

namespace DataAccess
{
	internal partial class BigNumber
	{
		// CertificateTrustEntry.HexToDecimal's serial number: big-endian two's complement bytes (a leading 0 keeps it positive)
		public BigNumber(byte[] bytes) : this(new BigInteger(bytes, false, true), 0) { }
	}

	internal sealed partial class DateFormatter
	{
		// the time's UTC offset (+hh:mm) after the default form (CertificateExchangeMessage's MessageOriginated)
		public string GetZoneSuffix() { return value.ToString("zzz", CultureInfo.InvariantCulture); }
	}
}
