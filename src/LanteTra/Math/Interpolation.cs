/*
 * Stateless curve helpers: Bezier evaluation for floats and Vector3, the cubic Bezier derivative,
 * and cubic Hermite blends, each taking a parameter where 0 gives the start and 1 the end.
 */
using System;
using UnityEngine;

namespace LanteTra.Math
{
	public struct Interpolation
	{
		/// <summary>
		/// The weights are (1-t)², 2t(1-t) and t², which sum to 1; at t = 0.5 the result is
		/// 0.25·src + 0.5·p + 0.25·dst.
		/// </summary>
		public static float BezierQuadratic(float src, float p, float dst, float t)
		{
			var mt = 1-t;
			return mt*mt*src + 2 *t*mt * p + t*t * dst ; 
		}
		public static Vector3 BezierQuadratic(Vector3 src,Vector3 p ,Vector3 dst, float t)
		{
			var mt = 1-t;
			return new Vector3( 
			                   + mt*mt*src.x + 2 * t*mt* p.x + t*t* dst.x, 
			                   + (1-t)*(1-t)*src.y + 2 *t*(1-t)*p.y + t*t*dst.y, 
			                   + (1-t)*(1-t)*src.z + 2 *t*(1-t)*p.z + t*t*dst.z 
			                   );
		}
		public static Vector3 BezierCubic(Vector3 src,Vector3 p1, Vector3 p2 ,Vector3 dst, float t){
			var mt = 1-t;
			return new Vector3( 
			                   + mt*mt*mt*src.x + 3 * t*mt*mt* p1.x + 3*t*t*mt*p2.x + t*t*t* dst.x, 
			                   + mt*mt*mt*src.y + 3 * t*mt*mt* p1.y + 3*t*t*mt*p2.y + t*t*t* dst.y, 
			                   + mt*mt*mt*src.z + 3 * t*mt*mt* p1.z + 3*t*t*mt*p2.z + t*t*t* dst.z 
			                   );

		}
		/// <summary>
		/// Derivative of BezierCubic with respect to t: at t = 0 it is 3·(p1-src) and at t = 1 it
		/// is 3·(dst-p2), so it gives the direction of travel along the curve.
		/// </summary>
		public static Vector3 BezierCubicTangent(Vector3 src,Vector3 p1, Vector3 p2 ,Vector3 dst, float t){
			var mt = 1-t;
			return new Vector3( 
			                   + 3*mt*mt*(p1.x-src.x) + 6 * mt*t* (p2.x-p1.x) + 3*t*t*(dst.x-p2.x), 
			                   + 3*mt*mt*(p1.y-src.y) + 6 * mt*t* (p2.y-p1.y) + 3*t*t*(dst.y-p2.y), 
			                   + 3*mt*mt*(p1.z-src.z) + 6 * mt*t* (p2.z-p1.z) + 3*t*t*(dst.z-p2.z) 
			                   );
			
		}

		/// <summary>
		/// Runs from 0 at time 0 to 1 at time 1; the h00 term makes the slope at the start equal t1
		/// and the h10 term makes the slope at the end equal t2, since the other terms have zero
		/// slope at those ends.
		/// </summary>
		public static float HermiteCubicSimple(float t1,float t2,float time)
		{
			var ts = time * time;
			var tc = ts*time;
			
			var h00 = tc-2*ts+time;
			var h10 = tc - ts;
			var h01 = (-2)*tc+3*ts;
			
			return h00*t1+  h10*t2+  h01;
		}



		/// <summary>
		/// t is normalised between the two keys; the tangents are multiplied by the key time span
		/// dt to turn slope per unit of time into slope per unit of t, and the result equals
		/// keyframe0.value at t = 0 and keyframe1.value at t = 1.
		/// </summary>
		private float HermiteCubic(float t, Keyframe keyframe0, Keyframe keyframe1)
		{
			var dt = keyframe1.time - keyframe0.time;
			var m0 = keyframe0.outTangent*dt;
			var m1 = keyframe1.inTangent *dt;
			var t2 = t*t;
			var t3 = t2*t;
			var a = 2 *t3 -3*t2 +1;
			var b = t3 - 2*t2 + t;
			var c = t3 - t2;
			var d = -2*t3+3*t2;
			return a*keyframe0.value + 
				b*m0  + 
				c*m1+ 
				d*keyframe1.value;
		}
		


	}
}
