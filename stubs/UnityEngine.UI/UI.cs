// Stands in for Unity's UI: Canvas (namespace UnityEngine) and UnityEngine.UI's scaler, text, images, button, toggle, slider (no drawing).
using System;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
	public class CanvasScaler : Behaviour
	{
		public float scaleFactor = 1;
	}

	public abstract class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;

		// No font: each character of the longest line is half the font size wide.
		public float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (var line in (text ?? "").Split('\n')) longest = Math.Max(longest, line.Length);
				return longest * 0.5f * fontSize;
			}
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class RawImage : Graphic { }

	public class Button : Behaviour
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public class Toggle : Behaviour
	{
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		bool on;

		public bool isOn
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : Behaviour
	{
		float current;
		public float value { get => current; set => current = Mathf.Clamp01(value); }
	}
}
