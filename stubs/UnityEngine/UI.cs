// Stands in for UnityEngine.UI: the widgets the scripts read and drive. Nothing is drawn; state and events only.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public FontStyle fontStyle { get; set; }
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
		// Unity's default block.
		public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, highlightedColor = new Color32(245, 245, 245, 255), pressedColor = new Color32(200, 200, 200, 255) };
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		bool m_IsOn;
		// Setting a new value notifies the listeners, as a tap does.
		public bool isOn { get { return m_IsOn; } set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
		// Set by the host to simulate the on-screen keyboard's focus.
		public bool isFocused { get; set; }
	}

	public class Scrollbar : Selectable
	{
		public class ScrollEvent : UnityEvent<float> { }
		public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
		float m_Value;
		// Clamped to 0..1; a new value notifies the listeners, as dragging does.
		public float value { get { return m_Value; } set { value = System.Math.Clamp(value, 0f, 1f); if (m_Value == value) return; m_Value = value; onValueChanged.Invoke(value); } }
	}

	public class ScrollRect : MonoBehaviour
	{
		public float verticalNormalizedPosition { get; set; }
	}
}
