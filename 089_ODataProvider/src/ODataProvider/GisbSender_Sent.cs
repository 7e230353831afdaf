/*
 * Two settings holders, each making one call with a fixed number on construction.
 * ResettableSenderSettings repeats its u(4) call after base.ResetDefaults, so a reset ends in the
 * same state as construction.
 */
namespace ODataProvider
{
	internal sealed class SenderSettings : ValueHolderBase
	{
		public SenderSettings(object owner, object context) : base(owner, context)
		{
			this.na(5);
		}
	}
	
	internal sealed class ResettableSenderSettings : CountedBase
	{
		public ResettableSenderSettings(object owner, object context) : base(owner, context)
		{
			this.u(4);
		}
		
		public override void ResetDefaults()
		{
			base.ResetDefaults();
			this.u(4);
		}
	}
}
