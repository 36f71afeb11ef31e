using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LanteTra.Develop;
using UnityEngine;
using KeyFrame = LanteTra.UI.Animations.KeyFrame;

namespace LanteTra.UI
{
	public enum EPosition
	{
		absolute,
		calculatedTop
	}

	public enum ElementAlignH
	{
		left,
		center,
		right
	}

	public enum ElementAlignV
	{
		top,
		middle,
		bottom
	}

	public enum RMode_Blending
	{
		normal,
		additive
	}

	public enum RMode_MeshColor
	{
		none,
		multiplay
	}

	public enum RMode_Correction
	{
		alphaSmoothStep
	}

	/// <summary>
	/// A node of the GUI tree, mirrored by a GameObject under its parent's. GUI space is screen
	/// pixels with a top-left origin and y down: the transform holds the position relative to the
	/// parent's client origin, v2Position the absolute top-left, and clientRect/cropRect are
	/// absolute. Layout values are set here and laid out by GUI.RebuildElem; a change flags the
	/// element (bNeedRebuild) and its ancestors (bChildNeedRebuild). Touch events reach Event,
	/// which calls the handlers; GUI bubbles them up the parents.
	/// </summary>
	public class Element
	{
		public GUI owner;
		public int iUID;
		public string name;
		public bool removed;
		public GameObject gameObject;
		public Transform goTransform;
		protected CashedObject cashedObject;

		public Element parentNode, firstChild, nextElement;
		public Element clippingBy;
		public Element eventReference;

		public Vector2 v2Position, v2Size;
		public Vector2 boundsInParent;
		public Vector2 _scale = Vector2.one;
		protected StyleRect _clientRect;
		public StyleRect cropRect;
		public float calcelatedOffsetLeft, calcelatedOffsetTop;
		public int curentZIndex;
		public int fingerHoverState;
		public bool isOuterElement, haveOuterElement, notGeneratingEvent;
		public bool obstruct3D = true;
		public bool bNeedRebuild, bChildNeedRebuild;
		public CursorType cursor;
		protected bool desableCroping;

		public Material material;
		public bool materialIsShared;
		protected static Shader shaderNormal = Shader.Find("LanteTra/GUI/Normal");
		/// <summary>
		/// Mesh deformation sent to the shader as _MeshModifMatrix: (scale x, scale y, shear x,
		/// shear y); identity is (1, 1, 0, 0).
		/// </summary>
		protected Vector4 _matrixMeshModif = new Vector4(1, 1, 0, 0);

		Unit _width, _height, _left, _right, _center, _top, _bottom, _middle;
		ElementAlignH alignH;
		ElementAlignV alignV;
		EPosition _position;
		/// <summary>
		/// 1 by default, so a child sits one above its parent: among hit elements of equal
		/// curentZIndex GUI's hover test keeps the last one it tests, and it tests a parent after
		/// its children.
		/// </summary>
		int _zIndex = 1;
		StyleRect _pixelSizeCorrect;
		float _scrollX, _scrollY, _rotationAngle, _saturation = 1;
		Color _color = Color.white;
		bool visible = true;
		readonly List<Anim> anims = new List<Anim>();

		public event Action<Element, Event> onTap;
		Action<Element, Event> onFingerDown, onFingerDrag;

		public Element()
			: this(GUI.active)
		{
		}

		public Element(GUI owner)
		{
			this.owner = owner;
			iUID = GUI.GetNextId();
			_width = _height = _left = _right = _center = _top = _bottom = _middle = new Unit(0);
			_pixelSizeCorrect = new StyleRect(0, 0, 0, 0);
			cashedObject = InitGO();
			gameObject = cashedObject.gameObject;
			goTransform = cashedObject.goTrans;
			gameObject.name = name = GetType().Name;
		}

		/// <summary>
		/// Makes this element's object; plain elements have an empty GameObject.
		/// </summary>
		protected virtual CashedObject InitGO()
		{
			return GetObject(CashedObjectContent.none);
		}

		protected CashedObject GetObject(CashedObjectContent mask)
		{
			return new CashedObject(mask);
		}

		/// <summary>
		/// Called once a frame by GUI. Objects are not pooled, so there is nothing to recycle.
		/// </summary>
		public static void UpdateCash()
		{
		}

