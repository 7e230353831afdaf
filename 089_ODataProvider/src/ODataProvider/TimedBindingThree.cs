namespace ODataProvider
{
	internal sealed class TimedBindingThree : CountedBase
	{
		//------------------------------------------------------------------------------

		////  <summary> *
		////  * Constructor </summary>
		////  * <param name="key">      the object identifying the value to be returned </param>
		////  * <param name="defaultValue"> the value to be returned if no value is </param>
		////  *                  associated with the key 
		////  * </param>
		public TimedBindingThree(object key, object defaultValue)
				: base(key, defaultValue)
		{
				// Passes 3 to u at construction. Tk passes it again after the base Tk runs.
				u(3);
		}

		//------------------------------------------------------------------------------

		public override void Tk()
		{
				// The base Tk runs first so that u(3) is applied last.
				base.Tk();
				u(3);
		}
	}
}
