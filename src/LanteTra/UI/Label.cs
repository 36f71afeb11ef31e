/*
 * Draws a text string as a mesh, using a distance-field shader or an alpha shader picked from the
 * font's render mode. Most setters only store values in fontParams and raise
 * fontParams.needRebuild. Update then rebuilds the mesh once through font.SetTextMesh, may resize
 * the element to fit the text, and raises a textRenderingComplite event that Event hands to the
 * OnTextRebuild handlers. Effect methods swap the material's shader and write the shared smooth
 * and threshold values again. Labels that call SetLocalization join a static event, which
 * LanguageChanged fires to reload their text from Localization.
 */
using LanteTra.Develop;
using LanteTra.UI.Font;
using UnityEngine;

namespace LanteTra.UI
{
	public class Label : MeshRendererElement 
	{
		private string _text;
		#region Font and face
		Font.Font _font;
		/// <summary>
		/// The setter writes the font texture into _MainTex even when the material is shared, and
		/// queues a rebuild.
		/// </summary>
		public Font.Font font
		{
			get { return _font; }
			set
			{
				_font = value;
				fontParams.needRebuild = true;
				material.SetTexture("_MainTex", _font.fontTexture);
			}
		}
		/// <summary>
		/// Holds the layout inputs (size, alignment, area, colours) and the needRebuild flag that
		/// Update checks.
		/// </summary>
		public TextParam fontParams;

		/// <summary>
		/// When set, SetSize copies the element size into fontParams.areaSize, so text lays out
		/// inside the element.
		/// </summary>
		public bool autoSize;
		/// <summary>
		/// When set, each rebuild resizes the element to the measured text instead.
		/// </summary>
		public bool autoSizeRevers;
        #endregion

        public Label(Unit size = new Unit(), TextAlign align = TextAlign.left, TextVAlign valign = TextVAlign.top, Material sharedMaterial = null) 
            : this(null, size, align, valign, sharedMaterial) { }
        private float _sdf_smooth = 0.1f;
        private float _sdf_threshold = 0.5f;
        /// <summary>
        /// The material is assigned before the font, because the font setter writes to it.
        /// fontParams is reset to Default before the font is set, so the needRebuild flag raised by
        /// the setter is kept.
        /// </summary>
        public Label(Font.Font font, Unit size = new Unit(), TextAlign align = TextAlign.left, TextVAlign valign = TextVAlign.top, Material sharedMaterial = null)
        {
            if (sharedMaterial != null)
            {
                cashedObject.meshRenderer.sharedMaterial = material = sharedMaterial;
                materialIsShared = true;
            }
            else
            {
                cashedObject.meshRenderer.sharedMaterial = material = GetMaterial(sdfShaderNormal);
            }
            autoSize = true;

            fontParams = TextParam.Default;
            textMesh = new Font.TextMesh();
            textMesh.mesh = cashedObject.mesh;

            this.font = font ?? Font.Font.Get();

            // A size whose value is 0 or less, such as the default Unit, falls back to the font's
            // sizeBase.
            fontParams.charSize = size.value > 0 ? size : new Unit(this.font.sizeBase);
            fontParams.align = align;
            fontParams.valign = valign;
            SetFontRenderMode(this.font.renderMode);
            RenderMode_Reset();

            _sdf_smooth = 0.1f;
            _sdf_threshold = 0.5f;
            // Pushes the smooth and threshold values just set, plus the mesh-modifier matrix, into
            // the material.
            SDF_ApplaySharedParams();
        }


        /// <summary>
        /// Raised only through Event, once a rebuild has finished.
        /// </summary>
        event System.EventHandler ontextRebuild;

        public Label OnTextRebuild(System.EventHandler handler)
        {
            this.ontextRebuild += handler;
            return this;
        }

        public Label OnTextRebuild_Remove(System.EventHandler handler)
        {
            this.ontextRebuild -= handler;
            return this;
        }


        public override void Event(Event evnt)
        {
            // Completion events go to the local handlers and are not passed on to the base class.
            if (evnt.eventType == EventType.textRenderingComplite)
            {
                if (ontextRebuild != null)
                    ontextRebuild.Invoke(this, evnt);
                return;
            }
            base.Event(evnt);
        }


        public Label SetAutosize(bool autosize = true, bool revers = false)
		{
			this.autoSize = autosize;
			this.autoSizeRevers = revers;
			return this;
		}

		public Label SetLineHeight(float lineSize)
		{
			fontParams.lineHeight = lineSize;
			fontParams.needRebuild = true;
			return this;
		}

