// Part of the stand-in for Unity's engine (headless, no renderer).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		/// <summary>Every name is found: one placeholder per name.</summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!found.TryGetValue(name, out s) || !s)
				found[name] = s = new Shader { name = name };
			return s;
		}
	}
}
