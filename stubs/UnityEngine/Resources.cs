// Stands in for the Unity engine: Resources and TextAsset. A text asset is read from a folder named
// Resources under Application.dataPath (the running assembly's folder), as the engine reads every
// Resources folder of the project; any other asset (prefab, texture, material, ...) is art that
// is not here, so it loads as a blank placeholder of the asked type named after the asset.
// Resources.Provide(path, asset) is the one entry for the host and tests: it supplies the asset that
// a Resources path loads (as a project's Resources folder would hold it, e.g. a prefab with the
// game's components); a provided GameObject is taken out of the scene, as a prefab is not in it.
// EngineLoop.Reset forgets what was provided.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_bytes = new byte[0];
		public string text { get { return Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }
		public override string ToString() { return text; }
	}

	public sealed class Resources
	{
		static readonly string[] s_textExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm", ".yaml" };
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		internal static IEnumerable<Object> Loaded() { return s_cache.Values.Where(o => o); }
		static readonly Dictionary<string, Object> s_provided = new Dictionary<string, Object>();
		internal static void ResetState() { s_cache.Clear(); s_provided.Clear(); }

		public static void Provide(string path, Object asset)
		{
			GameObject go = asset as GameObject;
			if (go != null)
				foreach (Transform t in go.transform.SelfAndDescendants()) t.gameObject.m_inScene = false;
			s_provided[path] = asset;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.FullName;
			Object o;
			if (s_provided.TryGetValue(path, out o) && o && systemTypeInstance.IsInstanceOfType(o)) return o;
			if (s_cache.TryGetValue(key, out o) && o) return o;
			o = Make(path, systemTypeInstance);
			if (o is not null) s_cache[key] = o;
			return o;
		}

		static Object Make(string path, Type type)
		{
			string assetName = Path.GetFileName(path);
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				foreach (string folder in Directory.GetDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories))
					foreach (string ext in s_textExtensions)
						if (File.Exists(Path.Combine(folder, path) + ext)) return new TextAsset { name = assetName, m_bytes = File.ReadAllBytes(Path.Combine(folder, path) + ext) };
				if (type == typeof(TextAsset)) return null;
			}
			if (type == typeof(Object) || type == typeof(GameObject))
				return new GameObject(assetName, false);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				GameObject go = new GameObject(assetName, false);
				return go.AddComponent(type);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				ScriptableObject so = ScriptableObject.CreateInstance(type); so.name = assetName; return so;
			}
			if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
			{
				Object obj = type == typeof(Material) ? new Material((Shader)null) : (Object)Activator.CreateInstance(type, true);
				obj.name = assetName;
				return obj;
			}
			return null;
		}

		/// <summary>Every live object of the type: inactive ones and loaded assets too.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type) { return EngineLoop.FindObjects(type, true); }
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (string k in s_cache.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToList()) s_cache.Remove(k);
		}
	}
}
