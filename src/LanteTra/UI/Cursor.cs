/*
 * Draws a software mouse cursor as a textured rect and keeps one shared instance in a static
 * field. InitCursor creates that instance and Reset removes it; each frame UpdatePosition passes
 * control to the instance's Update or, when there is none, logs a metric event instead. Update
 * turns the mouse position into top-down GUI pixels and clamps it to the screen. It then stores
 * that point for the static position property and places the object shifted by hotPoint. The
 * static position and type properties read the instance without a null check, so InitCursor must
 * run before them.
 */
using UnityEngine;

namespace LanteTra.UI {
    public class Cursor: TexturedRect {

        /// <summary>
        /// The lifecycle state goes into the metric event that UpdatePosition logs, to tell a
        /// cursor never set up from one removed by Reset.
        /// </summary>
        private enum CursorState {
            notInited,
            reseted,
            inited
        }
        Cursor () {
            SetSize(new Vector2(30,30));
                
			gameObject.name = "cursor";
            hotPoint = Vector2.zero;
            UnityEngine.Cursor.visible = false;

            zIndex = 100;
            gameObject.SetActive(false);
            UnityEngine.Cursor.visible = true;
        }

        /// <summary>
        /// Pixel offset of the active point inside the cursor image, subtracted when placing the
        /// object so that this point sits under the mouse.
        /// </summary>
        Vector2 hotPoint;
        CursorType _currentType;
        public bool hideCursor;

        /// <summary>
        /// With no instance this logs an event rather than throwing, so per-frame calls stay
        /// harmless before InitCursor or after Reset.
        /// </summary>
        internal static void UpdatePosition() {
            if(current == null) {
                Metrics.LogEvent("issue",
                    new MetricEventParam("GUI",
                        new MetricEventParam("cursor.Update", cursprInitState.ToString())
                    )
                );
            } else {
                current.Update();
            }
        }

        /// <summary>
        /// Throws NullReferenceException when current is null, that is before InitCursor or after
        /// Reset.
        /// </summary>
        public static Vector2 position {
            get {return current.v2Position;}
        }
        public static CursorType type {
            get {
                return current._currentType;
            }
            set {
                current._currentType = value;
            }
        }
        public static void InitCursor() {
            current = new Cursor();
            cursprInitState = CursorState.inited;
        }
        /// <summary>
        /// Removes the instance's objects first, then clears the reference and records the reseted
        /// state for later UpdatePosition logs.
        /// </summary>
        public static void Reset() {
            if(current != null)
                current.Remove();
            current = null;
            cursprInitState = CursorState.reseted;
        }

        static Cursor current;
        static CursorState cursprInitState = CursorState.notInited;

        public override void Update() {
            base.Update();
            
        	Vector3 mousePos = Input.mousePosition;
            
            // Input.mousePosition counts y from the bottom, so this flips it; with a height of
            // 600, a mouse y of 100 becomes 500.
            mousePos.y = CameraGUI.height - mousePos.y;
            // Clamps to 0..width-1 and 0..height-1; with a width of 800, an x of 850 becomes 799.
            if(mousePos.x < 0)
                mousePos.x = 0;
            if(mousePos.x > CameraGUI.width-1)
                mousePos.x = CameraGUI.width-1;
            if(mousePos.y < 0)
                mousePos.y = 0;
            if(mousePos.y > CameraGUI.height-1)
                mousePos.y = CameraGUI.height-1;
            
            // Stored before the hotPoint shift, so position reports the pointer point, not the
            // image corner.
            v2Position.x = mousePos.x;
            v2Position.y = mousePos.y;
            
            mousePos.z = 5;

			// With hotPoint (3,3) and a pointer at (200,100), the object goes to (197,97);
			// rounding keeps it on whole pixels, at a fixed z of 99.8.
			mousePos.x-=hotPoint.x;
			mousePos.y-=hotPoint.y;
			if(goTransform != null) {
				goTransform.position = new Vector3(Mathf.Round(mousePos.x), Mathf.Round(mousePos.y), 99.8f);
			}
        }

        public void SetType(CursorType ncur) {
            // These lines hide the object and show the system cursor before any check, so an
            // unchanged type returns with the object still inactive.
            gameObject.SetActive(false);
            UnityEngine.Cursor.visible = true;

            if(hideCursor)
                ncur = CursorType.none;
            if(_currentType == ncur)
                return;
            gameObject.SetActive(true);
            _currentType = ncur;
            
            ncur = CursorType.none;
            switch(ncur) {
                case CursorType.none:
                    gameObject.SetActive(false);
                    break;
                case CursorType.arrow:
                    SetTexture(null, new Vector2(0, 0), new Vector2(32, 32));
                    hotPoint = new Vector2(3, 3);
                    break;
                case CursorType.text:
                    SetTexture(null, new Vector2(32, 0), new Vector2(64, 32));
                    hotPoint = new Vector2(16, 16);
                    break;
                case CursorType.pointer:
                    SetTexture(null, new Vector2(0, 32), new Vector2(32, 64));
                    hotPoint = new Vector2(3, 3);
                    break;
                case CursorType.hand:
                    SetTexture(null, new Vector2(32, 32), new Vector2(64, 64));
                    hotPoint = new Vector2(18, 15);
                    break;
                case CursorType.scrollLeft:
                    SetTexture(null, new Vector2(64, 0), new Vector2(96, 32));
                    hotPoint = new Vector2(3, 16);
                    break;
                case CursorType.scrollRight:
                    SetTexture(null, new Vector2(96, 0), new Vector2(128, 32));
                    hotPoint = new Vector2(30, 16);
                    break;
                case CursorType.scrollUp:
                    SetTexture(null, new Vector2(64, 32), new Vector2(96, 64));
                    hotPoint = new Vector2(17, 2);
                    break;
                case CursorType.scrollDown:
                    SetTexture(null, new Vector2(96, 32), new Vector2(128, 64));
                    hotPoint = new Vector2(17, 30);
                    break;
                case CursorType.move:
                    SetTexture(null, new Vector2(0, 64), new Vector2(32, 96));
                    hotPoint = new Vector2(16, 17);
                    break;
                case CursorType.rotate:
                    SetTexture(null, new Vector2(32, 64), new Vector2(64, 96));
                    hotPoint = new Vector2(16, 17);
                    break;
                case CursorType.getInfo:
                    SetTexture(null, new Vector2(0, 96), new Vector2(32, 128));
                    hotPoint = new Vector2(0, 0);
                    break;
                case CursorType.useItem:
                    SetTexture(null, new Vector2(96, 64), new Vector2(128, 96));
                    hotPoint = new Vector2(0, 0);
                    break;
                    
            }
        }
    }
}
