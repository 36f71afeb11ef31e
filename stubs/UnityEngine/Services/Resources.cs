// Part of the stand-in for Unity's engine (headless, no renderer).
//
// Resources reads the folder the host names (UnityStandIn.Engine.resourcesFolder). A path is
// looked up without extension, as in Unity:
//   <path>.prefab.txt                   a GameObject tree (format below)
//   <path>.txt .fnt .json .xml .bytes .js .csv
//                                       a TextAsset (the file's bytes)
//   <path>.png .jpg                     a Texture2D with the image's size (pixels are not kept)
//   <path>.texture.txt                  a Texture2D whose size is the file's "WIDTH HEIGHT"
//   <path>.wav .ogg .mp3                a blank AudioClip (the file is not read)
// A Texture asked for at a path that only has a BMFont description takes its size from
// "scaleW=N scaleH=N". Whatever else is asked for is a blank placeholder (named as the last path
// segment): by the requested type, or for an untyped Load by the first folder: sound, music ->
// AudioClip; materials -> Material; texture, textures -> Texture2D; Prefabs -> GameObject;
// shaders -> Shader; meshes -> Mesh. A blank texture is 256x256. Anything else missing is null.
//
// Prefab description, one line per object, '#' starts a comment:
//   PATH  PX PY PZ  [RX RY RZ  [SX SY SZ]]  [box CX CY CZ SX SY SZ]  [particles]
// PATH is "." for the root or the child's path below it ("dummy_cardOnTable/0"); objects on the
// way are made when missing. P is the local position, R the local Euler angles in degrees, S the
// local scale (default 1 1 1). "box" adds a BoxCollider (center, size in local units),
// "particles" a ParticleSystem with its ParticleSystemRenderer. Every object gets a MeshFilter
// and a MeshRenderer (with a blank material), as the code reads renderers of prefab parts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly string[] textExt = { ".txt", ".fnt", ".json", ".xml", ".bytes", ".js", ".csv" };
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			path = path.Replace('\\', '/').Trim('/');
			Type fileType = FileType(path), type = systemTypeInstance;
			if (type == typeof(Object))
				type = fileType ?? PlaceholderType(path);
			else if (fileType != null && type.IsAssignableFrom(fileType))
				type = fileType;
			if (type == null)
				return null;
			string key = path + "|" + type.FullName;
			Object o;
			if (cache.TryGetValue(key, out o) && o)
				return o;
			o = Make(path, type);
			if (o != null)
				cache[key] = o;
			return o;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

		/// <summary>Every file asset under the folder and its subfolders that is of the type.</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = path.Replace('\\', '/').Trim('/');
			string dir = Path.Combine(Root, path);
			List<Object> list = new List<Object>();
			if (!Directory.Exists(dir))
				return list.ToArray();
			HashSet<string> seen = new HashSet<string>();
			foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
			{
				string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
				string asset = StripExtension(rel);
				Type ft = asset == null ? null : FileType(asset);
				if (ft != null && systemTypeInstance.IsAssignableFrom(ft) && seen.Add(asset))
					list.Add(Load(asset, ft));
			}
			return list.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (string key in cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList())
				cache.Remove(key);
		}

		/// <summary>Forgets the loaded assets; later loads read the files again.</summary>
		public static void UnloadUnusedAssets() { cache.Clear(); }

		static string Root { get { return UnityStandIn.Engine.resourcesFolder; } }

		static string StripExtension(string rel)
		{
			if (rel.EndsWith(".prefab.txt", StringComparison.OrdinalIgnoreCase))
				return rel.Substring(0, rel.Length - 11);
			if (rel.EndsWith(".texture.txt", StringComparison.OrdinalIgnoreCase))
				return rel.Substring(0, rel.Length - 12);
			string ext = Path.GetExtension(rel);
			return ext.Length == 0 ? null : rel.Substring(0, rel.Length - ext.Length);
		}

		static string Find(string path, params string[] exts)
		{
			foreach (string ext in exts)
			{
				string f = Path.Combine(Root, path + ext);
				if (File.Exists(f))
					return f;
			}
			return null;
		}

		// the type the files at the path give, or null
		static Type FileType(string path)
		{
			if (Find(path, ".prefab.txt") != null)
				return typeof(GameObject);
			if (Find(path, ".png", ".jpg", ".texture.txt") != null)
				return typeof(Texture2D);
			if (Find(path, textExt) != null)
				return typeof(TextAsset);
			if (Find(path, ".wav", ".ogg", ".mp3") != null)
				return typeof(AudioClip);
			return null;
		}

		static Object Make(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Object o;
			if (type.IsAssignableFrom(typeof(GameObject)))
				o = LoadPrefab(Find(path, ".prefab.txt"), name);
			else if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string f = Find(path, textExt);
				if (f == null)
					return null;
				o = new TextAsset(File.ReadAllBytes(f));
			}
			else if (type.IsAssignableFrom(typeof(Texture2D)))
				o = LoadTexture(path);
			else if (type.IsAssignableFrom(typeof(Material)))
				o = new Material(Shader.Find("Standard"));
			else if (type.IsAssignableFrom(typeof(AudioClip)))
				o = new AudioClip();
			else if (type.IsAssignableFrom(typeof(Shader)))
				o = Shader.Find(path);
			else if (type.IsAssignableFrom(typeof(Mesh)))
				o = new Mesh();
			else
				return null;
			o.name = name;
			return o;
		}

		static Type PlaceholderType(string path)
		{
			switch (path.Split('/')[0].ToLowerInvariant())
			{
				case "sound":
				case "music": return typeof(AudioClip);
				case "materials": return typeof(Material);
				case "texture":
				case "textures": return typeof(Texture2D);
				case "prefabs": return typeof(GameObject);
				case "shaders": return typeof(Shader);
				case "meshes": return typeof(Mesh);
				default: return null;
			}
		}

		static Texture2D LoadTexture(string path)
		{
			Texture2D t = new Texture2D(256, 256);
			string f = Find(path, ".png", ".jpg");
			if (f != null)
				t.LoadImage(File.ReadAllBytes(f));
			else if ((f = Find(path, ".texture.txt")) != null)
			{
				string[] wh = File.ReadAllText(f).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				t.width = int.Parse(wh[0], CultureInfo.InvariantCulture);
				t.height = int.Parse(wh[1], CultureInfo.InvariantCulture);
			}
			else if ((f = Find(path, textExt)) != null)
			{
				string text = File.ReadAllText(f);
				Match w = Regex.Match(text, @"\bscaleW=(\d+)"), h = Regex.Match(text, @"\bscaleH=(\d+)");
				if (w.Success && h.Success)
				{
					t.width = int.Parse(w.Groups[1].Value, CultureInfo.InvariantCulture);
					t.height = int.Parse(h.Groups[1].Value, CultureInfo.InvariantCulture);
				}
			}
			return t;
		}

		static GameObject LoadPrefab(string file, string name)
		{
			GameObject root = Node(name);
			if (file == null)
				return root;
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Split('#')[0].Trim();
				if (line.Length == 0)
					continue;
				string[] tok = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				Transform t = root.transform;
				if (tok[0] != ".")
					foreach (string part in tok[0].Split('/'))
					{
						Transform c = t.Find(part);
						if (c == null)
						{
							c = Node(part).transform;
							c.SetParent(t, false);
						}
						t = c;
					}
				List<float> nums = new List<float>();
				int i = 1;
				for (; i < tok.Length && IsNumber(tok[i]); i++)
					nums.Add(Num(tok[i]));
				if (nums.Count != 3 && nums.Count != 6 && nums.Count != 9)
					throw new FormatException(file + ": expected 3, 6 or 9 numbers in \"" + line + "\"");
				t.localPosition = new Vector3(nums[0], nums[1], nums[2]);
				if (nums.Count >= 6)
					t.localRotation = Quaternion.Euler(nums[3], nums[4], nums[5]);
				if (nums.Count == 9)
					t.localScale = new Vector3(nums[6], nums[7], nums[8]);
				for (; i < tok.Length; i++)
				{
					if (tok[i] == "box" && i + 6 < tok.Length)
					{
						BoxCollider box = t.gameObject.AddComponent<BoxCollider>();
						box.center = new Vector3(Num(tok[i + 1]), Num(tok[i + 2]), Num(tok[i + 3]));
						box.size = new Vector3(Num(tok[i + 4]), Num(tok[i + 5]), Num(tok[i + 6]));
						i += 6;
					}
					else if (tok[i] == "particles")
					{
						t.gameObject.AddComponent<ParticleSystem>();
						t.gameObject.AddComponent<ParticleSystemRenderer>().sharedMaterial = new Material(Shader.Find("Particles"));
					}
					else
						throw new FormatException(file + ": unknown \"" + tok[i] + "\" in \"" + line + "\"");
				}
			}
			return root;
		}

		static GameObject Node(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
			return go;
		}

		static bool IsNumber(string s) { float f; return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f); }
		static float Num(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }
	}
}
