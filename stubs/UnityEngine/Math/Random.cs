// Part of the stand-in for Unity's engine (headless, no renderer).
namespace UnityEngine
{
	public sealed class Random
	{
		static readonly System.Random rnd = new System.Random(0);

		public static int Range(int min, int max) { return min >= max ? min : rnd.Next(min, max); }
		public static float value { get { return (float)rnd.NextDouble(); } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				float a = value * Mathf.PI * 2f, r = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
			}
		}
	}
}
