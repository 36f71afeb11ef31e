using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace LanteTra.UI
{
	/// <summary>
	/// A texture with named sprite regions, kept by name once locked.
	///
	/// On disk, an atlas locked with LockTemporary(path, name) is two Resources entries under
	/// path (e.g. "texture/atlas/mainmenu/"):
	///   atlas    the texture;
	///   sprites  a text file, one entry a line, fields split by spaces or tabs:
	///              size W H          (optional) the texture size in pixels the rects refer to;
	///                                without it the loaded texture's own size is used;
	///              name x y w h      a sprite rect in texture pixels, top-left origin, y down.
	///            Blank lines and lines starting with '#' are skipped; numbers use '.' decimals.
	/// Sprite sizes come out in screen heights against a 1334 px reference (see AtlasSprite).
	///
	/// A sprite name the description lacks (or every name, when there is no description) still
	/// answers: a sprite covering the whole texture with the default size of 64 x 64 reference
	/// pixels, made once per name and shared like a real one, so the UI lays out. ContainsSprite
	/// tells the two apart.
	/// </summary>
	public class Atlas
	{
		const float defaultSpriteSize = 64f;
		static readonly Dictionary<string, Atlas> locked = new Dictionary<string, Atlas>();

		public readonly string name;
		readonly Texture texture;
		readonly float texWidth, texHeight;
		readonly Dictionary<string, AtlasSprite> sprites = new Dictionary<string, AtlasSprite>();
		readonly Dictionary<string, AtlasSprite> substitutes = new Dictionary<string, AtlasSprite>();

		Atlas(string path, string name)
		{
			this.name = name;
			texture = Resources.Load<Texture>(path + "atlas");
			texWidth = texture != null ? texture.width : 1024f;
			texHeight = texture != null ? texture.height : 1024f;
			TextAsset description = Resources.Load<TextAsset>(path + "sprites");
			if (description == null)
				return;
			foreach (string line in description.text.Split('\n'))
			{
				string[] fields = line.Trim().Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
				if (fields.Length == 0 || fields[0].StartsWith("#"))
					continue;
				if (fields[0] == "size" && fields.Length == 3)
				{
					texWidth = Number(fields[1]);
					texHeight = Number(fields[2]);
				}
				else if (fields.Length == 5)
					sprites[fields[0]] = new AtlasSprite(fields[0], texture, Number(fields[1]), Number(fields[2]), Number(fields[3]), Number(fields[4]), texWidth, texHeight);
				else
					Debug.LogWarning("Atlas " + name + ": bad line '" + line.Trim() + "'");
			}
		}

		static float Number(string s)
		{
			return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Loads the atlas at resourcePath and keeps it under name. Locking a name again keeps the
		/// atlas already there.
		/// </summary>
		public static void LockTemporary(string resourcePath, string name)
		{
			if (!locked.ContainsKey(name))
				locked[name] = new Atlas(resourcePath.EndsWith("/") ? resourcePath : resourcePath + "/", name);
		}

		/// <summary>
		/// An atlas not locked yet is loaded from the usual place, "texture/atlas/name/".
		/// </summary>
		public static Atlas Get(string name)
		{
			LockTemporary("texture/atlas/" + name + "/", name);
			return locked[name];
		}

		public bool ContainsSprite(string spriteName)
		{
			return sprites.ContainsKey(spriteName);
		}

		public AtlasSprite this[string spriteName]
		{
			get
			{
				AtlasSprite s;
				if (sprites.TryGetValue(spriteName, out s) || substitutes.TryGetValue(spriteName, out s))
					return s;
				s = new AtlasSprite(spriteName, texture, 0, 0, texWidth, texHeight, texWidth, texHeight);
				s.width = s.height = new Unit(defaultSpriteSize / AtlasSprite.referenceHeight, SUnit.screenHeight);
				substitutes[spriteName] = s;
				Debug.LogWarning("Atlas " + name + " has no sprite '" + spriteName + "'");
				return s;
			}
		}
	}
}