		#region tree
		public Element AppendTo(Element parent)
		{
			Unlink();
			parentNode = parent;
			nextElement = null;
			if (parent.firstChild == null)
				parent.firstChild = this;
			else
				parent.ChildBefore(null).nextElement = this;
			goTransform.SetParent(parent.goTransform, false);
			if (isOuterElement)
				parent.haveOuterElement = true;
			MarkRebuild();
			return this;
		}

		public Element AppendToRoot()
		{
			return AppendTo(owner.rootNode);
		}

		public Element Append(Element child)
		{
			child.AppendTo(this);
			return this;
		}

		/// <summary>
		/// Leaves the parent's child list. nextElement is kept, so a walk over the siblings that is
		/// standing on this element still goes on.
		/// </summary>
		void Unlink()
		{
			if (parentNode == null)
				return;
			if (parentNode.firstChild == this)
				parentNode.firstChild = nextElement;
			else
				parentNode.ChildBefore(this).nextElement = nextElement;
			parentNode = null;
		}

		/// <summary>
		/// The child followed by next; with null, the last child.
		/// </summary>
		Element ChildBefore(Element next)
		{
			Element child = firstChild;
			while (child.nextElement != next)
				child = child.nextElement;
			return child;
		}

		public void EachChildren(Action<Element> action, bool recursive = false)
		{
			for (Element child = firstChild, next; child != null; child = next)
			{
				next = child.nextElement;
				action(child);
				if (recursive)
					child.EachChildren(action, true);
			}
		}

		/// <summary>
		/// Removes the children, then this element: it leaves the tree, its animations and
		/// handlers are dropped and its object is destroyed. A second call does nothing.
		/// </summary>
		public virtual void Remove()
		{
			if (removed)
				return;
			EachChildren(child => child.Remove());
			Unlink();
			removed = true;
			visible = false;
			anims.Clear();
			onTap = null;
			onFingerDown = onFingerDrag = null;
			if (material != null && !materialIsShared)
				UnityEngine.Object.Destroy(material);
			cashedObject.Remove();
		}

		public Element SetName(string name)
		{
			this.name = name;
			gameObject.name = name;
			return this;
		}
		#endregion

		#region layout
		/// <summary>
		/// Flags this element for layout and every ancestor for the walk that reaches it.
		/// </summary>
		void MarkRebuild()
		{
			bNeedRebuild = true;
			for (Element p = parentNode; p != null; p = p.parentNode)
				p.bChildNeedRebuild = true;
		}

		Unit AlignH(Unit value, ElementAlignH align)
		{
			alignH = align;
			MarkRebuild();
			return value;
		}

		Unit AlignV(Unit value, ElementAlignV align)
		{
			alignV = align;
			MarkRebuild();
			return value;
		}

		public Unit width { get { return _width; } set { _width = value; MarkRebuild(); } }
		public Unit height { get { return _height; } set { _height = value; MarkRebuild(); } }
		public Unit left { get { return _left; } set { _left = AlignH(value, ElementAlignH.left); } }
		public Unit right { get { return _right; } set { _right = AlignH(value, ElementAlignH.right); } }
		public Unit center { get { return _center; } set { _center = AlignH(value, ElementAlignH.center); } }
		public Unit top { get { return _top; } set { _top = AlignV(value, ElementAlignV.top); } }
		public Unit bottom { get { return _bottom; } set { _bottom = AlignV(value, ElementAlignV.bottom); } }
		public Unit middle { get { return _middle; } set { _middle = AlignV(value, ElementAlignV.middle); } }

		/// <summary>
		/// The value of the vertical anchor in use (top, middle or bottom).
		/// </summary>
		public Unit verticalRaw
		{
			get { return alignV == ElementAlignV.top ? _top : alignV == ElementAlignV.middle ? _middle : _bottom; }
		}

		public ElementAlignH GetAlignH()
		{
			return alignH;
		}

		public ElementAlignV GetAlignV()
		{
			return alignV;
		}

		public EPosition position { get { return _position; } set { _position = value; MarkRebuild(); } }
		public int zIndex { get { return _zIndex; } set { _zIndex = value; MarkRebuild(); } }

		/// <summary>
		/// An inset taken off the size and added to the offset.
		/// </summary>
		public StyleRect pixelSizeCorrect { get { return _pixelSizeCorrect; } set { _pixelSizeCorrect = value; MarkRebuild(); } }

		public float scrollX { get { return _scrollX; } set { _scrollX = value; EachChildren(child => child.MarkRebuild()); } }
		public float scrollY { get { return _scrollY; } set { _scrollY = value; EachChildren(child => child.MarkRebuild()); } }

