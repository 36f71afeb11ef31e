/*
 * Plays frame animations from a sprite-sheet texture onto a TexturedRect. A SpriteClip gives a
 * frame range, duration and frame pixel size. Assigning it to SpriteAnimator.clip derives frames
 * per row and per-frame UV size, and the first assignment also sets the target's texture rect.
 * While playing, Update advances time by speed and handles each edge by stopping, reversing or
 * wrapping according to loop mode and count, raising onStateChanged. It then calls Sample, which
 * turns time into a frame index and writes that frame's grid offset into textureOffsetScale. A
 * clip must be assigned before sampling or reading currentFrame.
 */
using System;
using LanteTra.Math;
using UnityEngine;

namespace LanteTra.UI
{
    public class SpriteClip
    {
        //[TEXT frames index, when animation start play]
        public readonly int startFrame;

        //[TEXT frames index, when animation reach and]
        public readonly int endFrame;

        /// <summary>
        /// Frame steps, endFrame - startFrame: frames 10 to 20 give 10, so normalized time 1 lands
        /// on endFrame.
        /// </summary>
        public readonly int frameLength;
        /// <summary>
        /// Duration in the same units as SpriteAnimator.time, which advances by
        /// speed*Time.deltaTime.
        /// </summary>
        public readonly float length;
        public readonly Texture clipTexture;
        public readonly Vector2 framePixelSize;
        /// <summary>
        /// Default to the frame pixel size through Unit's single-value constructor; the second
        /// constructor overrides them.
        /// </summary>
        public readonly Unit width;
        public readonly Unit height;

        public SpriteClip(int startFrame, int endFrame, float length, Texture clipTexture, Vector2 framePixelSize)
        {
            this.startFrame = startFrame;
            this.endFrame = endFrame;
            this.length = length;
            this.clipTexture = clipTexture;
            frameLength = this.endFrame - this.startFrame;
            this.framePixelSize = framePixelSize;
            width = new Unit(framePixelSize.x);
            height = new Unit(framePixelSize.y);
        }

