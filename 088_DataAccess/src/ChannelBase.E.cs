namespace DataAccess
{
	/// <summary>ChannelBase's answer to ConnectionBase's E(): it makes sure the
	/// component is idle.</summary>
	internal partial class ChannelBase
	{
		public override void E() { EnsureIdle(); }
	}
}
