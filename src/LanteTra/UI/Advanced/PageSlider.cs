/*
 * Holds a fixed set of full-size page Rects and shows one at a time. A horizontal drag slides the
 * current page together with its neighbour, and a switch animates once the drag passes a
 * threshold. Touch callbacks only write dragOffset; Update runs a state machine that reads it each
 * frame, picks the neighbour, moves both pages, and starts a switch or a snap-back. SwitchToPage
 * and CancelDrag set up an interpolation with a source, a destination and a completion callback.
 * The interpolating state plays it along resetCurve over about a third of a second, then the
 * callback settles the current page and returns to idle.
 */
using System;
using LanteTra.Tools.Unity;
using UnityEngine;

namespace LanteTra.UI.Advanced
{
	public class PageSlider : Rect
	{
		Rect[] pages;

		public event Action<PageSlider, int> onPageChanged;
		public event Action<PageSlider, int> onPageChangingStarted;
		State currentState;

		int _currentPageIndex;
		public int curentPageIndex{ get { return _currentPageIndex; } }
		public int pagesCount{ get { return pages.Length; } }

		Rect currentPage;
		Rect additionPage;

		/// <summary>
		/// Shared by all instances and parsed once in the static constructor.
		/// </summary>
		static AnimationCurve resetCurve;
		static PageSlider()
		{
			resetCurve = Tools.Unity.Common.CurveDeserealize("0:0:0:0;0.4994927:0.4992391:2.143289:2.143289;1:1:0:0");
		}
        /// <summary>
        /// Set when a drag triggers a switch, so the rest of that touch no longer feeds dragOffset;
        /// cleared when the finger lifts.
        /// </summary>
        bool oneSwitch = false;

		public PageSlider(int pageCapacity)
		{
            gameObject.name = "PageSlider " + iUID;
			// Every page is created hidden and page 0 is then shown, so pageCapacity must be at
			// least 1.
			pages = new Rect[pageCapacity];
			for (int i = 0; i < pageCapacity; i++)
			{
				Rect pageAdd = new Rect().Style("width:100%;height:100%;")
				                         .AppendTo(this)
				                         .SetName("Page_" + i)
				                         .Hide() as Rect; 
				pages[i] = pageAdd;
			}
			InitEvents();
			currentState = State.indle;
			ShowPage(0);

			// The switch threshold is 10% of the active GUI's screen height, e.g. 108 px at 1080.
			offsetThreshold = GUI.active.screenHeight * 0.1f;
		}

		public void BlockPage(bool blocked = true) { this.blocked = blocked; }

		public Rect GetPage(int pageIndex)
		{
			return pages[pageIndex];
		}

		/// <summary>
		/// Jumps without animation and fires both events; it does not touch additionPage or the
		/// state.
		/// </summary>
		public void ShowPage(int pageIndex)
		{
			if (currentPage != null) { currentPage.Hide(); }
			currentPage = pages[_currentPageIndex = pageIndex];
			currentPage.left = new Unit(0.0f);
			currentPage.Show();
			if (onPageChangingStarted != null) { onPageChangingStarted(this, pageIndex); }
			if (onPageChanged != null) { onPageChanged(this, pageIndex); }
		}

		#region events
		void InitEvents()
		{
			//	events for drag & scroll
			OnFingerDrag((Element s, Event e) =>
			{
				// A drag is taken only when idle, mostly horizontal (|dx| >= |dy|) and not
				// blocked.
				if(currentState != State.indle)
				{
					return;
				}
				FingerTouchState finger = e.addParams as FingerTouchState;
				dragCanceled = false;
				Vector2 delta = finger.position - finger.startPosition;
				if(Mathf.Abs(delta.x) < Mathf.Abs(delta.y)) { return; }
                if (blocked) { return; }
				finger.onUpdate += (FingerTouchState f) => {
					if (dragCanceled || oneSwitch) { return; }
					Vector2 offset = f.dragOffset;
					dragOffset = offset.x;
				};
				// If the state machine has already taken over (dragCanceled) or the offset is past
				// the threshold, the release is ignored; otherwise the page snaps back.
				finger.onEnded += (FingerTouchState f) => {
                    oneSwitch = false;
					if(dragCanceled) { return; }
					if (dragOffset < -offsetThreshold || dragOffset > offsetThreshold) { return; }
					CancelDrag();
				};
			});
		}
		#endregion

		#region refreshers
		float dragOffset;
		bool blocked;

		float dragInterpolateSrc;
		float dragInterpolateDst;
		float dragInterpolateProgress;
		System.Action dragInterpolateComplited;

		/// <summary>
		/// Repeated calls do nothing through dragCanceled. Animates from the current offset back to
		/// 0, then clears the offset and hides the neighbour.
		/// </summary>
		void CancelDrag()
		{
			if(dragCanceled) { return; }
			dragCanceled = true;
			dragInterpolateSrc = dragOffset;
			dragInterpolateDst = 0;
			dragInterpolateProgress = 0.0f;
			currentState = State.interpolating;
			dragInterpolateComplited = () => {
				dragOffset = 0.0f;
				currentState = State.indle;
				if(additionPage != null){ additionPage.Hide(); }
				additionPage = null;
			};
		}

