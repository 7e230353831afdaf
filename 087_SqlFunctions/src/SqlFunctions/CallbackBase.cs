/*
 * Empty virtual begin and progress hooks that subclasses may override.
 */
namespace SqlFunctions
{
	internal class CallbackBase
	{
		public virtual void OnBegin()
		{
		}

		public virtual void OnProgress(int progress)
		{
		}
	}
}
