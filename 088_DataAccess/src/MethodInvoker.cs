/*
 * Binds public methods of one target object to numbered slots by name and parameter types, then
 * calls them by slot through reflection.
 */
using System;

namespace DataAccess
{

internal class MethodInvoker {
	private Object target;
	private System.Reflection.MethodInfo[] methods;

	public MethodInvoker(Object target, int count)
	{
		this.target = target;
		this.methods = new System.Reflection.MethodInfo[count];
	}
	public void Bind(int index, String name, params Type[] parameterTypes)
	{
		if (name.Length > 0) {
			// Upper-cases the first letter, so "read" looks up Read.
			name=System.String.Concat(System.Char.ToUpper(name[0]).ToString(), name.Substring(1));
		}
		System.Reflection.MethodInfo method = this.target.GetType().GetMethod(name,parameterTypes);
		if (method == null) {
			throw new Exception("Unable to find the method '" + name + "'.");
		}
		this.methods[index] = method;
	}

	protected internal Object Invoke2(int index, params Object[] arguments)
	{
		try {
			return this.methods[index].Invoke(this.target,arguments);
		}
		catch (System.Reflection.TargetInvocationException targetInvocationException) {
			// Rethrows the exception the called method raised instead of the reflection wrapper,
			// so callers see the real error type.
			Exception ex = targetInvocationException.InnerException;
			if (ex != null) {
				throw (ex);
			}
			throw;
		}
	}

	public static Type StringType = typeof(string);
	public static Type IntType = typeof(int);
}

}
