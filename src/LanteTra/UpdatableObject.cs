/*
 * Wraps a per-frame callback as an IUpdatableObject that Application calls while the object is
 * registered. UpdatableObject runs the callback in BeforeUpdate and UpdatableObject_After runs it
 * in AfterUpdate; the other hook does nothing. Enable registers the object and Disable removes it,
 * and both return it for chaining. With a positive duration the object counts down by each frame's
 * delta, removes itself and then calls onComplited. Zero or the default -1 means it runs until
 * Disable.
 */
using UnityEngine;

namespace LanteTra
{
    public class UpdatableObject : IUpdatableObject
    {
        System.Action<float> callback;

        bool removable;
        float duration;

        public System.Action onComplited;

        public UpdatableObject(System.Action<float> action, float duration = -1)
        {
            this.callback = action;
            removable = duration > 0;
            this.duration = duration;
        }

        public UpdatableObject Enable()
        {
            Application.RegisterUpdatableObject(this);
            return this;
        }

        public UpdatableObject Disable()
        {
            Application.RemoveUpdatableObject(this);
            return this;
        }

        /// <summary>
        /// The callback runs before the countdown, so the last frame still gets it. With duration
        /// 0.5 and steps of 0.2 it runs three times, leaving -0.1, and is then removed.
        /// </summary>
        public void BeforeUpdate(float deltaTime)
        {
            callback(deltaTime);

            if(removable)
            {
                duration -= deltaTime;

                if(duration <= 0)
                {
                    Application.RemoveUpdatableObject(this);

                    if(onComplited != null)
                        onComplited();
                }
            }
        }

        public void AfterUpdate(float deltaTime)
        {
        }
    }

    public class UpdatableObject_After : IUpdatableObject
    {
        System.Action<float> callback;

        bool removable;
        float duration;

        public System.Action onComplited;

        public UpdatableObject_After(System.Action<float> action, float duration = -1)
        {
            this.callback = action;
            removable = duration > 0;
            this.duration = duration;
        }

        public UpdatableObject_After Enable()
        {
            Application.RegisterUpdatableObject(this);
            return this;
        }

        public UpdatableObject_After Disable()
        {
            Application.RemoveUpdatableObject(this);
            return this;
        }

        public void BeforeUpdate(float deltaTime)
        {
        }

        public void AfterUpdate(float deltaTime)
        {
            callback(deltaTime);

            if(removable)
            {
                duration -= deltaTime;

                if(duration <= 0)
                {
                    Application.RemoveUpdatableObject(this);

                    if(onComplited != null)
                        onComplited();
                }
            }
        }
    }
}
