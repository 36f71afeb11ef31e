/*
 * Turns vertical finger drags into a scroll offset for a Rect, with an edge squash on overscroll
 * and fling inertia after release. The constructor hooks finger-down and finger-drag handlers. An
 * unblocked drag that leans vertical takes the touch lock and attaches update and end callbacks to
 * that touch's state. Those callbacks move the offset, or switch to a perspective squash past
 * either end. After release, Update either eases the squash back before unlocking the touch, or
 * brakes a fling until it stops or reaches an end, writing every offset through SetScrolling.
 */
using LanteTra.Math;
using UnityEngine;

namespace LanteTra.UI
{
    public class ScrollingZoneVertical : Rect
    {
        /// <summary>
        /// Total content height. The drag code and the positive fling branch first raise it to at
        /// least the viewport height, so the range _maxScroll - v2Size.y is not negative there:
        /// content 300 tall in a 500 viewport becomes 500, giving range 0.
        /// </summary>
        protected float _maxScroll;
        /// <summary>
        /// Checked only when a drag starts, so blocking does not stop a drag already under way or a
        /// running fling.
        /// </summary>
        private bool blocked;
        private bool inertialMoving;
        private float inertialSpeed;
        private bool overscrollReturn;
        private Overscroll overscrollState = Overscroll.none;
        /// <summary>
        /// Held from the first accepted drag event until release, or until an overscroll return
        /// finishes, so later drag events cannot attach a second set of callbacks.
        /// </summary>
        private bool touchLocked;
        private float scrollOffset;
        /// <summary>
        /// Shaped overscroll amount feeding the squash; Update decays it by 0.6 per second, so 0.06
        /// takes 0.1 s to clear.
        /// </summary>
        private float overscrollTansion;
        /// <summary>
        /// Fling braking per second is screenHeight*friction +
        /// |speed|/(screenHeight*dynamicFriction): on a 1000-high screen at speed 2000 that is 1000
        /// + 2000/1.3, about 2538.
        /// </summary>
        private const float friction = 1f;
        private const float dynamicFriction = 0.0013f;

        private enum Overscroll
        {
            positive,
            negative,
            none
        }

        public ScrollingZoneVertical()
        {
            // A new touch stops inertia.
            OnFingerDown(FingerDown);
            OnFingerDrag(FingerDrag);
        }

        public float scrollingZoneSize
        {
            get { return _maxScroll; }
            set { _maxScroll = value; }
        }

        public void BlockScrilling(bool blocked = true)
        {
            this.blocked = blocked;
        }

        private void FingerDown(Element sender, Event evnt)
        {
            inertialMoving = false;
        }

        private void FingerDrag(Element sender, Event evnt)
        {
            // A drag leaning horizontal (|dx| > |dy| from the start point) is ignored.
            if (touchLocked)
                return;
            FingerTouchState state = evnt.touchState;
            Vector2 dist = state.position - state.startPosition;
            if (Mathf.Abs(dist.x) > Mathf.Abs(dist.y))
                return;
            if (blocked)
                return;
            // Each update scrolls to this start offset minus the total y drag, so the content
            // follows the finger absolutely rather than by summed deltas.
            float startOffset = scrollOffset;
            touchLocked = true;
            // Seeded from the y offset, so the first speed sample measures y too.
            float lastDragOffet = state.dragOffset.y;
            float dragSpeed = 0;
            state.onUpdate += f =>
            {
                float y = f.dragOffset.y;
                float newScrolled = startOffset - f.dragOffset.y;
            
                // Finger velocity in units per second, kept for the fling on release.
                dragSpeed = (y - lastDragOffet)/Time.smoothDeltaTime;
                lastDragOffet = y;
                if (_maxScroll < v2Size.y)
                    _maxScroll = v2Size.y;
                // Past the far end the excess is positive; before zero, newScrolled itself is the
                // negative excess, e.g. -40 when dragged 40 past the start.
                if (newScrolled > _maxScroll - v2Size.y)
                {
                    float overscroll = newScrolled - _maxScroll + v2Size.y;
                    SetOverscrill(overscroll);
                }
                else if (newScrolled < 0)
                {
                    SetOverscrill(newScrolled);
                }
                else
                {
                    if (overscrollState != Overscroll.none)
                    {
                        overscrollState = Overscroll.none;                        
                        RemoveParspective();
                    }

                    SetScrolling(newScrolled);
                }
            };

            state.onEnded += f =>
            {
                if (overscrollState != Overscroll.none)
                {
                    // touchLocked stays set; Update clears it once the squash has eased back.
                    overscrollReturn = true;
                }
                else
                {
                    touchLocked = false;

                    if (dragSpeed != 0)
                    {
                        inertialMoving = true;
                        // The offset moves opposite to the drag offset, so the fling uses the
                        // negated finger speed.
                        inertialSpeed = -dragSpeed;
                    }
                }
            };
        }

