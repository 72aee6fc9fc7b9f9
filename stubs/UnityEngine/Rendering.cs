// Stands in for the Unity engine: renderers, materials, shaders, textures, meshes, text meshes,
// render settings, gizmos and particle systems. They are data holders: they keep what is set on
// them and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Any name yields a new shader with that name, so the result is never null; Unity returns
		/// null when no shader of that name exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>(), m_scales = new Dictionary<string, Vector2>();
		public Shader shader { get; set; }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { name = source.name; shader = source.shader; Copy(source); }
		void Copy(Material s)
		{
			m_colors = new Dictionary<string, Color>(s.m_colors); m_floats = new Dictionary<string, float>(s.m_floats);
			m_textures = new Dictionary<string, Texture>(s.m_textures);
			m_offsets = new Dictionary<string, Vector2>(s.m_offsets); m_scales = new Dictionary<string, Vector2>(s.m_scales);
		}
		internal override void AfterClone() { Copy(this); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public void SetColor(string propertyName, Color c) { m_colors[propertyName] = c; }
		public Color GetColor(string propertyName) { Color c; return m_colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetFloat(string propertyName, float v) { m_floats[propertyName] = v; }
		public float GetFloat(string propertyName) { float v; return m_floats.TryGetValue(propertyName, out v) ? v : 0f; }
		public void SetTexture(string propertyName, Texture t) { m_textures[propertyName] = t; }
		public Texture GetTexture(string propertyName) { Texture t; return m_textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTextureOffset(string propertyName, Vector2 o) { m_offsets[propertyName] = o; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureScale(string propertyName, Vector2 s) { m_scales[propertyName] = s; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return m_scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }
	}


	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public Texture2D(int width, int height) { this.width = width; this.height = height; m_pixels = new Color[Math.Max(0, width * height)]; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		/// <summary>Nothing is rendered here, so the screen reads as black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++) for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
		}
		/// <summary>A real PNG (8-bit RGBA) of the pixels.</summary>
		public byte[] EncodeToPNG()
		{
			System.IO.MemoryStream raw = new System.IO.MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++) { Color32 c = m_pixels[y * width + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
			}
			System.IO.MemoryStream z = new System.IO.MemoryStream();
			using (System.IO.Compression.ZLibStream zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			System.IO.MemoryStream png = new System.IO.MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] ihdr = new byte[13];
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(ihdr, width);
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), height);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void Chunk(System.IO.MemoryStream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(head, data.Length);
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head); s.Write(data);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in head.AsSpan(4).ToArray().Concat(data))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] c = new byte[4]; System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(c, ~crc); s.Write(c);
		}
		public Texture2D() : this(0, 0) { }
		internal override void AfterClone() { m_pixels = (Color[])m_pixels.Clone(); }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = c; }
		public void Apply() { }
	}

	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		List<int[]> m_submeshes = new List<int[]> { new int[0] };
		public Mesh() { }
		internal override void AfterClone()
		{
			m_vertices = (Vector3[])m_vertices.Clone(); m_submeshes = m_submeshes.Select(t => (int[])t.Clone()).ToList();
			uv = (Vector2[])uv?.Clone(); colors = (Color[])colors?.Clone(); normals = (Vector3[])normals?.Clone();
		}
		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }
		public int vertexCount { get { return m_vertices.Length; } }
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Bounds bounds { get; set; }
		public int subMeshCount
		{
			get { return m_submeshes.Count; }
			set { while (m_submeshes.Count < value) m_submeshes.Add(new int[0]); if (value >= 1 && m_submeshes.Count > value) m_submeshes.RemoveRange(value, m_submeshes.Count - value); }
		}
		/// <summary>
		/// Indices are stored without checking them against the vertex count, and bounds keep their
		/// old value; Unity rejects out-of-range indices with an error and recalculates bounds when
		/// triangles are assigned.
		/// </summary>
		public int[] triangles { get { return m_submeshes.SelectMany(t => t).ToArray(); } set { m_submeshes = new List<int[]> { (int[])(value ?? new int[0]).Clone() }; } }
		public void SetTriangles(int[] tris, int submesh) { if (submesh >= m_submeshes.Count) subMeshCount = submesh + 1; m_submeshes[submesh] = (int[])tris.Clone(); }
		public void SetTriangleStrip(int[] strip, int submesh)
		{
			List<int> t = new List<int>();
			for (int i = 0; i + 2 < strip.Length; i++)
				if (i % 2 == 0) t.AddRange(new[] { strip[i], strip[i + 1], strip[i + 2] }); else t.AddRange(new[] { strip[i + 1], strip[i], strip[i + 2] });
			SetTriangles(t.ToArray(), submesh);
		}
		public void Clear() { m_vertices = new Vector3[0]; m_submeshes = new List<int[]> { new int[0] }; uv = new Vector2[0]; colors = new Color[0]; normals = new Vector3[0]; bounds = new Bounds(); }
		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (Vector3 v in m_vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_vertices.Length];
			int[] t = triangles;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				Vector3 f = Vector3.Cross(m_vertices[t[i + 1]] - m_vertices[t[i]], m_vertices[t[i + 2]] - m_vertices[t[i]]);
				n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_mesh; bool m_own;
		public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; m_own = false; } }
		/// <summary>As in Unity, the first read makes the filter's own copy of a shared mesh.</summary>
		public Mesh mesh
		{
			get { if (m_mesh == null) { m_mesh = new Mesh(); m_own = true; } else if (!m_own) { m_mesh = (Mesh)Object.Instantiate(m_mesh); m_own = true; } return m_mesh; }
			set { m_mesh = value; m_own = true; }
		}
	}

	public class Renderer : Component
	{
		Material[] m_materials = new Material[0]; bool m_own;
		public bool enabled { get; set; } = true;
		/// <summary>
		/// Visibility here means only enabled and active in the hierarchy; Unity reports whether
		/// any camera renders the object, so an off-screen renderer reads false there but true
		/// here.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Material sharedMaterial { get { return m_materials.Length > 0 ? m_materials[0] : null; } set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; m_own = false; } }
		/// <summary>As in Unity, the first read makes the renderer's own copies of its materials.</summary>
		public Material material
		{
			get { MakeOwn(); if (m_materials.Length == 0) m_materials = new[] { new Material((Shader)null) }; return m_materials[0]; }
			set { sharedMaterial = value; m_own = true; }
		}
		public Material[] materials { get { MakeOwn(); return (Material[])m_materials.Clone(); } set { m_materials = (Material[])value.Clone(); m_own = true; } }
		void MakeOwn()
		{
			if (m_own) return;
			m_own = true;
			for (int i = 0; i < m_materials.Length; i++) if (m_materials[i] != null) m_materials[i] = new Material(m_materials[i]) { name = m_materials[i].name + " (Instance)" };
		}
		internal override void AfterClone() { m_materials = (Material[])m_materials.Clone(); }
		protected virtual Bounds LocalBounds() { MeshFilter f = GetComponent<MeshFilter>(); return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(); }
		public Bounds bounds
		{
			get
			{
				Bounds l = LocalBounds(); Vector3 e = l.extents;
				Bounds b = new Bounds(transform.TransformPoint(l.center - e), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(l.center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[2];
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		internal static void ResetState() { ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f); }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
			public float size { get; set; }
			public float rotation { get; set; }
			public Color32 color { get; set; }
		}

		/// <summary>
		/// Particles are never simulated: playing emits nothing over time, and stored particles
		/// neither move nor age, so they stay until Clear or SetParticles removes them;
		/// emissionRate, gravityModifier, duration and loop are only stored.
		/// </summary>
		List<Particle> m_particles = new List<Particle>();
		bool m_playing;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public float gravityModifier { get; set; }
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startLifetime { get; set; } = 5f;
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public int maxParticles { get; set; } = 1000;
		public bool isPlaying { get { return m_playing; } }
		internal override void AfterClone() { m_particles = new List<Particle>(m_particles); }
		ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) p.m_playing = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) p.m_playing = false; }
		/// <summary>
		/// Pause affects only this system, whereas Unity's Pause includes child systems by default,
		/// as Play and Stop do here.
		/// </summary>
		public void Pause() { m_playing = false; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) p.m_particles.Clear(); }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { return Family(withChildren).Any(p => p.m_playing || p.m_particles.Count > 0); }
		public void Emit(int count)
		{
			// Each emitted particle starts exactly at the transform's position and moves along its
			// forward axis at startSpeed; Unity places and aims particles by the emitter's shape,
			// with randomness. Emission stops silently once maxParticles is reached.
			for (int i = 0; i < count && m_particles.Count < maxParticles; i++)
				m_particles.Add(new Particle { position = transform.position, velocity = transform.forward * startSpeed, lifetime = startLifetime, startLifetime = startLifetime, size = startSize, color = Color.white });
		}
		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, m_particles.Count);
			for (int i = 0; i < n; i++) particles[i] = m_particles[i];
			return n;
		}
		public void SetParticles(Particle[] particles, int size) { m_particles = particles.Take(size).Where(p => p.lifetime > 0).ToList(); }
	}
}