        public SpriteClip(int startFrame, int endFrame, float length, Texture clipTexture, Vector2 framePixelSize,
            Unit width, Unit height)
            : this(startFrame, endFrame, length, clipTexture, framePixelSize)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class SpriteAnimator
    {
        private int frameRowCount;
        private float frameSizeU;
        private float frameSizeV;
        private float clipLength;
        public float time;
        public SpriteAnimatorLoopMode loopMode;
        public float speed;
        private TexturedRect _targetRect;
        private SpriteClip _clip;
        /// <summary>
        /// Only an exact match with size makes PrepareUV copy the clip's width and height to the
        /// target.
        /// </summary>
        private ApriteAnimatorAffect affectMask;
        /// <summary>
        /// Total passes before ending; zero or less means no limit. With repeat and loopCount 2,
        /// the first end loops and the second stops.
        /// </summary>
        public int loopCount;
        private int currentLoopIndex;
        private bool _isPlaying;

        public event Action<SpriteAnimator, SpriteAnimatorEvent> onStateChanged;

        public SpriteAnimator(TexturedRect target)
        {
            _targetRect = target;
            speed = 1;
            loopMode = SpriteAnimatorLoopMode.none;
        }

        public float normalizedTime
        {
            get { return time/clipLength; }
            set
            {
                time = clipLength*value;
                Sample();
            }
        }

        public int currentFrame
        {
            get
            {
                // Example: startFrame 10, frameLength 10, length 2, time 0.6 gives normalized 0.3,
                // three steps, frame 13.
                return _clip.startFrame + Mathf.RoundToInt(normalizedTime*_clip.frameLength);
            }
            set
            {
                // Inverse of the getter: frame 13 in that clip gives (3/10)*2 = 0.6. A zero-step
                // clip pins time to 0 instead of dividing by zero.
                if (_clip.frameLength == 0)
                    time = 0;
                else
                    time = ((float) (value - _clip.startFrame)/_clip.frameLength)*clipLength;
                Sample();
            }
        }

        public bool isPlaying
        {
            get { return _isPlaying; }
        }

        public SpriteClip clip
        {
            get { return _clip; }
            set
            {
                // Only the first clip sets up the target's texture; later clips leave it as is
                // unless PrepareUV is called.
                var setupUV = _clip == null;
                time = 0f;
                _clip = value;
                // Frames per row, with frame width rounded to whole pixels: 512 wide with 64-pixel
                // frames gives 8, and frameSizeU 0.125.
                frameRowCount = value.clipTexture.width/(int) (value.framePixelSize.x + 0.5f);
                frameSizeU = value.framePixelSize.x/value.clipTexture.width;
                frameSizeV = value.framePixelSize.y/value.clipTexture.height;
                clipLength = value.length;
                if (setupUV)
                    PrepareUV();
                if (onStateChanged != null)
                    onStateChanged(this, SpriteAnimatorEvent.clipChanged);
            }
        }

        public SpriteAnimator PrepareUV()
        {
            var tex = _clip.clipTexture;
            // A frame-sized pixel rect starting at x 0, its vertical span from tex.height minus
            // frame height to tex.height; Sample then shifts it by offset.
            _targetRect.SetTexture(tex,
                new StyleRect(0, tex.height - _clip.framePixelSize.y, _clip.framePixelSize.x, tex.height, SUnit.pixel));
            if (affectMask == ApriteAnimatorAffect.size)
            {
                _targetRect.width = _clip.width;
                _targetRect.height = _clip.height;
            }
            return this;
        }



        public void Play()
        {
            // Keeps the current time and speed; only the loop counter restarts.
            _isPlaying = true;
            currentLoopIndex = 0;
        }

        public void Play(float time, float speed = 1)
        {
            _isPlaying = true;
            this.time = time;
            this.speed = speed;
            currentLoopIndex = 0;
        }

        public void Stop()
        {
            _isPlaying = false;
        }

        public SpriteAnimator SetAffect(ApriteAnimatorAffect affect)
        {
            affectMask = affect;
            return this;
        }

        public SpriteAnimator SetLoopMode(SpriteAnimatorLoopMode mode)
        {
            loopMode = mode;
            return this;
        }

        public virtual void Sample()
        {
            float normalized = normalizedTime;
            // Rounds to the nearest frame; SampleFloor switches only once a frame is fully
            // reached.
            int currentFrame = _clip.startFrame + Mathf.RoundToInt(normalized*_clip.frameLength);
            // Row-major grid position: frame 13 with 8 per row gives column 5, row 1, offset
            // (5*frameSizeU, frameSizeV).
            int ix = currentFrame%frameRowCount;
            int iy = currentFrame/frameRowCount;
            _targetRect.textureOffsetScale = new Vector4(ix*frameSizeU,
                iy*frameSizeV, 1, 1);
        }

        public virtual void SampleFloor()
        {
            float normalized = normalizedTime;
            int currentFrame = _clip.startFrame + Mathf.FloorToInt(normalized*_clip.frameLength);
            int ix = currentFrame%frameRowCount;
            int iy = currentFrame/frameRowCount;
            _targetRect.textureOffsetScale = new Vector4(ix*frameSizeU, iy*frameSizeV, 1, 1);
        }

        public virtual void Update()
        {
            if (_isPlaying)
            {
                time += speed*Time.deltaTime;
                if (time < 0)
                {
                    time = 0;
                    // A loop is counted only when moving toward the edge that was crossed; the end
                    // edge below mirrors this.
                    if (speed < 0)
                    {
                        currentLoopIndex++;

                        if (loopMode == SpriteAnimatorLoopMode.none ||
                            (loopCount > 0 && currentLoopIndex >= loopCount))
                        {
                            _isPlaying = false;
                            if (onStateChanged != null)
                                onStateChanged(this, SpriteAnimatorEvent.ended);
                        }
                        else
                            switch (loopMode)
                            {
                                case SpriteAnimatorLoopMode.pingPong:
                                    // pingPong reverses from the clamped edge; repeat jumps to the
                                    // other edge.
                                    speed = -speed;
                                    if (onStateChanged != null)
                                        onStateChanged(this, SpriteAnimatorEvent.loop);
                                    break;
                                case SpriteAnimatorLoopMode.repeat:
                                    time = clipLength;
                                    if (onStateChanged != null)
                                        onStateChanged(this, SpriteAnimatorEvent.loop);
                                    break;
                            }
                    }
                }

                if (time > clipLength)
                {
                    time = clipLength;
                    if (speed > 0)
                    {
                        currentLoopIndex++;

                        if (loopMode == SpriteAnimatorLoopMode.none ||
                            (loopCount > 0 && currentLoopIndex >= loopCount))
                        {
                            _isPlaying = false;
                            if (onStateChanged != null)
                                onStateChanged(this, SpriteAnimatorEvent.ended);
                        }
                        else
                            switch (loopMode)
                            {
                                case SpriteAnimatorLoopMode.pingPong:
                                    speed = -speed;
                                    if (onStateChanged != null)
                                        onStateChanged(this, SpriteAnimatorEvent.loop);
                                    break;
                                case SpriteAnimatorLoopMode.repeat:
                                    time = 0;
                                    if (onStateChanged != null)
                                        onStateChanged(this, SpriteAnimatorEvent.loop);
                                    break;
                            }
                    }
                }
                // Runs even in the frame where playback ends, so the clamped last frame is shown.
                Sample();
            }
        }
    }
}