		public StyleRect clientRect
		{
			get { return _clientRect; }
		}

		public virtual Element SetSize(Vector2 v2NS)
		{
			v2Size = v2NS;
			_clientRect = new StyleRect(v2Position.x, v2Position.y, v2Position.x + v2Size.x, v2Position.y + v2Size.y);
			return this;
		}

		/// <summary>
		/// Takes the position relative to the parent's client origin.
		/// </summary>
		public void SetPosition(Vector2 position)
		{
			v2Position = parentNode == null ? position : parentNode.v2Position + position;
			_clientRect = new StyleRect(v2Position.x, v2Position.y, v2Position.x + v2Size.x, v2Position.y + v2Size.y);
			goTransform.localPosition = new Vector3(position.x, position.y, _zIndex * 0.01f);
		}

		/// <summary>
		/// Scales from the top-left corner; children follow through the transform.
		/// </summary>
		public Vector2 scale
		{
			get { return _scale; }
			set
			{
				_scale = value;
				goTransform.localScale = new Vector3(value.x, value.y, 1);
				MarkRebuild();
			}
		}

		/// <summary>
		/// Degrees around z, about the top-left corner; children turn with it.
		/// </summary>
		public float rotationAngle
		{
			get { return _rotationAngle; }
			set
			{
				_rotationAngle = value;
				goTransform.localRotation = Quaternion.Euler(0, 0, value);
			}
		}

		public Element SetRotation(float angle)
		{
			rotationAngle = angle;
			return this;
		}

		/// <summary>
		/// Called by GUI with the parent's crop once cropRect is set; mesh elements clip here.
		/// </summary>
		public virtual void Crop(StyleRect crop)
		{
		}

		/// <summary>
		/// An outer element ignores its parent's crop: it is clipped by clip's crop, or by the
		/// nearest non-outer ancestor's without one. Hit tests reach it even outside the parent.
		/// </summary>
		public Element SetOuter(bool outer = true, Element clip = null)
		{
			isOuterElement = outer;
			clippingBy = clip;
			if (outer && parentNode != null)
				parentNode.haveOuterElement = true;
			MarkRebuild();
			return this;
		}

		public Element SetOuter(Element clip)
		{
			return SetOuter(true, clip);
		}
		#endregion

		#region style
		/// <summary>
		/// Sets values from "name:value;" pairs: width, height, left, right, center, top, bottom,
		/// middle (Npx, N%, Nsh), z-index, position (absolute or top), color (#rgb, #rgba,
		/// #rrggbb, #rrggbbaa), pixel-correction (top,right,bottom,left as in CSS, one value for
		/// all, with #sh or #px); tint is taken and ignored.
		/// </summary>
		public Element Style(string style)
		{
			foreach (string pair in style.Split(';'))
			{
				int colon = pair.IndexOf(':');
				if (colon < 0)
					continue;
				string key = pair.Substring(0, colon).Trim(), value = pair.Substring(colon + 1).Trim();
				bool known = true;
				try
				{
					switch (key)
					{
						case "width": width = ParseUnit(value); break;
						case "height": height = ParseUnit(value); break;
						case "left": left = ParseUnit(value); break;
						case "right": right = ParseUnit(value); break;
						case "center": center = ParseUnit(value); break;
						case "top": top = ParseUnit(value); break;
						case "bottom": bottom = ParseUnit(value); break;
						case "middle": middle = ParseUnit(value); break;
						case "z-index": zIndex = int.Parse(value, CultureInfo.InvariantCulture); break;
						case "position": position = value == "top" ? EPosition.calculatedTop : EPosition.absolute; break;
						case "color": color = ParseColor(value); break;
						case "pixel-correction": pixelSizeCorrect = ParseInset(value); break;
						case "tint": break;
						default: known = false; break;
					}
				}
				catch (FormatException)
				{
					known = false;
				}
				if (!known)
					DevTools.Report("GUI-> Invalid style \"" + pair.Trim() + "\" of element " + name, style, ReportLevel.warning);
			}
			return this;
		}

		public string style
		{
			set { Style(value); }
		}

