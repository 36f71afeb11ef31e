using LanteTra.UI;
using UnityEngine;

namespace Durak.UI
{
	/// <summary>
	/// The sparks flying off the table timer's wick: like fitilFire, on the prefab
	/// "Prefabs/fitilSpark", with smaller particles.
	/// </summary>
	public class fitilSpark : fitilFire
	{
		static GameObject prefab;

		public static new void PreloadPrefab()
		{
			prefab = Load("Prefabs/fitilSpark");
		}

		protected override CashedObject InitGO()
		{
			return new CashedObject(GameObject.Instantiate(prefab) as GameObject);
		}

		public fitilSpark()
		{
			SetParticleSize(new Unit(0.008f, SUnit.screenHeight));
		}
	}
}
