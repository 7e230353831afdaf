namespace ODataProvider
{
	internal sealed class TimedBindingOne : CountedBase
	{
		//------------------------------------------------------------------------------

		////  <summary> *
		////  * Constructor </summary>
		////  * <param name="key">       the object identifying the value to be returned </param>
		////  * <param name="defaultValue">  the value to be returned if no value is </param>
		////  *                   associated with the key 
		////  * </param>
		public TimedBindingOne(object key, object defaultValue)
				: base(key, defaultValue)
		{
				// Passes 1 to u at construction. Tk passes it again after the base Tk runs.
				u(1);
		}

		//------------------------------------------------------------------------------

		public override void Tk()
		{
				base.Tk();
				u(1);
		}
	}
}