		public Label SetFontSize(Unit size)
		{
			fontParams.charSize = size;
			fontParams.needRebuild = true;
			return this;
		}


		public Label SetAlign(Font.TextAlign align)
		{
			fontParams.align = align;
			fontParams.needRebuild = true;
			return this;
		}


		public Label SetVAlign(Font.TextVAlign valign)
		{
			fontParams.valign = valign;
			fontParams.needRebuild = true;
			return this;
		}

		public Label SetTextAreaSize(Vector2 size)
		{
			fontParams.areaSize = size;
			fontParams.needRebuild = true;
			return this;
		}

		/// <summary>
		/// Stores the values as well as setting them, so a later shader swap from an effect method
		/// writes them again.
		/// </summary>
		public Label SDF_SetThreshold(float smooth = 0.1f, float threshold = 0.5f)
		{
            _sdf_smooth = smooth;
            _sdf_threshold = threshold;
			material.SetFloat("_Smooth", smooth);
			material.SetFloat("_Threshold", threshold);
			return this;
		}
        /// <summary>
        /// Called after every shader change so the new shader gets the current smooth, threshold
        /// and mesh-modifier values.
        /// </summary>
        void SDF_ApplaySharedParams()
        {
            material.SetFloat("_Smooth", _sdf_smooth);
            material.SetFloat("_Threshold", _sdf_threshold);
            material.SetVector("_MeshModifMatrix", _matrixMeshModif);
        }

        #region shader
        Font.LabelEffect activeEffect;

        public static Shader sdfShaderNormal;
        public static Shader sdfShaderStroke;
        public static Shader sdfShaderOverGlow;
        public static Shader sdfShaderDropShadow;
		static Shader shader_Alpha;

		/// <summary>
		/// Shaders are looked up by name once and shared by every label.
		/// </summary>
		static Label()
		{
			sdfShaderNormal = Shader.Find("LanteTra/GUI/Font/DistantionField");
			shader_Alpha = Shader.Find("LanteTra/GUI/Font/Alpha");
			sdfShaderDropShadow = Shader.Find("LanteTra/GUI/Font/DistantionFieldDropShadow");
			sdfShaderStroke = Shader.Find("LanteTra/GUI/Font/DistantionFieldStroke");
			sdfShaderOverGlow = Shader.Find("LanteTra/GUI/Font/DistantionFieldOverGlow");
			Debug.developerConsoleVisible = true;
		}

		public Label SDF_Effect_None()
		{ 
			// The shader is only swapped when the effect changes, so repeated calls cost no shader
			// switch.
			if (activeEffect != Font.LabelEffect.none)
			{
				material.shader = sdfShaderNormal;
                SDF_ApplaySharedParams();
				activeEffect = Font.LabelEffect.none;
			}
			return this;
		}

		public Label SDF_Effect_Stroke(Color color, float width, float smooth)
		{ 
			// Width, smoothing and colour are written on every call, so the same effect can be
			// called again to retune it.
			if (activeEffect != Font.LabelEffect.stroke)
			{
				material.shader = sdfShaderStroke;
				activeEffect = Font.LabelEffect.stroke;
                SDF_ApplaySharedParams();
            }
			material.SetFloat("_effect_Width", width);
			material.SetFloat("_effect_Smooth", smooth);
			material.SetColor("_effect_Color", color);
			return this;
		}

		public Label SDF_Effect_Overglow(Color color, float width, float smooth)
		{ 
			if (activeEffect != Font.LabelEffect.overGlow)
			{
				material.shader = sdfShaderOverGlow;
				activeEffect = Font.LabelEffect.overGlow;
                SDF_ApplaySharedParams();
            }
            material.SetFloat("_effect_Width", width);
			material.SetFloat("_effect_Smooth", smooth);
			material.SetColor("_effect_Color", color);
			return this;
		}

		public Label SDF_Effect_DropShadow(Color color, float width, float smooth, Vector2 offset)
		{ 
			if (activeEffect != Font.LabelEffect.dropShadow)
			{
				material.shader = sdfShaderDropShadow;
				activeEffect = Font.LabelEffect.dropShadow;
                SDF_ApplaySharedParams();
            }
            material.SetFloat("_effect_Width", width);
			material.SetFloat("_effect_Smooth", smooth);
			material.SetColor("_effect_Color", color);
			// The offset is given in font-texture pixels and turned into uv. For example, (2, -2)
			// on a 512×512 texture gives about (0.0039, -0.0039).
			material.SetVector("_effect_Offset",  new Vector4(offset.x/font.fontTexture.width, offset.y/font.fontTexture.height));
			return this;
		}