        public void SetScrolling(float scrolling)
        {
            scrollOffset = scrolling;
            scrollY = scrollOffset;
        }

        /// <summary>
        /// On entering a side, the offset is pinned to that end, since onUpdate skips SetScrolling
        /// while overscrolled.
        /// </summary>
        private void SetOverscrill(float overscroll)
        {
            if (overscroll > 0)
            {
                if (overscrollState != Overscroll.positive)
                {
                    PrepareToPerspective();
                    SetScrolling(_maxScroll - v2Size.y);
                }
                // Excess as a fraction of viewport height, capped at 1, then shaped and scaled by
                // 0.1: 50 over in a 500 viewport feeds 0.1 into the curve.
                float oT = overscroll/v2Size.y;
                if (oT > 1) oT = 1;
                oT = Interpolation.HermiteCubicSimple(0.6f, 0, oT)*0.1f;
                overscrollTansion = oT;
                overscrollState = Overscroll.positive;
                SetPerspectiveMatrix(v2Position, new Vector4(1f, 1 - oT, 0f, 0), 0);
            }
            else
            {
                if (overscrollState != Overscroll.negative)
                {
                    PrepareToPerspective();
                    SetScrolling(0);
                }
                float oT = -overscroll/v2Size.y;
                if (oT > 1) oT = 1;
                oT = Interpolation.HermiteCubicSimple(0.6f, 0, oT)*0.1f;
                overscrollTansion = oT;
                overscrollState = Overscroll.negative;
                // Negative overscroll anchors the squash at the opposite corner from the positive
                // case.
                SetPerspectiveMatrix(v2Position + v2Size, new Vector4(1f, 1 - oT, 0f, 0), 0);
            }
        }

        public override void Update()
        {
            base.Update();
            // A pending return takes priority and cancels any fling.
            if (overscrollReturn)
            {
                switch (overscrollState)
                {
                    case Overscroll.positive:
                        overscrollTansion -= Time.deltaTime*0.6f;
                        if (overscrollTansion < 0)
                        {
                            overscrollReturn = false;
                            overscrollState = Overscroll.none;
                            touchLocked = false;
                            RemoveParspective();
                        }
                        else
                        {
                            SetPerspectiveMatrix(v2Position, new Vector4(1f, 1f - overscrollTansion, 0f, 0), 0);
                        }
                        break;
                    case Overscroll.negative:
                        overscrollTansion -= Time.deltaTime*0.6f;
                        if (overscrollTansion < 0)
                        {
                            overscrollReturn = false;
                            overscrollState = Overscroll.none;
                            touchLocked = false;
                            RemoveParspective();
                        }
                        else
                        {
                            SetPerspectiveMatrix(v2Position + v2Size, new Vector4(1f, 1f - overscrollTansion, 0f, 0), 0);
                        }
                        break;
                }
                inertialMoving = false;
            }
            else
            {
                if (inertialMoving)
                {
                    float screenHeight = GUI.active.screenHeight;
                    // Each sign branch brakes toward zero, ends inertia on crossing zero, and
                    // clamps the offset at its own end: _maxScroll - v2Size.y for positive, 0 for
                    // negative.
                    if (inertialSpeed > 0)
                    {
                        inertialSpeed -= (screenHeight*friction + inertialSpeed/(screenHeight*dynamicFriction))
                                         *Time.deltaTime;
                        if (inertialSpeed <= 0)
                        {
                            inertialSpeed = 0;
                            inertialMoving = false;
                        }
                        if (_maxScroll < v2Size.y)
                            _maxScroll = v2Size.y;
                        float val = scrollOffset + inertialSpeed*Time.deltaTime;
                        if (val > _maxScroll - v2Size.y)
                        {
                            val = _maxScroll - v2Size.y;
                            inertialSpeed = 0;
                            inertialMoving = false;
                        }
                        SetScrolling(val);
                    }
                    else if (inertialSpeed < 0)
                    {
                        // With negative speed, subtracting inertialSpeed adds its magnitude, so
                        // braking matches the positive branch.
                        inertialSpeed += (screenHeight*friction - inertialSpeed/(screenHeight*dynamicFriction))*Time.deltaTime;
                        if (inertialSpeed >= 0)
                        {
                            inertialSpeed = 0;
                            inertialMoving = false;
                        }
                        float val = scrollOffset + inertialSpeed*Time.deltaTime;
                        if (val < 0)
                        {
                            val = 0;
                            inertialSpeed = 0;
                            inertialMoving = false;
                        }

                        SetScrolling(val);
                    }
                }
            }
        }
    }
}
