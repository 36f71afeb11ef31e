/*
 * Parses a curve from text: CurveDeserealize splits it into keys and builds one Keyframe per key
 * from four numbers, each read by Num.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace LanteTra.Tools.Unity
{
	public static class Common
	{
		/// <summary>
		/// Reads a curve written as keys "time:value:inTangent:outTangent" separated by ';', with
		/// invariant-culture numbers, e.g. "0:0:0:0;1:1:0:0".
		/// </summary>
		public static AnimationCurve CurveDeserealize(string data)
		{
			// Empty entries are dropped, so a trailing or doubled ';' adds no key.
			string[] keys = data.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			var frames = new Keyframe[keys.Length];
			for (int i = 0; i < keys.Length; i++)
			{
				string[] v = keys[i].Split(':');
				if (v.Length != 4)
					throw new FormatException("Curve key needs 4 numbers: " + keys[i]);
				frames[i] = new Keyframe(Num(v[0]), Num(v[1]), Num(v[2]), Num(v[3]));
			}
			return new AnimationCurve(frames);
		}

		static float Num(string s)
		{
			// Surrounding spaces are allowed, but a comma decimal such as "0,5" throws
			// FormatException.
			return float.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}
}
