using System;
using MivaNia.Util;

namespace MivaNia.Util
{
	/// <summary>
	/// Workaround to add weakreference to generic types as genric type T can not be a struct
	/// </summary>
	/// 
	/// <typeparam name="TRef">
	/// The type of the referenced object.
	/// </typeparam>
	public class WeakRef<TRef> where TRef : class
	{
		private readonly WeakReference reference;

		public WeakRef(TRef t) {
			reference = new WeakReference(t);
		}

		public bool HasValue { get {
			return Value != null;
		}}

		public TRef Value { get {
			// IsAlive may turn false between checks, so callers must test the returned value for
			// null rather than rely on HasValue.
			if (reference.IsAlive) {
				return reference.Target as TRef;
			}
			return null;
		}}
	}
}