		#endregion

		Font.TextMesh textMesh;

		public Label MakeDynamic()
		{
			textMesh.mesh.MarkDynamic();
			return this;
		}

		/// <summary>
		/// With rebuilInmediatly false, the mesh changes on the next Update.
		/// </summary>
		public Label SetText(string text, bool rebuilInmediatly = false)
		{
			#region developer
			if (removed)
				throw new System.Exception("Set text to removed label");
			#endregion
			this.text = text;
			if (rebuilInmediatly)
			{
				RebuildTextMesh();
			}
			return this;
		}

		bool haveLocalizationDictionary;
		string key;

		/// <summary>
		/// The first call adds RefreshAllLocalizationLabel to the static refresh event, and Remove
		/// detaches it.
		/// </summary>
		public Label SetLocalization(string key, bool rebuilInmediatly = false)
		{
			#region developer
			if (removed)
				throw new System.Exception("Set text to removed label");
			#endregion
				
			this.key = key;
			// haveLocalizationDictionary keeps the handler from being added twice. Later calls
			// only change the key and the text.
			if (!haveLocalizationDictionary)
				refreshAllLocalizationLabel += RefreshAllLocalizationLabel;
			haveLocalizationDictionary = true;
			text = Localization.GetString(key);
			if (rebuilInmediatly)
			{
				RebuildTextMesh();
			}
			return this;
		}

		/// <summary>
		/// Writes _text directly and raises the flag, so the new string is meshed on the next
		/// Update and not in the middle of LanguageChanged.
		/// </summary>
		void RefreshAllLocalizationLabel()
		{
			_text = Localization.GetString(key);
			fontParams.needRebuild = true;
		}

		public string text
		{
			get { return _text;  }
			// Any assignment queues a rebuild, even when the string is unchanged.
			set { _text = value; fontParams.needRebuild = true; }
		}

		/// <summary>
		/// Both blending modes pick the shader from fontRenderMode in the same way.
		/// </summary>
		protected override void Render_Blending(RMode_Blending blending)
		{
			switch (blending)
			{
				case RMode_Blending.normal:
                    {
                        switch (fontRenderMode)
                        {
                            case Font.FontRenderMode.destantionField: material.shader = sdfShaderNormal; break;
                            case Font.FontRenderMode.pixelCorrection: material.shader = shader_Alpha; break;
                        }
                    }
					break;
				case RMode_Blending.additive:
                    {
                        switch (fontRenderMode)
                        {
                            case Font.FontRenderMode.destantionField: material.shader = sdfShaderNormal; break;
                            case Font.FontRenderMode.pixelCorrection: material.shader = shader_Alpha; break;
                        }
                    }
					break;
			}
        }


        public static event System.Action refreshAllLocalizationLabel;

		/// <summary>
		/// Reloads the text of every subscribed label. The meshes follow on each label's next
		/// Update.
		/// </summary>
		public static void LanguageChanged()
		{ 
			if(refreshAllLocalizationLabel!=null)
				refreshAllLocalizationLabel.Invoke();
		}

		/// <summary>
		/// Each colour overload also switches the mesh colour mode to multiplay.
		/// </summary>
		public Label SetColorFilling()
		{
			fontParams.textColor = Color.white;
			fontParams.colorFilling = FontColorFilling.solid;
			Render_MeshColor(RMode_MeshColor.multiplay);
			fontParams.needRebuild = true;
			return this;
		}

		public Label SetColorFilling(Color color, FontColorFilling fillingType = FontColorFilling.solid)
		{
			fontParams.textColor = color;
			fontParams.colorFilling = fillingType;
			Render_MeshColor(RMode_MeshColor.multiplay);
			fontParams.needRebuild = true;
			return this;
		}


		public Label SetColorFilling(Color color, Color color2, FontColorFilling fillingType = FontColorFilling.verticalGradient)
		{
			fontParams.textColor = color;
			fontParams.textColor2 = color2;
			fontParams.colorFilling = fillingType;
			fontParams.needRebuild = true;
			Render_MeshColor(RMode_MeshColor.multiplay);
			return this;
		}

		public Label SetFonts()
		{
			return this;
		}

		public Label SetEmbedProcess(System.Action<TextEmbed> onEmbed)
		{
			textMesh.embedProcess = onEmbed;
			return this;
		}


        FontRenderMode fontRenderMode;
        

