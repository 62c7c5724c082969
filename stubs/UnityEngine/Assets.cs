// Stand-in for Unity's rendering, audio and text components and assets. Nothing is drawn or heard:
// each holds its values for the scripts and the host's screen print, and audio records what it
// plays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// isSupported is a plain field that starts true, whereas Unity reports whether the
		/// graphics hardware can run the shader.
		/// </summary>
		public bool isSupported = true;
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		[NonSerialized] bool instanced;

		/// <summary>Like Unity, the first use gives this renderer its own copies of the materials.</summary>
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					sharedMaterials = sharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
					instanced = true;
				}
				return sharedMaterials;
			}
		}
		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
		}

		internal override Component CloneFor(GameObject target)
		{
			var copy = (Renderer)base.CloneFor(target);
			copy.instanced = false;
			return copy;
		}
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		/// <summary>Every sound started, as "object: clip", for the host to print.</summary>
		public static readonly List<string> Played = new List<string>();

		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		[NonSerialized] float startedAt = float.NegativeInfinity;

		public bool isPlaying
		{
			// Playback is worked out from clip length and scaled game time, ignoring pitch, so a
			// clip of length 1 at pitch 2 counts as playing for a full second here; Unity reports
			// the real state of the sound, which would end after half a second.
			get { return clip != null && (loop ? startedAt > float.NegativeInfinity : Time.time < startedAt + clip.length); }
		}

		public void Play()
		{
			startedAt = Time.time;
			Record(clip, volume);
		}
		public void Stop() { startedAt = float.NegativeInfinity; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { Record(clip, volume * volumeScale); }

		void Record(AudioClip played, float atVolume)
		{
			if (played == null) return;
			Played.Add(name + ": " + played.name + (atVolume * AudioListener.volume < 1f ? string.Format(System.Globalization.CultureInfo.InvariantCulture, " (volume {0:0.##})", atVolume * AudioListener.volume) : ""));
		}
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main
		{
			get
			{
				return Engine.LiveObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
					.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public class Terrain : Behaviour
	{
		public float heightmapPixelError = 5f, treeDistance = 5000f, treeBillboardDistance = 50f, detailObjectDistance = 80f;
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public class GUIText : Behaviour
	{
		public string text = string.Empty;
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}
}
