namespace DataAccess
{
	internal partial class ConversionOptions
	{
		// CounterBase.jy's twin (GisbSenderTimeoutDefaults sets 5 there): GisbSenderLogDefaults sets the EDI standard with jy(5).
		public void jy(int value) { SetEdiStandard(value); }
	}
}
