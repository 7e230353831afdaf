namespace DataAccess
{
	/// <summary>
	/// The error of a script that a user may not run until signed in (ScriptElement, after it answers 418 "Access denied"):
	/// 087's MirorelSilentException (087_SqlFunctions/src/SqlFunctions/SqlFunctions.ScriptOperations.cs), thrown at the same place by
	/// ScriptBlock; the code, message and details of the given error are copied, the error itself is not kept.
	/// </summary>
	internal sealed class AccessDeniedException : ProviderException
	{
		internal AccessDeniedException(ProviderException inner) : base(inner.GetErrorCode(), inner.GetMessageText())
		{
			this.SetDetails(inner.GetDetails());
		}
	}
}
