/*
 * Subclasses ProcessorBase, passing options cast as ProcessorSettings; the parameterless form
 * passes null.
 */
namespace DataAccess
{
	internal class ProcessorAdapter : ProcessorBase
	{
		public ProcessorAdapter() : this(null)
		{
		}

		public ProcessorAdapter(IProcessorOptions options) : base((ProcessorSettings)options)
		{
		}
	}
}
