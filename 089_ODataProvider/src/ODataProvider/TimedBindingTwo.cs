namespace ODataProvider
{
	internal sealed class TimedBindingTwo : CountedBase
	{
		//------------------------------------------------------------------------------

		////  <summary> *
		////  * Constructor </summary>
		////  * <param name="key">       the object identifying the value to be returned </param>
		////  * <param name="defaultValue">  the value to be returned if no value is </param>
		////  *                   associated with the key 
		////  * </param>
		public TimedBindingTwo(object key, object defaultValue)
				: base(key, defaultValue)
		{
				// Passes 2 to u at construction. Tk passes it again after the base Tk runs.
				u(2);
		}

		//------------------------------------------------------------------------------

		public override void Tk()
		{
				// The base Tk runs first so that u(2) is applied last and is not overwritten by
				// it.
				base.Tk();
				u(2);
		}
	}
}
