/*
 * Wraps a ParticleSystem found under the element's game object and adopts its renderer material as
 * a shared material. Size and speed take pixel values as given and scale screenHeight values by
 * GUI.active.screenHeight. Other unit types are ignored. onEmitterInited fires once, on the first
 * Update after base.Update.
 */
using UnityEngine;
using System;

namespace LanteTra.UI
{
	public class Particles : Element
	{
		protected ParticleSystem emitter;
        private bool emitterInited;

		public Particles()
		{
			gameObject.name = "Particles " + iUID;

			emitter = gameObject.GetComponentInChildren<ParticleSystem>();
            if (emitter == null)
                throw new Exception("Particle element have not particle system");

			ParticleSystemRenderer pr = emitter.gameObject.GetComponent<ParticleSystemRenderer> ();
			material = pr.sharedMaterial;
			materialIsShared = true;
		}


        public event Action<Particles> onEmitterInited;

		public Particles SetParticleSize(Unit size)
		{
			switch(size.type)
			{
				case SUnit.pixel: emitter.startSize = size.value;
					break;
				case SUnit.screenHeight:
					emitter.startSize = size.value * GUI.active.screenHeight;
					break;
			}

			return this;
		}

		public Particles SetParticleSpeed(Unit speed)
		{
			switch(speed.type)
			{
			case SUnit.pixel: emitter.startSpeed = speed.value;
				break;
			case SUnit.screenHeight: 
				emitter.startSpeed = speed.value * GUI.active.screenHeight;
				break;
			}

			return this;
		}

		public Particles Play()
		{
			emitter.Play();
			return this;
		}

		public Particles Stop()
		{
			emitter.Stop();
			return this;
		}

		public Particles Emit(int particlesCount)
		{
			emitter.Emit(particlesCount);
			return this;
		}

        protected override CashedObject InitGO()
        {
            // Any call here throws.
            throw new System.Exception("Particles element must create game objects");
        }


		public override Element SetSize (Vector2 v2NS)
		{
			if(v2NS!=v2Size)
			{
				// The element size becomes the transform scale, with z set to 0.
				goTransform.localScale = new Vector3 (v2NS.x, v2NS.y, 0);
			}
			base.SetSize (v2NS);
			return this;
		}

		public Particles DetachParticles(float destroyTimer)
		{
			// The object is captured before DetachObject, so the object that is detached is the
			// one destroyed after destroyTimer seconds.
			GameObject go = cashedObject.gameObject;
			this.cashedObject.DetachObject ();
			GameObject.Destroy (go, destroyTimer);
			return this;
		}

		public override void Update ()
		{
			base.Update ();
            if(!emitterInited)
            {
                emitterInited = true;
                if (onEmitterInited != null)
                    onEmitterInited(this);
            }

		}
    }
}
