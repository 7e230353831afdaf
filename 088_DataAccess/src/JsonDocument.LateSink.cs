namespace DataAccess
{
	internal partial class JsonDocument
	{
		// The constructor's sink given later (ExtraInfoFormatter.ParseQuery hands its ResultCollector to a reader it keeps)
		public void f(IChangeSink listener) { sink = listener; }
	}
}
