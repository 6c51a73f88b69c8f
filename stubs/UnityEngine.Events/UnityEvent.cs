// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): listeners added from code, called in order on Invoke.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public partial class UnityEvent
	{
		private readonly List<UnityAction> m_listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_listeners.Add(call);
		}

		public void Invoke()
		{
			// A listener added or removed while the event runs takes effect from the next Invoke, as in Unity.
			foreach (UnityAction call in m_listeners.ToArray())
			{
				call();
			}
		}
	}

	public abstract partial class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			m_listeners.Add(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in m_listeners.ToArray())
			{
				call(arg0);
			}
		}
	}
}
