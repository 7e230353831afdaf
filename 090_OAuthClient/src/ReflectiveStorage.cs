using System;

namespace OAuthClient {
	/// <summary>
	/// Represents a generic wrapper for any type of data requests.
	/// </summary>
	/// <remarks>
	/// Implement any specific behaviour for this wrapper by subclassing.
	/// </remarks>
	internal abstract partial class ReflectiveStorage : StorageBase, IStorage {
		/// <summary>
		/// All IStorage calls are forwarded by reflection to this instance.
		/// </summary>
		private readonly StorageBase target;
		
		/// <summary>
		/// Creates a new wrapper using the given data request.
		/// </summary>
		/// <param name="target">the data request instance to use as source</param>
		public ReflectiveStorage(StorageBase target) {
			this.target = target;
		}
		/// <summary>
		/// Returns the given wrapper as a data request.
		/// </summary>
		public static StorageBase ToBase(ReflectiveStorage storage) {
			return storage;
		}
		/// <summary>
		/// Unwraps TargetInvocationException so callers and subclasses see the target's own
		/// exception type.
		/// </summary>
		public virtual Object Invoke3(Object method, params Object[] args) {
			try {
				return ((System.Reflection.MethodInfo) method).Invoke(target, args);
			} catch (System.Reflection.TargetInvocationException e) {
				System.Exception inner = e.InnerException;
				if (inner != null) {
					throw inner;
				}
				throw;
			}
		}
		public void Download(StorageItem item) {
			// Looks up the target method by the calling method's name and parameter types, so both
			// signatures must match exactly.
			Invoke3(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()), new Object[]{item});
		}
		public FilteredNodeList ListChildren(StorageItem parent) {
			return (FilteredNodeList)Invoke3(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()), new Object[]{parent});
		}
		public void Close() {
			Invoke3(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()), new Object[0]);
		}
		public bool Exists(StorageItem item) {
			return (bool )Invoke3(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()), new Object[]{item});
		}
		public void Copy(StorageItem source, StorageItem target) {
			Invoke3(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()), new Object[]{source, target});
		}
		public void Move(StorageItem source, StorageItem target) {
			Invoke3(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()), new Object[]{source, target});
		}
		public void Upload(StorageItem item, BinaryValue data) {
			Invoke3(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()), new Object[]{item, data});
		}
		public void Cancel() {
			Invoke3(FindTargetMethod(System.Reflection.MethodBase.GetCurrentMethod()), new Object[0]);
		}
		private System.Reflection.MethodInfo FindTargetMethod(System.Reflection.MethodBase method) {
			System.Reflection.ParameterInfo[] parameters = method.GetParameters();
			Type[] types = new Type[parameters.Length];
			
			for (int i = 0; i < parameters.Length; i++) {
				types[i] = parameters[i].ParameterType;
			}
			// Returns null when the target has no public method with that signature, and the
			// invoke then fails.
			return target.GetType().GetMethod(method.Name, types);
		}
	}
}
