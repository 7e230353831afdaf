using System;
using System.Reflection;

namespace OAuthClient
{
	/// <summary>
	/// Reflection utility methods.
	/// </summary>
	internal class MethodInvoker
	{
		/// <summary>
		/// Default constructor of the Reflection utility helper class.
		/// </summary>
		/// <param name="target">The instance whose methods are called.</param>
		/// <param name="size">The number of method slots.</param>
		public MethodInvoker(object target, int size)
		{
			this.target = target;
			// The slots start empty, and calling Invoke2 on an unbound slot throws
			// NullReferenceException.
			methods = new MethodInfo[size];
		}

		/// <summary>
		/// Helper method for setting a delegate method at the assigned slot.
		/// </summary>
		/// <param name="slot">The slot that we want to use for this method.</param>
		/// <param name="methodName">The name of the method we want to call.</param>
		/// <param name="paramTypes">The parameter types of the method.</param>
		/// <exception cref="System.Exception">Could not find a method having the specified name and parameter types</exception>
		public void BindMethod(int slot, string methodName, params Type[] paramTypes)
		{
			// The first letter is upper-cased, so "getValue" binds to GetValue. An empty name is
			// passed on as it is.
			if (methodName.Length > 0)
			{
				methodName = char.ToUpper(methodName[0]).ToString() + methodName.Substring(1);
			}
			// Only public instance or static methods whose parameter types match exactly are
			// found.
			MethodInfo method = target.GetType().GetMethod(methodName, paramTypes);
			if (method == null)
			{
				throw new System.Exception("Unable to find the method '" + methodName + "'.");
			}
			// The slot must be within the size given to the constructor, or
			// IndexOutOfRangeException is thrown.
			methods[slot] = method;
		}

		/// <summary>
		/// Invoke a delegate function assigned to a slot.
		/// </summary>
		/// <param name="slot">A slot to the function we want to call.</param>
		/// <param name="args">The arguments passed to the method.</param>
		/// <returns>An object</returns>
		/// <exception cref="System.Exception">The target has thrown an exception</exception>
		protected internal object Invoke2(int slot, params object[] args)
		{
			try
			{
				return methods[slot].Invoke(target, args);
			}
			catch (System.Reflection.TargetInvocationException e) 
			{
				// The reflection wrapper is removed so callers see the exception the target itself
				// threw. Rethrowing it resets that exception's stack trace.
				System.Exception inner = e.InnerException;
				if (inner != null)
					throw inner;
				throw;
			}
		}

		/// <summary>
		/// The object whose methods we want to call.
		/// </summary>
		private object target;
		/// <summary>
		/// An array of specific methods, of the data type System.Reflection.MethodInfo
		/// </summary>
		private MethodInfo[] methods;

		/// <summary>
		/// Static reference of type System.String.
		/// </summary>
		public static Type StringType = typeof(string);
		/// <summary>
		/// A static reference of type System.Int32.
		/// </summary>
		public static Type IntType = typeof(int);
	}
}
