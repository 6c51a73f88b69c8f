// Stand-in for UnityEngine.EventSystems (Unity's UI input events): event data, handler interfaces and ExecuteEvents,
// which sends an event to the active handlers on a GameObject (how the stand-in's player and tests press UI too).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public partial class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
	}

	public partial class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public partial class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	public interface IEventSystemHandler
	{
	}

	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}

	public static partial class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<ISubmitHandler> submitHandler { get; } = (handler, eventData) => handler.OnSubmit(eventData);

		/// <summary>Calls the function on each active and enabled component of target implementing T; true if there was one.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			List<T> handlers = new List<T>();
			if (!target.activeInHierarchy)
			{
				return false;
			}
			foreach (Component component in target.GetComponents<Component>())
			{
				if (component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
				{
					handlers.Add(handler);
				}
			}
			foreach (T handler in handlers)
			{
				functor(handler, eventData);
			}
			return handlers.Count > 0;
		}
	}
}
