// Stand-in for Unity's UI (UnityEngine.UI: Button, Text, Toggle) and UnityEngine.Events (UnityEvent, UnityAction).
// Nothing is drawn. A tap from the host (an OnClick message, what NGUI's UICamera sends) presses a Button or a Toggle.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent : UnityEvent { }
		Button owner;   // a clone gets its own event: runtime listeners are not copied, as in Unity
		ButtonClickedEvent clicked;

		public ButtonClickedEvent onClick
		{
			get { if (owner != this) { clicked = new ButtonClickedEvent(); owner = this; } return clicked; }
			set { clicked = value; owner = this; }
		}
		void OnClick() { if (isActiveAndEnabled) onClick.Invoke(); }
	}

	public class Text : MonoBehaviour
	{
		public string text { get; set; } = "";
	}

	public class Toggle : MonoBehaviour
	{
		public bool isOn { get; set; }
		void OnClick() { if (isActiveAndEnabled) isOn = !isOn; }
	}
}