		/// <summary>
		/// Floats built by string concatenation may carry a decimal comma, so both are read.
		/// </summary>
		static float ParseFloat(string s)
		{
			return float.Parse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		static Unit ParseUnit(string s)
		{
			if (s.EndsWith("px"))
				return new Unit(ParseFloat(s.Substring(0, s.Length - 2)));
			if (s.EndsWith("sh"))
				return new Unit(ParseFloat(s.Substring(0, s.Length - 2)), SUnit.screenHeight);
			if (s.EndsWith("%"))
				return new Unit(ParseFloat(s.Substring(0, s.Length - 1)), SUnit.percent);
			return new Unit(ParseFloat(s));
		}

		static Color ParseColor(string s)
		{
			string hex = s.TrimStart('#');
			if (hex.Length <= 4)
				hex = string.Concat(hex.Select(c => new string(c, 2)));
			if (hex.Length == 6)
				hex += "ff";
			if (hex.Length != 8)
				throw new FormatException("color");
			uint n = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			return new Color((n >> 24) / 255f, (n >> 16 & 255) / 255f, (n >> 8 & 255) / 255f, (n & 255) / 255f);
		}

		static StyleRect ParseInset(string s)
		{
			SUnit unit = SUnit.pixel;
			int hash = s.IndexOf('#');
			if (hash >= 0)
			{
				if (s.Substring(hash + 1).Trim() == "sh")
					unit = SUnit.screenHeight;
				s = s.Substring(0, hash);
			}
			string[] p = s.Split(',');
			float top = ParseFloat(p[0]);
			float right = p.Length > 1 ? ParseFloat(p[1]) : top;
			float bottom = p.Length > 2 ? ParseFloat(p[2]) : top;
			float left = p.Length > 3 ? ParseFloat(p[3]) : right;
			return new StyleRect(left, top, right, bottom, unit);
		}
		#endregion

		#region visibility
		/// <summary>
		/// This element and all its ancestors are shown.
		/// </summary>
		public bool realVisible
		{
			get
			{
				for (Element e = this; e != null; e = e.parentNode)
					if (!e.visible)
						return false;
				return true;
			}
		}

		public Element Hide()
		{
			if (visible && !removed)
			{
				visible = false;
				gameObject.SetActive(false);
			}
			return this;
		}

		/// <summary>
		/// Layout skips hidden elements, so a shown one is laid out again; a root lays out its
		/// children.
		/// </summary>
		public Element Show()
		{
			if (!visible && !removed)
			{
				visible = true;
				gameObject.SetActive(true);
				if (parentNode != null)
					MarkRebuild();
				else
					EachChildren(child => child.MarkRebuild());
			}
			return this;
		}

		/// <summary>
		/// Shows the element, then takes its alpha to 1 (from 0 when it was hidden). It waits for
		/// the animations queued before it.
		/// </summary>
		public Element FadeIn(float duration = 0.3f, Action onComplete = null)
		{
			return Enqueue(duration, null, onComplete, new KeyFrame[] { new Fade(true) });
		}

		/// <summary>
		/// Takes the alpha to 0, then hides the element. A zero duration with nothing queued acts
		/// at once.
		/// </summary>
		public Element FadeOut(float duration = 0.3f, Action onComplete = null)
		{
			return Enqueue(duration, null, onComplete, new KeyFrame[] { new Fade(false) });
		}

		public Element FadeInRecursively(float duration)
		{
			FadeIn(duration);
			return FadeInChildrenRecursively(duration);
		}

		public Element FadeOutRecursively(float duration)
		{
			FadeOut(duration);
			return FadeOutChildrenRecursively(duration);
		}

		public Element FadeInChildrenRecursively(float duration)
		{
			EachChildren(e => e.FadeIn(duration), true);
			return this;
		}

		public Element FadeOutChildrenRecursively(float duration)
		{
			EachChildren(e => e.FadeOut(duration), true);
			return this;
		}

		class Fade : KeyFrame
		{
			readonly bool fadeIn;
			float start;

			public Fade(bool fadeIn)
			{
				this.fadeIn = fadeIn;
			}

			internal override void Init(Element target)
			{
				base.Init(target);
				start = fadeIn && !target.visible ? 0 : target.color.a;
				if (fadeIn)
					target.Show();
			}

			public override void Update(float progress)
			{
				Color c = target.color;
				c.a = start + ((fadeIn ? 1 : 0) - start) * progress;
				target.color = c;
				if (progress >= 1 && !fadeIn)
					target.Hide();
			}
		}
		#endregion

		#region animation
		class Anim
		{
			public float duration, time;
			public AnimationCurve ease;
			public Action done;
			public KeyFrame[] frames;
			public bool started;
		}

		/// <summary>
		/// Queues a segment: it starts when the ones before it end, calls Init on its keyframes
		/// then, and Update each frame with the time's share (through ease when given); at the
		/// end Update(1), then done. Hidden elements animate too.
		/// </summary>
		public Element Animate(float duration, params KeyFrame[] keyFrames)
		{
			return Enqueue(duration, null, null, keyFrames);
		}

		public Element Animate(float duration, Action onComplete, params KeyFrame[] keyFrames)
		{
			return Enqueue(duration, null, onComplete, keyFrames);
		}

		public Element Animate(float duration, AnimationCurve ease, params KeyFrame[] keyFrames)
		{
			return Enqueue(duration, ease, null, keyFrames);
		}

		Element Enqueue(float duration, AnimationCurve ease, Action done, KeyFrame[] frames)
		{
			if (removed)
				return this;
			anims.Add(new Anim { duration = duration, ease = ease, done = done, frames = frames });
			if (duration <= 0 && anims.Count == 1)
				RunAnimations(0);
			return this;
		}

		/// <summary>
		/// Advances the queue by dt; time left over by a finished segment goes to the next one.
		/// </summary>
		void RunAnimations(float dt)
		{
			while (anims.Count > 0 && !removed)
			{
				Anim a = anims[0];
				if (!a.started)
				{
					a.started = true;
					foreach (KeyFrame k in a.frames)
						k.Init(this);
				}
				a.time += dt;
				if (a.time < a.duration)
				{
					float p = a.time / a.duration;
					if (a.ease != null)
						p = a.ease.Evaluate(p);
					foreach (KeyFrame k in a.frames)
						k.Update(p);
					return;
				}
				dt = a.time - a.duration;
				anims.RemoveAt(0);
				foreach (KeyFrame k in a.frames)
					k.Update(1);
				if (a.done != null)
					a.done();
			}
		}

		/// <summary>
		/// Empties the queue. With complete, the queued segments first reach their end values and
		/// call their callbacks, in order.
		/// </summary>
		public void StopAnimation(bool complete = false)
		{
			Anim[] stopped = anims.ToArray();
			anims.Clear();
			if (!complete)
				return;
			foreach (Anim a in stopped)
			{
				foreach (KeyFrame k in a.frames)
				{
					if (!a.started)
						k.Init(this);
					k.Update(1);
				}
				if (a.done != null)
					a.done();
			}
		}

		/// <summary>
		/// Runs the animations, then the children's Update (hidden ones too).
		/// </summary>
		public virtual void Update()
		{
			if (anims.Count > 0)
				RunAnimations(UnityEngine.Time.deltaTime);
			for (Element child = firstChild, next; child != null; child = next)
			{
				next = child.nextElement;
				if (!child.removed)
					child.Update();
			}
		}
		#endregion

		#region events
		public Element OnTap(Action<Element, Event> handler)
		{
			onTap += handler;
			return this;
		}

		public Element OnTap_Remove(Action<Element, Event> handler)
		{
			onTap -= handler;
			return this;
		}

		public Element OnFingerDown(Action<Element, Event> handler)
		{
			onFingerDown += handler;
			return this;
		}

		/// <summary>
		/// Called when a drag starts, once the finger leaves GUI.tapZoneSize.
		/// </summary>
		public Element OnFingerDrag(Action<Element, Event> handler)
		{
			onFingerDrag += handler;
			return this;
		}

		/// <summary>
		/// Hit tests skip this element and its subtree.
		/// </summary>
		public Element IgnoreEvents()
		{
			notGeneratingEvent = true;
			return this;
		}

		public virtual void Event(Event evnt)
		{
			Action<Element, Event> handler = evnt.eventType switch
			{
				EventType.tap => onTap,
				EventType.fingerDown => onFingerDown,
				EventType.fingerDragStart => onFingerDrag,
				_ => null
			};
			if (handler != null)
				handler(this, evnt);
		}

		/// <summary>
		/// The point (screen pixels, top-left origin) lies in the visible part of the element.
		/// </summary>
		public virtual bool TestPoint(Vector2 v2CursorPoint)
		{
			return v2CursorPoint.x >= cropRect.left && v2CursorPoint.x <= cropRect.right
				&& v2CursorPoint.y >= cropRect.top && v2CursorPoint.y <= cropRect.bottom;
		}

		/// <summary>
		/// Gives the focus to the next shown focusable element of the tree, in tree order.
		/// </summary>
		public void FocusOnNextTabElement()
		{
			List<IFocusElement> focusable = new List<IFocusElement>();
			owner.rootNode.EachChildren(e =>
			{
				if (e is IFocusElement f && e.realVisible)
					focusable.Add(f);
			}, true);
			if (focusable.Count > 0)
				owner.SetFocus(focusable[(focusable.IndexOf(this as IFocusElement) + 1) % focusable.Count]);
		}
		#endregion

		#region rendering
		bool ownMaterial
		{
			get { return material != null && !materialIsShared; }
		}

		/// <summary>
		/// The tint of the element's own material (_Color); white by default.
		/// </summary>
		public Color color
		{
			get { return _color; }
			set
			{
				_color = value;
				if (ownMaterial)
					material.SetColor("_Color", value);
			}
		}

		public Element SetColor(Color color)
		{
			this.color = color;
			return this;
		}

		public float saturation
		{
			get { return _saturation; }
			set
			{
				_saturation = value;
				if (ownMaterial)
					material.SetFloat("_Saturation", value);
			}
		}

		public void SetStencilFade(float low, float high)
		{
			if (ownMaterial)
				material.SetVector("_StencilFade", new Vector4(low, high));
		}

		/// <summary>
		/// A new material of its own for this element, carrying its colour.
		/// </summary>
		protected Material GetMaterial(Shader shader)
		{
			Material m = new Material(shader);
			m.SetColor("_Color", _color);
			return m;
		}

		protected void RenderMode_Reset()
		{
			Render_Blending(RMode_Blending.normal);
			Render_MeshColor(RMode_MeshColor.none);
		}

		protected virtual void Render_Blending(RMode_Blending blending)
		{
			if (ownMaterial)
				material.SetFloat("_Additive", blending == RMode_Blending.additive ? 1 : 0);
		}

		/// <summary>
		/// multiplay multiplies the colour by the mesh's vertex colours.
		/// </summary>
		protected void Render_MeshColor(RMode_MeshColor mode)
		{
			if (ownMaterial)
				material.SetFloat("_MeshColor", mode == RMode_MeshColor.multiplay ? 1 : 0);
		}

		/// <summary>
		/// Turns the correction on; alphaSmoothStep is the only one.
		/// </summary>
		public Element Render_Correction(RMode_Correction mode)
		{
			if (ownMaterial)
				material.SetFloat("_AlphaCorrection", 1);
			return this;
		}

		/// <summary>
		/// Alpha is remapped by smoothstep(from, to) while alphaSmoothStep correction is on.
		/// </summary>
		public Element SetAlphaSmoothStep(float from, float to)
		{
			if (ownMaterial)
				material.SetVector("_AlphaSmoothStep", new Vector4(from, to));
			return this;
		}

		public void PrepareToPerspective()
		{
			SetPerspective(true, v2Position, new Vector4(1, 1, 0, 0), 0);
		}

		public void RemoveParspective()
		{
			SetPerspective(false, v2Position, new Vector4(1, 1, 0, 0), 0);
		}

		/// <summary>
		/// Deforms this subtree's meshes around pivot (screen pixels) by matrix, see
		/// _matrixMeshModif.
		/// </summary>
		public void SetPerspectiveMatrix(Vector2 pivot, Vector4 matrix, float z)
		{
			SetPerspective(true, pivot, matrix, z);
		}

		/// <summary>
		/// Tilts around x and y shorten the other axis by their cosine; the flat turn goes in as
		/// the shear's angle.
		/// </summary>
		public void SetPerspectiveRotation(PerspectiveParams p)
		{
			SetPerspectiveMatrix(p.pivot, new Vector4(p.scale * Mathf.Cos(p.rotation.y * Mathf.Deg2Rad),
				p.scale * Mathf.Cos(p.rotation.x * Mathf.Deg2Rad), Mathf.Sin(p.rotation.z * Mathf.Deg2Rad), 0), p.zFactor);
		}

		void SetPerspective(bool on, Vector2 pivot, Vector4 matrix, float z)
		{
			_matrixMeshModif = matrix;
			if (ownMaterial)
			{
				material.SetFloat("_Perspective", on ? 1 : 0);
				material.SetVector("_MeshModifMatrix", matrix);
				material.SetVector("_MeshModifPivot", new Vector4(pivot.x, pivot.y, z, 0));
			}
			EachChildren(child => child.SetPerspective(on, pivot, matrix, z));
		}
		#endregion
	}
}
