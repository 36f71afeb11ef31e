using LanteTra.UI;
using UnityEngine;

namespace Durak.UI
{
	/// <summary>
	/// The burning tip of the table timer's wick: a particle element on a copy of the prefab
	/// "Prefabs/fitilFire", loaded once by PreloadPrefab at start.
	/// </summary>
	public class fitilFire : Particles
	{
		static GameObject prefab;

		public static void PreloadPrefab()
		{
			prefab = Load("Prefabs/fitilFire");
		}

		protected static GameObject Load(string path)
		{
			return Resources.Load(path, typeof(GameObject)) as GameObject;
		}

		protected override CashedObject InitGO()
		{
			return new CashedObject(GameObject.Instantiate(prefab) as GameObject);
		}

		public fitilFire()
		{
			SetParticleSize(new Unit(0.03f, SUnit.screenHeight)).Play();
		}
	}
}
