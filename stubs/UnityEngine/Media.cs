// Stand-in for Unity's renderers, meshes, materials, sprites, textures, audio, animators and
// particles. Nothing is drawn or heard: each keeps the values set and the calls made, so that a
// run can read them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public Material sharedMaterial;
		/// <summary>
		/// Returns the shared material itself, unlike Unity, whose material getter makes a copy for
		/// this renderer and assigns it.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		/// <summary>Whether a camera sees it: the host sets it, then sends OnBecameVisible or OnBecameInvisible.</summary>
		public bool isVisible { get; set; }
		public Bounds bounds;
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public float startWidth, endWidth;
		public Color startColor = Color.white, endColor = Color.white;

		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Returns the shared mesh itself, unlike Unity, whose mesh getter duplicates a shared mesh
		/// on first access.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		int[] m_Triangles = new int[0];

		/// <summary>Copies in and out, as Unity's mesh arrays do.</summary>
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); } }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader with the asked name, where Unity gives null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Material(Shader shader) { this.shader = shader; }
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object { }

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; Host.Played(this); }
		public void Stop() { isPlaying = false; }
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		/// <summary>The state last asked for with Play.</summary>
		public string playing;

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { playing = stateName; }
	}

	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