        /// <summary>
        /// pixelCorrection leaves the current shader in place.
        /// </summary>
        Label SetFontRenderMode(FontRenderMode mode)
        {
            fontRenderMode = mode;
            switch (mode)
            {
                case FontRenderMode.destantionField:
                    material.shader = sdfShaderNormal;
                    break;
                case FontRenderMode.pixelCorrection:
                    break;
            }
            return this;
        }
        public Label ForcedRebuildText()
        {
            RebuildTextMesh();
            return this;
        }


        /// <summary>
        /// A null textMesh is reported and ignored. A null font falls back to Font.Get().
        /// </summary>
        void RebuildTextMesh()
		{
            if (textMesh == null)
            {
                Debug.LogError("Try change text mesh on removed label");
                LanteTra.Develop.DevTools.Report("Try change text mesh on removed label", string.Empty, ReportLevel.warning);
                return;
            }
			if (_font == null) {
				_font = Font.Font.Get();
			}
			// Empty text clears the mesh and returns before needRebuild is reset, so Update
			// repeats the clear each frame until text is set.
			if (string.IsNullOrEmpty (_text)) {
				textMesh.mesh.Clear ();
				return;
			}
            // Code reached from SetTextMesh can read the label being built here. The field is
            // cleared once it returns.
            Label.currentRebuilding = this;
			font.SetTextMesh ( _text, ref fontParams, textMesh, owner);
            Label.currentRebuilding = null;

			// Width is the measured text width plus left and right padding. Height is the measured
			// height plus one character size plus top and bottom padding. For example, measured
			// size (120, 40), charSize 0.05 of a screen height of 800, and padding of 2 on each
			// side give width 124 and height 40 + 40 + 4 = 84.
			if(autoSizeRevers)
			{
				width = new Unit( fontParams.calculatedSize.x + pixelSizeCorrect.left + pixelSizeCorrect.right, SUnit.pixel);

                if (fontParams._charSize.type == SUnit.screenHeight)
                {
                    height = new Unit(fontParams.calculatedSize.y + fontParams._charSize.value * owner.screenHeight +
                                                pixelSizeCorrect.bottom + pixelSizeCorrect.top, SUnit.pixel);
                }
                else
                {
                    height = new Unit(fontParams.calculatedSize.y + fontParams._charSize.value +
                                                pixelSizeCorrect.bottom + pixelSizeCorrect.top, SUnit.pixel);
                }
			}

            fontParams.needRebuild = false;

            // The event object is only built when someone listens. It travels through Event, which
            // invokes ontextRebuild.
            if(ontextRebuild!=null)
            {
                Event evnt = new Event();
                evnt.eventType = EventType.textRenderingComplite;
                this.Event(evnt);
            }
		}

        /// <summary>
        /// Set only while SetTextMesh runs, otherwise null.
        /// </summary>
        public static Label currentRebuilding;


		public override Element SetSize(Vector2 v2NS)
		{
			v2Size = v2NS;
			if (autoSize) 
			{
				// Comparing with the old area avoids a rebuild on every layout pass when the size
				// did not change.
				if (v2NS != fontParams.areaSize) 
				{
					fontParams.areaSize = v2NS;
					fontParams.needRebuild = true;
				}
			}

			// The client rect spans from v2Position to v2Position + v2Size.
			_clientRect = new StyleRect (v2Position.x, v2Position.y, 
					v2Position.x + v2Size.x, v2Position.y + v2Size.y);
			return this;
		}

		/// <summary>
		/// Edges count as inside, for example x equal to v2Position.x + v2Size.x.
		/// </summary>
		public override bool TestPoint(Vector2 v2CursorPoint)
		{
			if (v2CursorPoint.x < v2Position.x) return false;

			if (v2CursorPoint.y < v2Position.y) return false;

			if (v2CursorPoint.x > v2Position.x + v2Size.x) return false;

			if (v2CursorPoint.y > v2Position.y + v2Size.y) return false;
			return true;
		}


		public override void Update ()
		{
			if(font!=null&&fontParams.needRebuild)
			{
				RebuildTextMesh ();
				// A shared material keeps whatever texture it already has.
				if (!materialIsShared)
				{
					material.SetTexture("_MainTex", _font.fontTexture);
				}
			}
			base.Update ();
		}

		/// <summary>
		/// Unsubscribing from the static event stops LanguageChanged from reaching this label after
		/// removal.
		/// </summary>
		public override void Remove()
		{
			base.Remove();
			if(haveLocalizationDictionary)
				refreshAllLocalizationLabel -= RefreshAllLocalizationLabel;
		}
	}
}
