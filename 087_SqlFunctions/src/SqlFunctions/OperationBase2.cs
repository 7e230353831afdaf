/* Begin Namespace */
namespace SqlFunctions
{
    /// <summary>
    /// Base operation whose virtual Execute does nothing with the connection unless overridden.
    /// </summary>
    internal class OperationBase2
    {
        public virtual void Execute(ProviderConnection2 connection)
        {
        }
    }
}
