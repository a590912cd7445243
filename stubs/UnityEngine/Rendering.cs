// Stands in for Unity's rendering side: Camera, renderers, materials, text mesh, lines, particles, animator, curves, attributes, device info.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		/// <summary>
		/// Unity's Camera.main returns the first enabled camera tagged "MainCamera", but this stub
		/// takes the first enabled camera of any tag.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (var c in EngineHost.Active<Camera>())
					if (c.enabled) return c;
				return null;
			}
		}

		float TanHalfFov => MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float w = Screen.width, h = Screen.height, t = TanHalfFov;
			return new Vector3((l.x / (l.z * t * w / h) + 1) * w / 2, (l.y / (l.z * t) + 1) * h / 2, l.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			float w = Screen.width, h = Screen.height, t = TanHalfFov;
			var d = new Vector3((p.x * 2 / w - 1) * t * w / h, (p.y * 2 / h - 1) * t, 1);
			return new Ray(transform.position, transform.rotation * d);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material mat;

		// As in Unity, reading material gives this renderer its own copy of a material it does not own yet.
		public Material material
		{
			get
			{
				if (mat != null && mat.owner != this) mat = new Material(mat) { owner = this };
				return mat;
			}
			set { mat = value; }
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Shader : Object
	{
		/// <summary>
		/// Unity returns null for a shader name it cannot find, but this stub always returns a new
		/// shader.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		internal Renderer owner;
		public Shader shader;
		public Color color = Color.white;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }

		// The game only sets "_EmissionColor", which nothing reads back.
		public void SetColor(string property, Color c) { }
	}

	public class Sprite : Object { }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		/// <summary>
		/// The vertex count and positions are not kept, so nothing can be read back as it can in
		/// Unity.
		/// </summary>
		public void SetVertexCount(int count) { }
		public void SetPosition(int index, Vector3 position) { }
	}

	// Nothing is drawn: emitted particles are not kept.
	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float startSpeed = 5;

		public struct EmitParams
		{
			public float startLifetime;
			public Color startColor;
		}

		public void Play() { }
		public void Emit(int count) { }
		public void Emit(EmitParams emitParams, int count) { }
	}

	public class Animator : Behaviour
	{
		public float speed = 1;

		// Nothing is animated, so the parameters are not kept.
		public void SetFloat(string name, float value) { }
		public void SetBool(string name, bool value) { }
		public void SetTrigger(string name) { }
		public void Stop() { speed = 0; }
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve
	{
		public Keyframe[] keys { get; private set; } = new Keyframe[0];

		/// <summary>
		/// When a key already exists at that time, Unity returns -1 and adds nothing, but this stub
		/// inserts a second key.
		/// </summary>
		public int AddKey(float time, float value)
		{
			var list = new List<Keyframe>(keys);
			int i = list.FindIndex(k => k.time > time);
			if (i < 0) i = list.Count;
			list.Insert(i, new Keyframe(time, value));
			keys = list.ToArray();
			return i;
		}

		/// <summary>
		/// Values are interpolated linearly between keys, while Unity follows each key's tangents.
		/// </summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
				}
			return keys[keys.Length - 1].value;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier =>
			Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
	}

	public static class Handheld
	{
		public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
	}
}