		bool dragCanceled;
		/// <summary>
		/// Does nothing for the current index. onPageChangingStarted fires now and onPageChanged
		/// fires only when the animation completes.
		/// </summary>
		public void SwitchToPage(int pageIndex)
		{
			if(_currentPageIndex == pageIndex) { return; }
			dragCanceled = true;
			//	prepeare addition page
			Rect pageToSwitch = pages[pageIndex];
			if(additionPage != pageToSwitch)
			{
				if(additionPage != null){ additionPage.Hide(); }
				additionPage = pageToSwitch;
			}
			additionPage.Show();
			//	
			currentState = State.interpolating;
			dragInterpolateSrc = dragOffset;
			dragInterpolateProgress = 0.0f;
			// A lower index slides the pages right by one width, so the previous page comes in
			// from the left; a higher index slides them left.
			if(pageIndex < _currentPageIndex)
			{
				dragInterpolateDst = v2Size.x;
			}else
			{
				dragInterpolateDst = -v2Size.x;
			}
			
			// A programmatic call has no drag offset, so the index difference supplies the sign
			// that Update uses to place the neighbour, e.g. 2 to 3 gives -1, which puts the
			// neighbour on the right.
			if(dragInterpolateSrc == 0.0f)
			{
				dragInterpolateSrc = _currentPageIndex - pageIndex;
			}

			if (onPageChangingStarted != null)
			{
				onPageChangingStarted.Invoke(this, pageIndex);
			}

			dragInterpolateComplited = () => {
				dragCanceled = false;
				dragOffset = 0.0f;
				currentState = State.indle;
				//	hide previouse
				currentPage.Hide();
				//	show
				currentPage = additionPage;
				_currentPageIndex = pageIndex;
				additionPage = null;
				if (onPageChanged != null)
				{
					onPageChanged(this, _currentPageIndex);
				}
			};
		}

		public override void Update()
		{
			base.Update();
			switch (currentState)
			{
				case State.indle:
					// The sign of a new drag picks the direction. At the first or last page no
					// neighbour is assigned, so the page moves alone.
					if (dragOffset > 0)
					{
						currentState = State.dragBackward;
						if (_currentPageIndex > 0)
						{
							additionPage = pages[_currentPageIndex - 1];
						}
					}else if(dragOffset < 0)
					{
						currentState = State.dragForward;
						if(_currentPageIndex < pages.Length - 1)
						{
							additionPage = pages[_currentPageIndex + 1];
						}
					}
					break;
				case State.dragForward:
					//	user cahnge drag direction		
					if(dragOffset > 0)
					{
						if(additionPage != null)
						{
							additionPage.Hide();
						}
						currentState = State.indle;
						additionPage = null;
						break;
					}
					currentPage.left = new Unit(dragOffset);
					//	modify addition page
					if (additionPage != null)
					{
						additionPage.Show();
						// The next page rides one width to the right, e.g. width 800 and offset
						// -100 gives 700.
						additionPage.left = new Unit(v2Size.x + dragOffset);
					}

					// SwitchToPage captures the current offset as its animation source before
					// dragOffset is zeroed. At the last page the drag snaps back instead.
					if(dragOffset < -offsetThreshold && !oneSwitch)
					{
						if(_currentPageIndex < pages.Length - 1)
						{
                            oneSwitch = true;
                            SwitchToPage(_currentPageIndex + 1);
                            dragCanceled = true;
                            dragOffset = 0;
                        }
                        else
						{
							CancelDrag();
						}
					}
					break;
				case State.dragBackward:
					if(dragOffset < 0)
					{
						if(additionPage != null)
						{
							additionPage.Hide();
						}
						currentState = State.indle;
						additionPage = null;
						break;
					}
					currentPage.left = new Unit(dragOffset);
					//	modify addition page
					if (additionPage != null)
					{
						additionPage.Show();
						additionPage.left = new Unit(-v2Size.x + dragOffset);
					}
					
					if(dragOffset > offsetThreshold && !oneSwitch)
					{
						if(_currentPageIndex > 0)
						{
                            oneSwitch = true;
                            SwitchToPage(_currentPageIndex - 1);
                            dragCanceled = true;
                            dragOffset = 0;
                        }
                        else
						{
							CancelDrag();
						}
					}
					break;
				case State.interpolating:
					// Progress grows by 3 per second, so an animation lasts about 0.33 s.
					dragInterpolateProgress += Time.deltaTime * 3.0f;
					if(dragInterpolateProgress >= 1.0f)
					{
						if(dragInterpolateComplited != null){dragInterpolateComplited();}
						// The completion callback has already made the new page current, so this
						// sets it exactly at 0.
						currentPage.left = new Unit(0.0f);
					}else{
						float newOffset = Mathf.Lerp(dragInterpolateSrc, dragInterpolateDst, resetCurve.Evaluate(dragInterpolateProgress));
						currentPage.left = new Unit(newOffset);
						// The source sign places the neighbour on the right for negative sources
						// and on the left for positive ones.
						if(dragInterpolateSrc < 0)
						{
							if (additionPage != null)
							{
								additionPage.left = new Unit(v2Size.x + newOffset);
							}
						} else if( dragInterpolateSrc > 0)
						{
							if(additionPage != null)
							{
								additionPage.left = new Unit(-v2Size.x + newOffset);
							}
						}
					}
					break;
			}
		}
		float offsetThreshold;
		#endregion

		enum State
		{
			indle,
			dragForward,
			dragBackward,
			scrollForward,
			scrollBackward,
			interpolating
		}
	}
}
