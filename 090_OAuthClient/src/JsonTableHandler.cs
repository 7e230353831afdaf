/*
 * JsonStreamHandler variant that supplies a JsonStreamFlatten builder and whose WriteRow sets
 * repeat paths without an element value map.
 */
namespace OAuthClient
{
	class JsonTableHandler : JsonStreamHandler
	{
		public JsonTableHandler(MelmeTro.MIRORELContext a) : base(a)
		{
		}

		public override void Initialize(MelmeTro.MIRORELContext a)
		{
			resultBuilder = new JsonStreamFlatten(a);
			base.Initialize(a);
		}

		public override void WriteRow()
		{
			resultBuilder.ParseFragment(repeatElementPaths);
		}
	}
}
