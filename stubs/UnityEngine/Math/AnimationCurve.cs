// Part of the stand-in for Unity's engine (headless, no renderer).
namespace UnityEngine
{
	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public sealed class AnimationCurve
	{
		Keyframe[] _keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			_keys = (Keyframe[])(keys ?? new Keyframe[0]).Clone();
			System.Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
		}

		/// <summary>Cubic Hermite between the surrounding keys, clamped outside them (Unity's default wrap).</summary>
		public float Evaluate(float time)
		{
			int n = _keys.Length;
			if (n == 0)
				return 0f;
			// Unity's curve can also loop or ping-pong outside its keys through preWrapMode and
			// postWrapMode; this stub has no wrap modes, so it always clamps to the end keys.
			if (time <= _keys[0].time)
				return _keys[0].value;
			if (time >= _keys[n - 1].time)
				return _keys[n - 1].value;
			int i = 1;
			while (_keys[i].time < time)
				i++;
			Keyframe k0 = _keys[i - 1], k1 = _keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
				return k1.value;
			float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * dt
				+ (t3 - t2) * k1.inTangent * dt + (-2f * t3 + 3f * t2) * k1.value;
		}
	}
}
