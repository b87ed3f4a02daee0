/*
 * Routes game events to registered handlers through reflection. For each handler it looks up a
 * public HandleEvent method that accepts the event's runtime type and invokes it. Handlers are
 * held by weak reference, so registering one does not keep it alive. Collected handlers are
 * skipped while dispatching and pruned during deregistration. Method lookups are cached per
 * handler and event type, including lookups that found nothing.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using MivaNia.MetaGame;
using MivaNia.Util;
using MivaNia.Dungeon;
using MivaNia.Messages;
using TorvaRio.Debug;
using TorvaRio.Messages;

namespace MivaNia.Engine
{
	public class Dispatcher : IDispatcher
	{
		private class EventHandlerRef
		{
			private readonly WeakRef<IGameEventHandler> reference;
			private readonly Type handlerType;
			private readonly Dictionary<Type, MethodInfo> handlerMethods = new Dictionary<Type, MethodInfo>();

			public EventHandlerRef(IGameEventHandler handler)
			{
				reference = new WeakRef<IGameEventHandler>(handler);
				handlerType = handler.GetType();
			}

			/// <summary>
			/// A null result is cached too. A handler without a matching overload is then searched
			/// only once per event type, and this returns false every later time.
			/// </summary>
			public bool TryGetMethod(Type type, out MethodInfo method)
			{
				// cache reflection here to improve performance
				if (handlerMethods.ContainsKey(type))
				{
					method = handlerMethods[type];
					return method != null;
				}
				// assume missing method HandleEvent if not specified
				method = handlerType.GetMethod("HandleEvent", new Type[] { type });
				handlerMethods[type] = method;
				return method != null;
			}

			public IGameEventHandler GetEventHandlerInstance()
			{
				return reference.Value;
			}
		}

		private readonly List<EventHandlerRef> handlers = new List<EventHandlerRef>();

		public Dispatcher() {
		}

		public bool TryDispatch(IGameEvent ev)
		{
			using (Dbg.Profile(ev.GetType().ToString())) {
				Type type = ev.GetType();
				bool dispatched = false;
				int n = handlers.Count;
				// The index maps i from n-1 down to 0 onto 0 up to n-1, so handlers run in
				// registration order. For example, with n=3: i=2→0, i=1→1, i=0→2.
				for (int i = n - 1; i > -1; i--) {
						EventHandlerRef handler = handlers[(n - 1 - i)];
						IGameEventHandler handlerInstance = handler.GetEventHandlerInstance();
						MethodInfo method;
						if (handlerInstance != null && handler.TryGetMethod(type, out method)) {
								method.Invoke(handlerInstance, new object[] { ev });
								dispatched = true;
						}
				}
				// True if at least one live handler had a matching method.
				return dispatched;
			}
		}

		public void Register(IGameEventHandler handler)
		{
			handlers.Add(new EventHandlerRef(handler));
		}

		public void Deregister(IGameEventHandler handler)
		{
			Remove(handler);
		}

		private bool Remove(IGameEventHandler handler)
		{
			int index = IndexOf(handler);
			if (index > -1) {
				handlers.RemoveAt(index);
				return true;
			}
			return false;
		}

		private int IndexOf(IGameEventHandler handler)
		{
			// Walks backwards so that removing a collected handler at i does not shift the entries
			// still to be checked.
			for (int i = handlers.Count - 1; i > -1; i--) {
				IGameEventHandler h = handlers[i].GetEventHandlerInstance();
				if (h == null) {
					handlers.RemoveAt(i);
				} else if (h == handler) {
					return i;
				}
			}
			return -1;
		}
	}
}
