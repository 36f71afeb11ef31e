/*
 * Lays out a tree of UI elements for one environment and routes touch input to them. Each Update
 * it rebuilds the whole tree when the screen camera's version changes, otherwise rebuilds only
 * flagged subtrees. It then turns Unity touches into per-finger state, runs a hover pass to find
 * the highest-z element under each finger, and bubbles down, move, drag, hover, up and tap events
 * from that element up through its parents until propagation stops. Layout and input dispatch
 * share one reused Event object, so fields set for one dispatch are still present in the next.
 * Roots can be stacked as modal layers, and string ids map to elements through a dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra.Develop;

namespace LanteTra.UI {
	/// <summary>
	/// Constructing or activating an instance makes it the static active GUI, so with several
	/// instances the most recent one is the one reachable through that field.
	/// </summary>
	public class GUI {
        /// <summary>
        /// Distance threshold in screen pixels. Movement beyond it starts a drag, and a release
        /// within it of the start position is a tap. The static default is 0, so until it is set,
        /// any movement starts a drag and a tap needs an exact return to the start position.
        /// </summary>
        public static float tapZoneSize;

        /// <summary>
        /// Indexed by fingerId. It grows to the highest fingerId seen and is emptied on any frame
        /// with no touches.
        /// </summary>
        readonly List<FingerTouchState> fingersState;
		/// <summary>
		/// Element receiving keyboard text and Tab navigation. When it is non-null, KeyboardLocked
		/// and IsControlCaptured report true.
		/// </summary>
		protected Element focusElement = null;
		/// <summary>
		/// When set, the next Update skips focus input polling and the post-update rebuilds, runs
		/// rootNode.Update once, and clears the flag.
		/// </summary>
		public bool onlyUpdate = false;
		/// <summary>
		/// Compared with CameraGUI.version each Update. The constructor sets it to -99, so the
		/// first Update treats the screen as changed whenever the camera version differs from that.
		/// </summary>
		int cameraVersion;
		public float screenHeight;
		public float screenWidth;
        public float aspectRation;
        public ScreenType screenType;
		/// <summary>
		/// Highest curentZIndex met in the current hover pass. It is reset to 0 before each pass,
		/// so elements whose curentZIndex is below 0 never become _topElement.
		/// </summary>
		int maxDeep = 0;
		/// <summary>
		/// Result of the latest hover pass. The public topElement setter ignores writes, so only
		/// the hover pass changes it.
		/// </summary>
		Element _topElement = null;
		protected float hintDelay = 0.25f;
		/// <summary>
		/// Cleared while bFlagMouseMove is set, otherwise grows by Time.deltaTime each Update.
		/// </summary>
		float currentHoverTime = 0;
		protected int iLastHoverUID;
        public CursorType forcedCursor;
        public bool forseCursor;
        // dos - обозначает дополнительные элементы, которые лежат за трёхмерными объектами.
        public Element rootNode, pRoot3dGUI;
		public Camera3D camera3d;
		public Environment environment;
		/// <summary>
		/// Shared by every GUI instance. GetNextId pre-increments it, so the first id handed out is
		/// 1.
		/// </summary>
		protected static int iIDGen = 0;
        protected Dictionary<string, Element> htIdTable;

        /// <summary>
        /// Null while no layer is pushed. PushRoot creates it lazily and PopRoot sets it back to
        /// null once the last layer is popped, so a further pop throws.
        /// </summary>
        Stack<GUI_Stack_Layer> layersStack;

		protected Vector2 v2PastMouse;
		protected bool []bMouseButtons;
		protected bool []bMouseButtonsUp;
		protected bool []bMouseButtonsDown;
		protected Vector2 []v2MDownPosition;
		protected bool []bMouseClick;
		protected float mouseWheelOffset;

		protected bool bFlagMouseMove;
		
		/// <summary>
		/// Pixels trimmed from each screen edge for the 3D camera viewport. The setters only raise
		/// needUpdateCameraCrop, and the viewport changes on the next Update or Activation.
		/// </summary>
		protected int _screenCropLeft = 0;
		protected int _screenCropTop = 0;
		protected int _screenCropRight = 0;
		protected int _screenCropBottom = 0;
		
		protected bool needUpdateCameraCrop = false;
		protected Ray _mouseLookRay;
		/// <summary>
		/// One instance reused for every rebuild and finger dispatch. Handlers must read its fields
		/// during the call, since the next dispatch overwrites them.
		/// </summary>
		protected Event currentEvent = new Event();

        /// <summary>
        /// Set only for the hover-out pass after a finger lifts. It makes outer children count as
        /// left even when the finger position is still inside them.
        /// </summary>
        bool forcedFingerOut;
        /// <summary>
        /// Cleared at the start of each Update and set by any SetFocus call.
        /// </summary>
        bool focusWasSeted;

		/// <summary>
		/// Order matters here. environment must be assigned before CreateRootNode, which names the
		/// root from it, and rootNode must exist before pRoot3dGUI points its eventReference at it.
		/// </summary>
		public GUI( Environment env ) {
            fingersState = new List<FingerTouchState>(10);

			environment = env;
			
			rootNode = CreateRootNode();
			
            // Events found on this 3D layer are redirected to rootNode through eventReference. Its
            // curentZIndex of -999 is below the 0 that maxDeep starts from, so the hover pass
            // never picks this node itself as the top element.
            pRoot3dGUI = new Element( this );
            pRoot3dGUI.SetName( "GUI " + env.ToString() + " 3d" ).haveOuterElement = true;
            pRoot3dGUI.eventReference = rootNode;
            pRoot3dGUI.zIndex = -99;
            pRoot3dGUI.curentZIndex = -999;

            camera3d = env.GetCamera();
            pRoot3dGUI.cursor = CursorType.arrow;

            

            cameraVersion = -99;
			// Fills screenWidth, screenHeight and screenType before any layout uses them.
			UpdateScreenSize();
			
			htIdTable = new Dictionary<string, Element>( 300 );
			// Buttons are indexed 0 to 2, and each array is sized for exactly those three.
			bMouseButtons = new bool[ 3 ];
			bMouseButtonsUp = new bool[ 3 ];
			bMouseButtonsDown = new bool[ 3 ];
			bMouseClick = new bool[ 3 ];
			v2MDownPosition = new Vector2[ 3 ];

			hintDelay = 0.25f;
			currentHoverTime = 0;

            active = this;
        }

        /// <summary>
        /// Callers get the internal list itself. Update clears and refills it, so entries should be
        /// read within the same frame.
        /// </summary>
        public List<FingerTouchState> GetTouhes()
        {
            return fingersState;
        }

        public bool KeyboardLocked() {
			return focusElement != null;
		}

		public Element topElement {
			get {
				return _topElement;
			}
			set {
			}
		}

		public static int GetNextId ()
		{
			return ++iIDGen;
		}

		/// <summary>
		/// True when the last hover pass ended on a real element rather than on bare rootNode. It
		/// is false when no finger hit anything.
		/// </summary>
		public bool   cursorOnGUI
		{
			get {
				if ( _topElement == null )
					return false;
				
				return !_topElement.Equals ( rootNode );
			}
		}

		public UnityEngine.Vector2 mousePosition
		{
			get {
				return Vector2.zero;
			}
		}
		
		public bool flagMouseMove
		{
			get {
				return bFlagMouseMove;
			}
		}
		
		public int screenCropLeft
		{
			get {
				return _screenCropLeft;
			}
			set {
				_screenCropLeft = value;
				needUpdateCameraCrop = true;
			}
		}

		public int screenCropTop
		{
			get {
				return _screenCropTop;
			}
			set {
				_screenCropTop = value;
				needUpdateCameraCrop = true;
			}
		}

		public int screenCropRight
		{
			get {
				return _screenCropRight;
			}
			set {
				_screenCropRight = value;
				needUpdateCameraCrop = true;
			}
		}

		public int screenCropBottom
		{
			get {
				return _screenCropBottom;
			}
			set {
				_screenCropBottom = value;
				needUpdateCameraCrop = true;
			}
		}

		/// <summary>
		/// Unity's pixelRect has its origin at the bottom-left, so left and bottom crops become x
		/// and y, and each size shrinks by both opposing crops. On a 1920x1080 screen with crops
		/// left 100, right 20, top 50 and bottom 30, the rect is (100, 30, 1800, 1000). With no
		/// camera the flag stays raised, so Update calls this again every frame.
		/// </summary>
		protected void UpdateCameraCrop ()
		{
			if ( camera3d != null ) {
				if ( camera3d.removed )
					throw new System.Exception ( "Update pixel rect for removed camera" );
				
                camera3d.unityCamera.pixelRect = new UnityEngine.Rect( _screenCropLeft, _screenCropBottom, CameraGUI.width - (_screenCropLeft + _screenCropRight), CameraGUI.height - (_screenCropTop + _screenCropBottom));
				needUpdateCameraCrop = false;
			}
		}

		public Ray mouseLookRay
		{
			get {
				return _mouseLookRay;
			}
		}


        /// <summary>
        /// Classifies the screen by width/height. 1080x2400 gives 0.45, which is extraTall.
        /// 1080x2000 gives 0.54, which is below 0.5625 and so tall. 1080x1920 gives exactly 0.5625,
        /// which is normal. A zero height yields Infinity or NaN, which fails both tests and lands
        /// on normal.
        /// </summary>
        private void UpdateScreenSize()
        {
            screenHeight = CameraGUI.height;
            screenWidth = CameraGUI.width;
            aspectRation = screenWidth / screenHeight;
            if (aspectRation <= 0.5f)
            {
                screenType = ScreenType.extraTall;
            }
            else if (aspectRation < 9f / 16.0f)
            {
                screenType = ScreenType.tall;
            }
            else
            {
                screenType = ScreenType.normal;
            }
        }

		/// <summary>
		/// The root is two pixels larger than the screen and placed at (-1,-1), so it overlaps
		/// every edge by one pixel. Its cropRect starts as its clientRect so children clip to it.
		/// obstruct3D is false so a finger over bare root still reaches the 3D layer.
		/// </summary>
		Element CreateRootNode ()
		{
            Rect rt = new Rect (this);
			rt.gameObject.name = "GUI " + environment.ToString();
			rt.obstruct3D = false;
			rt.width = new Unit ( 100, SUnit.percent );
			rt.height = new Unit ( 100, SUnit.percent );
			rt.position = EPosition.absolute;

            rt.SetSize(new Vector2(CameraGUI.width + 2, CameraGUI.height + 2));
            rt.SetPosition(-Vector2.one);

            rt.cropRect = rt.clientRect;


            rt.cursor = CursorType.arrow;

            
            return rt;
		}

		/// <summary>
		/// Returns the parent, or null for a root. The layout code dereferences the result
		/// directly, so it must only be used for elements that have a parent.
		/// </summary>
		Element GetAbsPositionAnchor(Element target)
		{
            if (target.parentNode == null)
            {
                return null;
            }
            else
            {
                return target.parentNode;
            }
		}
		
		public Ray GetCursorRay ()
		{
            return new Ray (Vector3.zero, Vector3.zero);
        }

		/// <summary>
		/// Counts the element itself plus all its ancestors: a root gives 1 and its direct child
		/// gives 2.
		/// </summary>
		int GetDeepLevel ( Element target )
		{
			int i = 0;
			Element pElem = target;
			
			while ( pElem != null ) {
				pElem = pElem.parentNode;
				++i;
			}
			
			return i;
		}
		
		/// <summary>
		/// Walks up while the cursor is none and stops at the topmost ancestor. It therefore still
		/// returns none when no element on the chain sets a cursor.
		/// </summary>
		CursorType GetInheritedCursor ( Element target )
		{
			Element elem = target;

			while ( elem.cursor == CursorType.none ) {
                if (elem.parentNode == null)
                    break;
				elem = elem.parentNode;
			}
			return elem.cursor;
		}

        /// <summary>
        /// Lays out every direct child regardless of its flags. Each RebuildElem ends by calling
        /// this again, so the whole visible subtree is recomputed in sibling order, which
        /// calculatedTop stacking relies on. The rebuild event always fires afterwards.
        /// </summary>
        void ForcedRebuildChild(Element target)
        {
            Element element = target.firstChild;
            while (element != null)
            {
                RebuildElem(element);
                element = element.nextElement;
            }
            target.bChildNeedRebuild = false;

            currentEvent.eventType = EventType.rebuild;
            target.Event(currentEvent);
        }

		/// <summary>
		/// Incremental pass. Flagged children are fully rebuilt, unflagged children that only have
		/// dirty descendants are descended into, and untouched children are skipped. The rebuild
		/// event goes to the target only when at least one direct child was rebuilt.
		/// </summary>
		void RebuildChild ( Element target )
		{
			Element element = target.firstChild;
			bool rebuilt = false;
			while ( element != null ) {
				if ( element.bNeedRebuild ) {
					RebuildElem( element );
					rebuilt = true;
				} else if ( element.bChildNeedRebuild ) {
					RebuildChild( element );
				}
				element = element.nextElement;
			}
			target.bChildNeedRebuild = false;

            if (rebuilt)
            {
                currentEvent.eventType = EventType.rebuild;
                target.Event(currentEvent);
            }
		}

        /// <summary>
        /// Does nothing when neither flag is set.
        /// </summary>
        public void ForcedRebuildElement(Element target)
        {
            if (target.bNeedRebuild)
            {
                RebuildElem(target);
            }
            else if (target.bChildNeedRebuild)
            {
                RebuildChild(target);
            }
        }

        /// <summary>
        /// Computes size, position, z order and clipping for one element from its unit values and
        /// its parent's client area, then recursively lays out its children. It requires a non-null
        /// parentNode.
        /// </summary>
        void RebuildElem( Element target ) {
            #region category Skip render non visible elements
            // Hidden elements return before clearing bNeedRebuild, so they stay flagged.
            if (!target.realVisible)
            {
                return;
            }
            #endregion
            target.bNeedRebuild = false;
			Vector2 size = new Vector2 (0, 0);		



			// Padding-like correction subtracted from the size and added to the offset. With
			// screenHeight units each side is a fraction of screen height: 0.01 on a 1080 px
			// screen is 10.8 px. Any other unit type is used as pixels.
			StyleRect bSpace = target.pixelSizeCorrect;
			switch (bSpace.unitType) {
			case SUnit.screenHeight :
				bSpace.left *= screenHeight;
				bSpace.right *= screenHeight;
				bSpace.top *= screenHeight;
				bSpace.bottom *= screenHeight;
				break;
			}

			// Resetting the element's own stacking offset here lets its calculatedTop children
			// stack from zero on this rebuild.
			target.calcelatedOffsetLeft = 0;
			target.calcelatedOffsetTop = 0;
			Element anchor = null;
			StyleRect parentRect = target.parentNode.clientRect;

			StyleRect zoneRect = new StyleRect ();

			// Percent is relative to the parent's client width, and the screenHeight unit scales
			// by screen height even for widths. A width of 50% in a 800 px client area gives 400.
			// An unknown unit keeps the current v2Size and logs a warning with the transform path.
			switch (target.width.type) {
			case SUnit.pixel:
				size.x = target.width.value;
				break;
			case SUnit.percent:
				size.x = (parentRect.right - parentRect.left) * target.width.value * 0.01f;
				break;
			case SUnit.screenHeight :
				size.x = screenHeight * target.width.value;
				break;
			default :
				size.x = target.v2Size.x;
				string hierarh = string.Empty;
				if ( target.gameObject ) {
					hierarh = target.gameObject.name;
					// формирование пути до обекта
					Transform pParent = target.goTransform.parent;
					while ( pParent ) {
						hierarh = pParent.gameObject.name + "/" + hierarh;
						pParent = pParent.parent;
					}
				}
				DevTools.Report ("GUI-> Invalid width of element " + target.name, "hierarhy: " + hierarh, ReportLevel.warning);
				break;
			}

			switch (target.height.type) {
			case SUnit.pixel:
				size.y = target.height.value;
				break;
			case SUnit.percent:
				size.y = (parentRect.bottom - parentRect.top) * target.height.value * 0.01f;
				break;
			case SUnit.screenHeight :
				size.y = screenHeight * target.height.value; 
				break;
			default :
				size.y = target.v2Size.y;
				
				string hierarh = string.Empty;
				if ( target.gameObject ) {
					hierarh = target.gameObject.name;
					// формирование пути до обекта
					Transform pParent = target.goTransform.parent;
					while ( pParent ) {
						hierarh = pParent.gameObject.name + "/" + hierarh;
						pParent = pParent.parent;
					}
				}
				DevTools.Report ("GUI-> Invalid height of element " + target.name, "hierarhy: " + hierarh, ReportLevel.warning);
				break;
			}

			// Padding is removed before rounding: 400 with 10 px on each side becomes 380.
			size.x = Mathf.Round (size.x - bSpace.left - bSpace.right );
			size.y = Mathf.Round (size.y - bSpace.top - bSpace.bottom );
			target.SetSize ( size );
			
			Vector2 position = Vector2.zero;

			
			#region category Вычисление базовых координат

			// абсолютное позиционирование
			switch (target.position) {
			// Absolute coordinates are relative to the parent's client area, without adding its
			// left or top. Left and top add the padding. Right and bottom are measured back from
			// the far edge using v2Size. An unknown unit leaves that axis at 0 and logs a warning.
			case EPosition.absolute :
				{
					anchor = GetAbsPositionAnchor ( target );
					zoneRect = anchor.clientRect;
					Vector2 pSize = new Vector2 ( zoneRect.right - zoneRect.left, zoneRect.bottom - zoneRect.top );

					switch ( target.GetAlignH () )
					{
						case ElementAlignH.left :
							switch ( target.left.type ) {
								case SUnit.pixel :
									position.x = target.left.value + bSpace.left;
								break;
								case SUnit.percent :
									position.x = pSize.x * target.left.value * 0.01f + bSpace.left; 
								break;
								case SUnit.screenHeight :
									position.x = screenHeight * target.left.value + bSpace.left; 
								break;
							default :
								DevTools.Report ("GUI-> Invalid unit type for left of element " + target.name, string.Empty, ReportLevel.warning);
								break;
							}
							break;

						// With pSize.x 800, right 20 px, v2Size.x 380 and bSpace.right 10, x = 800
						// - 20 - 380 - 10 = 390.
						case ElementAlignH.right :
							switch ( target.right.type ) {
								case SUnit.pixel :
									position.x = pSize.x - target.right.value - target.v2Size.x - bSpace.right;
									break;
								case SUnit.percent :
									position.x = pSize.x - ( pSize.x * target.right.value * 0.01f ) - target.v2Size.x - bSpace.right;
									break;
								case SUnit.screenHeight :
									position.x = pSize.x - target.right.value * screenHeight - target.v2Size.x - bSpace.right;
									break;
							default :							
								string hierarh = string.Empty;
								if ( target.gameObject ) {
									hierarh = target.gameObject.name;
									// формирование пути до обекта
									Transform pParent = target.goTransform.parent;
									while ( pParent ) {
										hierarh = pParent.gameObject.name + "/" + hierarh;
										pParent = pParent.parent;
									}
								}
								DevTools.Report ("GUI-> Invalid unit type for right of element " + target.name, string.Empty, ReportLevel.warning);
								break;
							}
							break;

						// Centers first, then shifts by the center value. For pSize.x 800,
						// v2Size.x 380 and center 0 px, x = 400 - 190 = 210.
						case ElementAlignH.center :
							switch ( target.center.type ) {
								case SUnit.pixel :
									position.x = pSize.x*0.5f - target.v2Size.x*0.5f + (target.center.value);
									break;
								case SUnit.percent :
									position.x = pSize.x*0.5f - target.v2Size.x*0.5f + pSize.x * target.center.value * 0.01f;
									break;
								case SUnit.screenHeight :
								position.x = pSize.x * 0.5f - target.v2Size.x * 0.5f + target.center.value * screenHeight;
									break;
							default :
								DevTools.Report ("GUI-> Invalid unit type for center of element " + target.name, string.Empty, ReportLevel.warning);
								break;
							}
							break;
					}
					
					switch ( target.GetAlignV () )
					{
						case ElementAlignV.top :
							switch ( target.top.type ) {
								case SUnit.pixel :
									position.y = (target.top.value) + bSpace.top;
									break;
								case SUnit.percent :
									position.y = pSize.y * target.top.value*0.01f + bSpace.top;
									break;
								case SUnit.screenHeight :
									position.y = target.top.value * screenHeight + bSpace.top;
									break;
							default :
								DevTools.Report ("GUI-> Invalid unit type for top of element " + target.name, string.Empty, ReportLevel.warning);
								break;
							}
							break;
							
						case ElementAlignV.bottom :
							switch ( target.bottom.type ) {
							case SUnit.pixel :
								position.y = pSize.y - (target.bottom.value) - target.v2Size.y - bSpace.bottom;
								break;
							case SUnit.percent :
								position.y = pSize.y - (pSize.y* target.bottom.value*0.01f) - target.v2Size.y - bSpace.bottom;
								break;
							case SUnit.screenHeight :
								position.y = pSize.y - target.bottom.value * screenHeight - target.v2Size.y - bSpace.bottom;
								break;
							default :
								DevTools.Report ("GUI-> Invalid unit type for bottom of element " + target.name, string.Empty, ReportLevel.warning);
								break;
							}
							break;
					
					case ElementAlignV.middle :
							switch ( target.middle.type ) {
							case SUnit.pixel :
								position.y = pSize.y*0.5f + (target.middle.value) - target.v2Size.y*0.5f;
								break;
							case SUnit.percent :
								position.y = pSize.y*0.5f - target.v2Size.y*0.5f + (pSize.y * target.middle.value*0.01f);
								break;
							case SUnit.screenHeight :
								position.y = pSize.y * 0.5f + target.middle.value * screenHeight - target.v2Size.y * 0.5f;
								break;
							default :
								DevTools.Report ("GUI-> Invalid unit type for middle of element " + target.name, string.Empty, ReportLevel.warning);
								break;
							}
							break;
					}
				}
				break;


			
			// Flow layout. Unlike absolute, horizontal positions include zoneRect.left. Percent
			// offsets use the anchor's v2Size rather than the client width, and left and right
			// have no screenHeight case.
			case EPosition.calculatedTop:
				anchor = GetAbsPositionAnchor ( target );
				zoneRect = anchor.clientRect;
				Vector2 zoneSize = new Vector2 ( zoneRect.right - zoneRect.left, zoneRect.bottom - zoneRect.top );

				switch ( target.GetAlignH () )
				{
				case ElementAlignH.left :
					switch ( target.left.type ) {
					case SUnit.pixel :
						position.x = zoneRect.left + target.left.value + bSpace.left;
						break;
					case SUnit.percent :
						position.x = zoneRect.left + (anchor.v2Size.x * target.left.value*0.01f) + bSpace.left;
						break;
					default :
							
						DevTools.Report ("GUI-> Invalid unit type for left of element " + target.name, string.Empty, ReportLevel.warning);
						break;
					}
					break;
					
				case ElementAlignH.right :
					switch ( target.right.type ) {
					case SUnit.pixel :
						position.x = zoneRect.right - target.right.value - target.v2Size.x - bSpace.right;
						break;
					case SUnit.percent :
						position.x = zoneRect.right - (anchor.v2Size.x * target.right.value*0.01f) - target.v2Size.x - bSpace.right;
						break;
					default :
						DevTools.Report ("GUI-> Invalid unit type for right of element " + target.name, string.Empty, ReportLevel.warning);
						break;
					}
					break;
					
				case ElementAlignH.center :
					switch ( target.center.type ) {
					case SUnit.pixel :
						position.x = zoneSize.x*0.5f - target.v2Size.x*0.5f + (target.center.value);
						break;
					case SUnit.percent :
						position.x = zoneSize.x*0.5f - target.v2Size.x*0.5f + zoneSize.x * target.center.value * 0.01f;
						break;
					case SUnit.screenHeight :
						position.x = zoneSize.x * 0.5f - target.v2Size.x * 0.5f + target.center.value * screenHeight;
						break;
					default :
						DevTools.Report ("GUI-> Invalid unit type for center of element " + target.name, string.Empty, ReportLevel.warning);
						break;
					}
					break;
				}
				
				// Vertically the element sits below earlier siblings at the parent's running
				// calcelatedOffsetTop. Bottom, middle and non-pixel top all add zoneRect.top and
				// ignore their own offset value. A pixel top omits zoneRect.top and also ignores
				// top.value.
				switch ( target.GetAlignV () )
				{
				case ElementAlignV.top :
					if ( target.top.type != SUnit.pixel )
					{
						position.y = zoneRect.top + target.parentNode.calcelatedOffsetTop + bSpace.top;
					}
					else
						position.y = target.parentNode.calcelatedOffsetTop + bSpace.top;
					break;
					
				case ElementAlignV.bottom :
					position.y = zoneRect.top + target.parentNode.calcelatedOffsetTop + bSpace.top;
					break;
					
				case ElementAlignV.middle :
					position.y = zoneRect.top + target.parentNode.calcelatedOffsetTop + bSpace.top;
					break;
				}
				
				break;
			}
			if ( target.parentNode != null ) {
				if ( target.position == EPosition.calculatedTop ) {
					// The parent's running offset only grows. With offset 0, bSpace top and bottom
					// of 5 and size.y 30, this element sits at y 5 and raises the offset to 40 for
					// the next sibling.
					float newOffset = position.y + size.y + bSpace.bottom;
					
					if ( target.parentNode.calcelatedOffsetTop < newOffset ) {
						target.parentNode.calcelatedOffsetTop = newOffset;
					}
				}
				// The far corner relative to the zone origin is recorded before scrolling is
				// applied, so the content extent does not move as the parent scrolls. The position
				// is then shifted by the parent's scroll offsets.
				target.boundsInParent = new Vector2 ( position.x + target.v2Size.x - zoneRect.left, position.y + target.v2Size.y - zoneRect.top );

				// Учёт положения скрола
				position.x -= target.parentNode.scrollX;
				position.y -= target.parentNode.scrollY;
			}

			#endregion

			// The anchor is null for position modes other than absolute and calculatedTop, so
			// curentZIndex then keeps its previous value. Otherwise the z values add up: a parent
			// at 5 with zIndex 2 gives 7.
			if ( anchor != null ) {
				target.curentZIndex = anchor.curentZIndex + target.zIndex;
			}

			// Sizes were rounded and positions are floored, so elements land on whole pixels.
			position.x = Mathf.Floor ( position.x );
			position.y = Mathf.Floor ( position.y );

			target.SetPosition ( position );

            // By default the element clips to its parent's crop area.
            StyleRect parentCropRect = target.parentNode.cropRect;


            // Расчёт отсечки вывода
            // Игнорирование отсечки элементами задающие собственную область вывода. 
            if ( target.isOuterElement ) {
                
					// Outer elements escape their parent's clipping. They clip to clippingBy when
					// it is set, otherwise to the nearest ancestor above the parent that is not
					// itself outer, or to the parent when there is no grandparent.
					if ( target.clippingBy == null ) {
                    anchor = target.parentNode.parentNode;
                    if (anchor == null)
                    {
                        anchor = target.parentNode;
                    }
                    else
                    {
						while ( anchor.isOuterElement )
							anchor = anchor.parentNode;
                    }
						parentCropRect = anchor.cropRect;
					} else {
						parentCropRect = target.clippingBy.cropRect;
					}
				
			}

			// Перенос отсечки в локальное пространство
			StyleRect cropRect = target.clientRect;
			// Scaling keeps the left and top edges fixed: a 100 px wide client rect at scale 0.5
			// gets its right edge at left + 50.
			Vector2 scale = target._scale;

			if ( scale.x != 1 ) {
				cropRect.right = (cropRect.right-cropRect.left) * scale.x + cropRect.left;
			}

			if ( scale.y != 1 ) {
				cropRect.bottom = (cropRect.bottom-cropRect.top) * scale.y + cropRect.top;
			}

			target.cropRect = cropRect;

			// Intersects each side with the parent crop. An element spanning 450 to 600 inside a 0
			// to 500 crop ends up at 450 to 500.
			if ( target.cropRect.left < parentCropRect.left ) {
				target.cropRect.left = parentCropRect.left;
			}
			if ( target.cropRect.top < parentCropRect.top ) {
				target.cropRect.top = parentCropRect.top;
			}
			if ( target.cropRect.right > parentCropRect.right ) {
				target.cropRect.right = parentCropRect.right;
			}

			if ( target.cropRect.bottom > parentCropRect.bottom ) {
				target.cropRect.bottom = parentCropRect.bottom;
			}

            target.Crop(parentCropRect);
            // Children are laid out last because they read this element's clientRect, cropRect and
            // stacking offset computed above.
            ForcedRebuildChild(target);
        }

        /// <summary>
        /// Marks the finger as over this element, and recursively over every visible child
        /// containing the point, while children not containing it get hover-out. Elements with
        /// notGeneratingEvent are skipped together with their whole subtree.
        /// </summary>
        private void FingerHoverOnElement(Element target, FingerTouchState finger)
        {
            if (target.notGeneratingEvent)
            {
                return;
            }

            Element child = target.firstChild;

            // Outer children are handled before this element's own events, in-tree children after.
            // Both groups are hit-tested independently of this element's own bounds.
            if (target.haveOuterElement)
            {
                while (child != null)
                {
                    if (child.isOuterElement)
                    {
                        if ( child.realVisible && child.TestPoint(finger.position))
                        {
                            FingerHoverOnElement(child, finger);
                        }
                        else
                        {
                            FingerHoverOutElement(child, finger);
                        }
                    }
                    child = child.nextElement;
                }
            }

            // Unlike the bubbled dispatch in Update, events here go to the target itself, not to
            // its eventReference.
            currentEvent.relCursorPoint = finger.position - target.v2Position;
            currentEvent.addParams = finger;

            // fingerHoverState is a per-finger bitmask, and fingerOver fires only on entry: finger
            // 2 uses bit 4. C# masks int shift counts to five bits, so fingerId 33 shares a bit
            // with fingerId 1.
            if ((target.fingerHoverState & (1<<finger.fingerId)) == 0)
            {
                target.fingerHoverState |= (1 << finger.fingerId);

                currentEvent.eventType = EventType.fingerOver;
                target.Event(currentEvent);
            }

            // A moving finger gets this fingerMove at every element it hovers, in addition to the
            // bubbled fingerMove Update sends from the top element.
            if (finger.state == FingerState.touchMoving)
            {
                currentEvent.eventType = EventType.fingerMove;
                target.Event(currentEvent);
            }

            currentEvent.eventType = EventType.fingerHover;
            target.Event(currentEvent);


            child = target.firstChild;
            while (child != null)
            {
                if (!child.isOuterElement)
                {
                    if (child.realVisible && child.TestPoint(finger.position))
                    {
                        FingerHoverOnElement(child, finger);
                    }
                    else
                    {
                        FingerHoverOutElement(child, finger);
                    }
                }
                child = child.nextElement;
            }

            // This check runs after the children were visited and uses >=. As a result an ancestor
            // whose curentZIndex equals the deepest hit replaces it, and descendants win only with
            // a strictly higher z.
            if (target.curentZIndex >= maxDeep)
            {
                maxDeep = target.curentZIndex;
                _topElement = target;
                if (target.eventReference != null)
                {
                    _topElement = target.eventReference;
                }
            }
        }


        /// <summary>
        /// Sends fingerOut to each element this finger was marked over and clears its bit. It
        /// descends only into in-tree children that still carry the bit, so untouched parts of the
        /// tree are not visited.
        /// </summary>
        void FingerHoverOutElement(Element target, FingerTouchState finger)
        {
            if (target.notGeneratingEvent)
            {
                return;
            }

            Element child = target.firstChild;

            if (target.haveOuterElement)
            {
                while (child != null)
                {
                    if (child.isOuterElement)
                    {
                        // During the forced pass after a finger lifts, outer children are always
                        // treated as left, even when still under the finger.
                        if ( child.realVisible && child.TestPoint(finger.position) && !forcedFingerOut)
                        {
                            FingerHoverOnElement(child, finger);
                        }
                        else
                        {
                            FingerHoverOutElement(child, finger);
                        }
                    }
                    child = child.nextElement;
                }
            }


            // relCursorPoint is updated here but addParams is not, so it keeps whatever the
            // previous dispatch set.
            if ((target.fingerHoverState & (1 << finger.fingerId)) != 0)
            {
                currentEvent.relCursorPoint = finger.position - target.v2Position;
                currentEvent.eventType = EventType.fingerOut;

                if (target.eventReference == null )
                {
                    target.Event(currentEvent);
                }
                else
                {
                    target.eventReference.Event(currentEvent);
                }



                target.fingerHoverState &= ~(1 << finger.fingerId);
                child = target.firstChild;
                while (child != null)
                {
                    if (!child.isOuterElement && ((child.fingerHoverState & (1 << finger.fingerId)) != 0))
                    {
                        FingerHoverOutElement(child, finger);
                    }

                    child = child.nextElement;
                }
            }

        }

        /// <summary>
        /// Duplicate ids keep the first registered element and only log a warning. Null ids throw
        /// from the Dictionary.
        /// </summary>
        public void RegisterId ( string strID, Element target ) {
			if ( htIdTable.ContainsKey ( strID ) ) {
				DevTools.Report ( "there is alrady contain GUI element with id " + strID, "there is alrady contain GUI element with id " + strID, ReportLevel.warning );
			} else {
				htIdTable.Add ( strID, target );
			}
		}


		/// <summary>
		/// Removing an unknown id is a no-op.
		/// </summary>
		public void RemoveId ( string strID ) {
			htIdTable.Remove ( strID );
		}


        /// <summary>
        /// Returns null for unknown ids.
        /// </summary>
        public Element GetElementById ( string strID ) {
			if ( htIdTable.ContainsKey ( strID ) )
				return htIdTable[strID];
			
			return null;
		}

		/// <summary>
		/// Starts a modal layer: the current root is hidden and stacked, and a fresh empty root
		/// takes its place. Elements created afterwards attach to the new root.
		/// </summary>
		public void PushRoot () {
			if ( layersStack == null ) {
                layersStack = new Stack<GUI_Stack_Layer>(5);
			}
			GUI_Stack_Layer gslr = new GUI_Stack_Layer ();
			
			gslr.root = rootNode;
			rootNode.Hide ();
			rootNode = CreateRootNode ();

			layersStack.Push ( gslr );
		}


		/// <summary>
		/// Each pop needs a matching push. A pop on an empty stack throws.
		/// </summary>
		public void PopRoot () {
			if ( layersStack == null ) {
				throw new System.Exception ( "Try pop root element without push" );
			}

			Element oldRoot = rootNode;

            // Если вершинный объект уже был удалён, то всё прервётся
            if (oldRoot.removed) {
                return;
			}

			// Reaching here means the current root is still live. The stacked root is restored and
			// shown, then the layer root is removed along with its subtree.
			GUI_Stack_Layer gslr = layersStack.Pop ();
			
			if (layersStack.Count == 0) {
				layersStack = null;
			}

			rootNode = gslr.root;
			rootNode.Show ();

			oldRoot.Remove ();
		}

		/// <summary>
		/// Runs one frame. Focus Tab handling comes first, then screen-change and incremental
		/// rebuilds, then touch state conversion, then per-finger hover and event dispatch, then
		/// focus text input, then element updates wrapped by rebuilds, and finally the 3D camera.
		/// </summary>
		public virtual void Update () {
            focusWasSeted = false;
            Element.UpdateCash ();
            

            if ( Input.GetKeyDown(KeyCode.Tab) ) {				
				if ( focusElement != null )
					focusElement.FocusOnNextTabElement ();
			}

            

            #region category обновление фрагментов отображения
            // Cleared here so that a frame with no active fingers leaves cursorOnGUI false.
            maxDeep = 0;
            _topElement = null;
            // The camera version changing means the screen size may have changed. The root is
            // resized, its units switch to pixels, its crop is reset, and the whole tree is
            // forcibly rebuilt before subclasses get ScreenSizeChanged.
            if (cameraVersion != CameraGUI.version)
            {

                cameraVersion = CameraGUI.version;

                UpdateScreenSize();
                rootNode.SetSize(new Vector2(CameraGUI.width + 2, CameraGUI.height + 2));
                rootNode.SetPosition(-Vector2.one);

                rootNode.bNeedRebuild = true;
                rootNode.width = new Unit(CameraGUI.width, SUnit.pixel);
                rootNode.height = new Unit(CameraGUI.height, SUnit.pixel);
                rootNode.cropRect = rootNode.clientRect;

                ForcedRebuildChild(rootNode);
				needUpdateCameraCrop = true;
                ScreenSizeChanged();
            }

            #endregion

            #region category пересборка элементов
            // While the crop is pending the incremental rebuild is skipped here, but the rebuild
            // after the input phase still covers it.
            if ( needUpdateCameraCrop ) {
				UpdateCameraCrop();
			} else if ( rootNode.bChildNeedRebuild ) {
				RebuildChild ( rootNode );
				rootNode.bNeedRebuild = false;
			}
			#endregion
				
			if ( bFlagMouseMove ) {
				currentHoverTime = 0;
			} else {
                currentHoverTime += Time.deltaTime;
            }

			// Stored every frame whether or not the wheel moved, so a value of 0 means no scroll
			// this frame.
			mouseWheelOffset = Input.GetAxis ( "Mouse ScrollWheel" );

            #region category touch finger events

            Touch[] fingers = Input.touches;

            // Clearing drops all finger entries once no touch remains, so fingerIds restart from
            // an empty list.
            if (Input.touchCount == 0)
            {
                fingersState.Clear();
            }

            for (int i = 0; i < fingers.Length; ++i )
            {
                Touch touch = fingers[i];
                FingerTouchState fingerState = null;
                // Entries are added up to this fingerId so the list index matches the id. For
                // fingerId 3 on an empty list, entries 0 to 3 are created and fingerState is the
                // last one.
                if (touch.fingerId >= fingersState.Count)
                {
                    for ( int j = fingersState.Count; j <= touch.fingerId; ++j )
                    {
                        fingersState.Add(fingerState = new FingerTouchState(j));
                    }
                }
                else
                {
                    fingerState = fingersState[touch.fingerId];
                }

                // Unity touch y grows upward, while the GUI's y grows downward. On a 1080 px high
                // screen a touch at y 100 becomes 980.
                Vector2 upInvPos = touch.position;
                upInvPos.y = screenHeight - upInvPos.y;

                fingerState.deltaPosition = upInvPos - fingerState.position;
                fingerState.position = upInvPos;

                // On Began the delta is zeroed, because the previous position belongs to an older
                // touch. Canceled is handled like Ended, so cancelled touches still get fingerUp
                // and possibly tap.
                if (touch.phase == TouchPhase.Began)
                {
                    fingerState.state = FingerState.touchBegin;
                    fingerState.startPosition = fingerState.position;
                    fingerState.deltaPosition = Vector2.zero;
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    fingerState.state = FingerState.touchEnded;
                }
                else if (touch.phase == TouchPhase.Moved)
                {
                    fingerState.state = FingerState.touchMoving;
                }
                else if (touch.phase == TouchPhase.Stationary)
                {
                    fingerState.state = FingerState.touchStanding;
                }
                else if (touch.phase == TouchPhase.Canceled)
                {
                    fingerState.state = FingerState.touchEnded;
                }
                else
                {
                    DevTools.Report("Unknown finger phase " + touch.phase + " for touch " + fingerState.fingerId, string.Empty, ReportLevel.warning);
                }
            }

            #endregion


            #region category touch finger events
            Element rootElement = rootNode;

            // Inactive entries, such as fingers that lifted earlier, are skipped. A finger whose
            // hover pass finds no element gets no dispatch at all this frame.
            foreach (FingerTouchState finger in fingersState)
            {
                if (finger.state == FingerState.inactive)
                {
                    continue;
                }
                forcedFingerOut = false;
                maxDeep = 0;
                _topElement = null;
                FingerHoverOnElement(rootElement, finger);
                if (_topElement != null)
                {

                    // The 3D layer receives hover only when the element under the finger lets
                    // input through to 3D. Otherwise the finger is moved out of the 3D layer.
                    if (camera3d != null)
                    {
                        if (_topElement.obstruct3D)
                        {
                            FingerHoverOutElement(pRoot3dGUI, finger);
                        }
                        else
                        {
                            FingerHoverOnElement(pRoot3dGUI, finger);
                        }
                    }

                    finger.topElement = _topElement;
                    finger.Update();

                    Element element;
                    // Each dispatch below starts at the top element and walks parentNode up to the
                    // root, delivering to eventReference when one is set. relCursorPoint is
                    // computed against the element walked, not the reference, and the walk stops
                    // as soon as a handler stops propagation.
                    if (finger.state == FingerState.touchBegin)
                    {
                        element = _topElement;
                        currentEvent.addParams = finger;
                        currentEvent.eventType = EventType.fingerDown;
                        currentEvent.sourceElement = element;
                        while (element != null)
                        {
                            currentEvent.relCursorPoint = finger.position - element.v2Position;
                            if (element.eventReference == null)
                            {
                                element.Event(currentEvent);
                            }
                            else
                            {
                                element.eventReference.Event(currentEvent);
                            }

                            if (currentEvent.propagationStoped)
                                break;

                            element = element.parentNode;
                        }
                    }

                    if (finger.state == FingerState.touchMoving)
                    {
                        element = _topElement;
                        currentEvent.addParams = finger;
                        currentEvent.eventType = EventType.fingerMove;
                        currentEvent.sourceElement = element;
                        while (element != null)
                        {
                            currentEvent.relCursorPoint = finger.position - element.v2Position;
                            if (element.eventReference == null)
                            {
                                element.Event(currentEvent);
                            }
                            else
                            {
                                element.eventReference.Event(currentEvent);
                            }

                            if (currentEvent.propagationStoped)
                                break;

                            element = element.parentNode;
                        }

                        // The squared comparison avoids a square root. With tapZoneSize 10, a move
                        // of (6, 9) gives 117 > 100 and starts the drag once for this touch.
                        if (!finger.dragStarted)
                        {
                            float distance = (finger.position - finger.startPosition).sqrMagnitude;

                            if (distance > tapZoneSize * tapZoneSize)
                            {
                                finger.dragStarted = true;
                                finger.dragStartPosition = finger.position;
                                element = _topElement;
                                currentEvent.addParams = finger;
                                currentEvent.eventType = EventType.fingerDragStart;
                                currentEvent.sourceElement = element;
                                while (element != null)
                                {

                                    currentEvent.relCursorPoint = finger.position - element.v2Position;
                                    if (element.eventReference == null)
                                    {
                                        element.Event(currentEvent);
                                    }
                                    else
                                    {
                                        element.eventReference.Event(currentEvent);
                                    }

                                    if (currentEvent.propagationStoped)
                                        break;

                                    element = element.parentNode;
                                }
                            }
                        }
                    }

                    // Both moving and standing fingers get a bubbled fingerHover each frame.
                    if (finger.state == FingerState.touchMoving || finger.state == FingerState.touchStanding)
                    {
                        element = _topElement;
                        currentEvent.addParams = finger;
                        currentEvent.eventType = EventType.fingerHover;
                        currentEvent.sourceElement = element;
                        while (element != null)
                        {
                            currentEvent.relCursorPoint = finger.position - element.v2Position;
                            if (element.eventReference == null)
                            {
                                element.Event(currentEvent);
                            }
                            else
                            {
                                element.eventReference.Event(currentEvent);
                            }
                            if (currentEvent.propagationStoped)
                                break;

                            element = element.parentNode;
                        }
                    }

                    if (finger.state == FingerState.touchEnded)
                    {
                        element = _topElement;
                        currentEvent.addParams = finger;
                        currentEvent.eventType = EventType.fingerUp;
                        currentEvent.sourceElement = element;
                        while (element != null)
                        {
                            currentEvent.relCursorPoint = finger.position - element.v2Position;
                            if (element.eventReference == null)
                            {
                                element.Event(currentEvent);
                            }
                            else
                            {
                                element.eventReference.Event(currentEvent);
                            }

                            if (currentEvent.propagationStoped)
                                break;

                            element = element.parentNode;
                        }

                        // The forced hover-out pass sends fingerOut to every element the lifted
                        // finger was over, outer ones included.
                        forcedFingerOut = true;
                        FingerHoverOutElement(rootElement, finger);

                        // Inclusive, and not checked against dragStarted. With tapZoneSize 10, a
                        // net move of (6, 8) gives exactly 10 and still taps, even when a drag was
                        // started along the way.
                        float distance = (finger.position - finger.startPosition).magnitude;

                        if (distance <= tapZoneSize)
                        {
                            element = _topElement;
                            currentEvent.addParams = finger;
                            currentEvent.eventType = EventType.tap;
                            currentEvent.sourceElement = element;
                            while (element != null)
                            {
                                currentEvent.relCursorPoint = finger.position - element.v2Position;
                                if (element.eventReference == null)
                                {
                                    element.Event(currentEvent);
                                }
                                else
                                {
                                    element.eventReference.Event(currentEvent);
                                }

                                if (currentEvent.propagationStoped)
                                    break;

                                element = element.parentNode;
                            }
                        }

                        // Marking the finger inactive keeps it out of later passes until a new
                        // Began touch.
                        finger.state = FingerState.inactive;
                        finger.Ended();
                    }
                }
            }
            #endregion


            if (onlyUpdate)
            {
                onlyUpdate = false;
                rootNode.Update();
                return;
            }

            // Опрос ввода текста, и возможная остановка по истечении срока действия фокуса.
            IFocusElement fElem = focusElement as IFocusElement;
            // A focused element that became invisible loses focus. Otherwise it polls its input
            // and receives any text typed this frame.
            if (fElem != null)
            {
                if ( focusElement.realVisible  )
                {
                    fElem.UpdateInput();

                    string currentInput = Input.inputString;
                    if ( !string.IsNullOrEmpty(currentInput) ) {
                        fElem.InsertString(currentInput);
                    }
                }
                else
                {
                    SetFocus(null);
				}
            }
			
			// Rebuilding both before and after rootNode.Update means layout changes made during
			// element updates are applied in the same frame.
			if ( rootNode.bChildNeedRebuild ) {
				RebuildChild ( rootNode );
				rootNode.bNeedRebuild = false;
			}

            rootNode.Update();

            if (rootNode.bChildNeedRebuild)
            {
                RebuildChild(rootNode);
                rootNode.bNeedRebuild = false;
            }


            if (camera3d != null)
            {
                camera3d.Update();
            }
        }

        public bool IsControlCaptured() {
            return focusElement != null;
        }

		/// <summary>
		/// Passing null clears the focus. Refocusing the element that already has focus, matched by
		/// iUID, sends no focus calls. Otherwise the old element gets SetFocus(false) when it
		/// implements IFocusElement, and the new one gets SetFocus(true).
		/// </summary>
		public void SetFocus(IFocusElement target) {
            focusWasSeted = true;
            IFocusElement oldFocusIFocusElement = focusElement as IFocusElement;
            bool needSendEvent = true;
            if (focusElement != null)
            {
                if (focusElement.iUID != (target != null ? target.Element().iUID : -1))
                {
                    if (oldFocusIFocusElement != null)
                    {
                        oldFocusIFocusElement.SetFocus(false);
                    }
                }
                else
                {
                    needSendEvent = false;
                }
            }

            if (target != null && needSendEvent)
            {
				focusElement =  target.Element();
                target.SetFocus(true);
            }
			else if ( target == null ) {
				focusElement = null;
			}
		}

        /// <summary>
        /// Called from Update after the tree has been rebuilt for a new screen size.
        /// </summary>
        public virtual void ScreenSizeChanged()
        {
        }

        /// <summary>
        /// Applies the camera crop immediately instead of waiting for the next Update.
        /// </summary>
        public virtual void Activation()
        {
            active = this;

            UpdateCameraCrop();

            rootNode.Show ();
            pRoot3dGUI.Show();
        }

        public virtual void Deactivation()
        {
            rootNode.Hide();
            pRoot3dGUI.Hide();
        }

        /// <summary>
        /// Removes the current root, every stacked root and the 3D layer, then forgets all
        /// registered ids.
        /// </summary>
        public virtual void Remove()
        {
            rootNode.Remove();
            if (layersStack != null)
            {
                while (layersStack.Count > 0)
                {
                    GUI_Stack_Layer gslr = layersStack.Pop();
                    gslr.root.Remove();
                }
            }

            pRoot3dGUI.Remove();


            htIdTable.Clear();
        }

        class GUI_Stack_Layer {
			public Element root;
		}
        public static GUI active;
        Texture2D freezeTexture;
        TexturedRect freezRect;
        public Element Freeze()
        {
            return freezRect;
        }
        /// <summary>
        /// Removes the freeze overlay and destroys its texture. It does nothing when no overlay
        /// exists.
        /// </summary>
        public void Unfreeze()
        {
            if (freezRect != null)
            {
                freezRect.Remove();
                freezRect = null;
                UnityEngine.Object.Destroy(freezeTexture);
                freezeTexture = null;
            }
        }
    }
}
