// A stand-in for the Unity engine, written from what src/ calls: meshes, materials, sound, animation,
// particles and colliders. The renderer, the audio device and the physics engine are not rebuilt: these
// hold their data, write a line where a sound plays, and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Vertices, texture coordinates, normals and triangles; each array is copied in and out.
	/// </summary>
	public class Mesh : Object
	{
		private Vector3[] vertexData = new Vector3[0];
		private Vector3[] normalData = new Vector3[0];
		private Vector2[] uvData = new Vector2[0];
		private int[] triangleData = new int[0];

		public Vector3[] vertices { get { return (Vector3[])vertexData.Clone(); } set { vertexData = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])normalData.Clone(); } set { normalData = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvData.Clone(); } set { uvData = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])triangleData.Clone(); } set { triangleData = (int[])value.Clone(); } }

		public void Clear()
		{
			vertexData = normalData = new Vector3[0];
			uvData = new Vector2[0];
			triangleData = new int[0];
		}

		/// <summary>
		/// Bounds serve the renderer's culling, which is not rebuilt.
		/// </summary>
		public void RecalculateBounds()
		{
		}

		/// <summary>
		/// Each vertex's normal is the normalized sum of the normals of the triangles that use it.
		/// </summary>
		public void RecalculateNormals()
		{
			normalData = new Vector3[vertexData.Length];
			for (int i = 0; i + 2 < triangleData.Length; i += 3)
			{
				Vector3 a = vertexData[triangleData[i]];
				Vector3 face = Vector3.Cross(vertexData[triangleData[i + 1]] - a, vertexData[triangleData[i + 2]] - a);
				for (int k = 0; k < 3; k++)
				{
					normalData[triangleData[i + k]] += face;
				}
			}
			for (int i = 0; i < normalData.Length; i++)
			{
				normalData[i].Normalize();
			}
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	/// <summary>
	/// Its material is its own: the first use copies the shared one, so a copied renderer gets its own too.
	/// </summary>
	public class Renderer : Component
	{
		private Material own;

		public Material material
		{
			get
			{
				if (own == null || own.owner != this)
				{
					own = new Material(own) { owner = this };
				}
				return own;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	/// <summary>
	/// Named colours of a shader.
	/// </summary>
	public class Material : Object
	{
		internal Renderer owner;
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material(Material source)
		{
			if (source != null)
			{
				colors = new Dictionary<string, Color>(source.colors);
			}
		}

		public void SetColor(string propertyName, Color color) => colors[propertyName] = color;
		public Color GetColor(string propertyName) => colors.GetValueOrDefault(propertyName);
	}

	public class AudioClip : Object
	{
	}

	public class Texture2D : Object
	{
	}

	/// <summary>
	/// A sound source: writes a line when it starts, stops or plays a clip.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			Engine.Log("audio " + gameObject.name + ": play, volume " + volume);
		}

		public void Stop()
		{
			if (isPlaying)
			{
				isPlaying = false;
				Engine.Log("audio " + gameObject.name + ": stop");
			}
		}

		public void PlayOneShot(AudioClip clip) => Engine.Log("sound: " + clip.name);
	}

	public class AnimationState
	{
		public float speed = 1;
		public float time;
		public float length;
	}

	/// <summary>
	/// Named clips; the one playing moves on by its speed each frame.
	/// </summary>
	public class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		private AnimationState playing;

		public AnimationState this[string name] => states.GetValueOrDefault(name);

		public void AddClip(string name, float length) => states[name] = new AnimationState { length = length };

		public bool IsPlaying(string name) => playing != null && playing == this[name];

		public void Play(string animation)
		{
			if (!IsPlaying(animation))
			{
				playing = states[animation];
				playing.time = 0;
			}
		}

		private void Update()
		{
			if (playing != null)
			{
				playing.time += playing.speed * Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// Gives off a particle each frame while emit is on.
	/// </summary>
	public class ParticleEmitter : Behaviour
	{
		public bool emit = true;
		public int particleCount;

		public void ClearParticles() => particleCount = 0;

		private void Update()
		{
			if (emit)
			{
				particleCount++;
			}
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;

		public RequireComponent(Type requiredComponent)
		{
			type = requiredComponent;
		}
	}

	public class ExecuteInEditMode : Attribute
	{
	}
}
