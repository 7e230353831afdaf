/*
 * Internal generic contract for one connection kind, built on IExtensionService. T0 is the value
 * read and replaced for a filter, and T1 is a separate working value. TryUpdateConnectionAsync
 * takes both and, like TestConnectionAsync, returns a wrapped TestExtensionResult.
 */
using Extension.Domain.Commun;
using MyException.FW.Classe;

internal interface IExtensionConnection<T0, T1> : Extension.Domain.Abstraction.IExtensionService
{
    System.Threading.Tasks.Task<RetourAvecErreur<T0>> GetAsync (IExtensionFilter filter, System.Threading.CancellationToken token);
    System.Threading.Tasks.Task<RetourAvecErreur> UpdateConnectionAsync (IExtensionFilter filter, T0 newvalue, System.Threading.CancellationToken token);
    System.Threading.Tasks.Task<RetourAvecErreur<TestExtensionResult>> TestConnectionAsync (IExtensionFilter filter, System.Threading.CancellationToken token);
    System.Threading.Tasks.Task<RetourAvecErreur<TestExtensionResult>> TryUpdateConnectionAsync (IExtensionFilter filter, T1 workingValue, T0 newvalue, System.Threading.CancellationToken token);
}
