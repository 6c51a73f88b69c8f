// Stand-in for UnityEngine.UI.Selectable, Button, Slider and InputField (Unity's UI controls): values held, events fired
// when a value changes or the control is used; Button is pressed through ExecuteEvents.submitHandler or onClick.Invoke.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public partial class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_interactable = true;

		public bool interactable { get { return m_interactable; } set { m_interactable = value; } }

		/// <summary>Interactable, and no CanvasGroup above it (or on it) turns interaction off.</summary>
		public virtual bool IsInteractable()
		{
			if (!m_interactable)
			{
				return false;
			}
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled && !group.interactable)
					{
						return false;
					}
				}
			}
			return true;
		}
	}

	public partial class Button : Selectable, ISubmitHandler
	{
		[System.Serializable]
		public partial class ButtonClickedEvent : UnityEvent
		{
		}

		// Listeners are added at run time, so a clone starts with none (the field is not copied), as in Unity.
		private readonly ButtonClickedEvent m_onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_onClick; } }

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (isActiveAndEnabled && IsInteractable())
			{
				m_onClick.Invoke();
			}
		}
	}

	public partial class Slider : Selectable
	{
		[System.Serializable]
		public partial class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField] private float m_minValue = 0f;
		[SerializeField] private float m_maxValue = 1f;
		[SerializeField] private float m_value;
		private readonly SliderEvent m_onValueChanged = new SliderEvent();

		/// <summary>Kept within the slider's range; setting a new value fires onValueChanged.</summary>
		public virtual float value
		{
			get { return m_value; }
			set
			{
				float newValue = Mathf.Clamp(value, m_minValue, m_maxValue);
				if (m_value != newValue)
				{
					m_value = newValue;
					m_onValueChanged.Invoke(newValue);
				}
			}
		}

		public SliderEvent onValueChanged { get { return m_onValueChanged; } }
	}

	public partial class InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[System.Serializable]
		public partial class SubmitEvent : UnityEvent<string>
		{
		}

		[SerializeField] private string m_text = "";
		private readonly SubmitEvent m_onEndEdit = new SubmitEvent();

		public string text { get { return m_text; } set { m_text = value ?? ""; } }

		public OnValidateInput onValidateInput { get; set; }

		public SubmitEvent onEndEdit { get { return m_onEndEdit; } }

	}

	[RequireComponent(typeof(RectTransform))]
	public partial class ScrollRect : UIBehaviour
	{
	}

	public partial class Outline : UIBehaviour
	{
		[SerializeField] private Color m_effectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] private Vector2 m_effectDistance = new Vector2(1f, -1f);

		public Color effectColor { get { return m_effectColor; } set { m_effectColor = value; } }

		public Vector2 effectDistance { get { return m_effectDistance; } set { m_effectDistance = value; } }
	}
}
