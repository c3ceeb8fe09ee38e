// Stand-in for Unity UI (UnityEngine.UI) and UnityEngine.Events: the members the scripts call.
// These count as built-in components here, so an object gets them on first access.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}
}

namespace UnityEngine
{
	public sealed class RectTransform : Component
	{
		public Vector2 sizeDelta;
		public Vector3 localPosition { get { return transform.localPosition; } set { transform.localPosition = value; } }

		/// <summary>Bottom-left, top-left, top-right, bottom-right, around the world position.</summary>
		public void GetWorldCorners(Vector3[] corners)
		{
			// Corners come from sizeDelta centred on the position; Unity also applies pivot,
			// anchors, rotation and scale, so the two agree only for a centred, unrotated,
			// unscaled, unstretched rect.
			Vector3 p = transform.position;
			float w = sizeDelta.x / 2, h = sizeDelta.y / 2;
			corners[0] = new Vector3(p.x - w, p.y - h, p.z);
			corners[1] = new Vector3(p.x - w, p.y + h, p.z);
			corners[2] = new Vector3(p.x + w, p.y + h, p.z);
			corners[3] = new Vector3(p.x + w, p.y - h, p.z);
		}
	}
}

namespace UnityEngine.UI
{
	public sealed class Text : Behaviour
	{
		public string text = string.Empty;
		public int fontSize = 14;
	}

	public sealed class Image : Behaviour
	{
		public Sprite sprite;
	}

	public sealed class RawImage : Behaviour
	{
		public Texture texture;
		public Color color = new Color(1, 1, 1);
	}

	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
	}

	public sealed class Button : Behaviour
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
		public ColorBlock colors = new ColorBlock { normalColor = new Color(1, 1, 1), highlightedColor = new Color(1, 1, 1) };
	}

	public sealed class ScrollRect : Behaviour
	{
		public bool vertical = true;
	}
}
