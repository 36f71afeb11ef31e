/*
 * Builds avatar textures by compositing atlas sprites in temporary GPU render textures, and wraps
 * them in UI rects. AvatarTexture draws each selected layer over the result so far through one
 * shared material. It then runs an alpha pass, two outline passes and a blur, and reads the final
 * image back into a CPU-side Texture2D. Each step takes a new temporary target and releases the
 * previous one, so one intermediate is live between steps. AvatarRect owns and destroys its
 * generated texture, while AvatarPlayer shows the shared player avatar and refreshes when it
 * changes.
 */
using System.Collections.Generic;
using LanteTra.UI;
using LanteTra.UI.Painter;
using Durak.Progress;
using UnityEngine;

namespace Durak.UI
{
    /// <summary>
    /// A square rect, sized in screen heights and centred in its parent, that shows a freshly
    /// composed avatar.
    /// </summary>
    public class AvatarRect: TexturedRect
    {
        /// <summary>
        /// Created per instance and destroyed in Remove, so anything else holding it loses it then.
        /// </summary>
        public Texture2D texture;

        /// <summary>
        /// mult scales the 512-pixel canvas; for example, mult 2 renders at 1024x1024.
        /// </summary>
        public AvatarRect(int[] param, float size, int mult=2)// param: {gender, body, face, mustage, hair, hat, other}
        {
            Style("width:" + size + "sh;height:" + size + "sh;center:0sh;middle:0sh;");
            AvatarTexture avatarTexture = new AvatarTexture(param, mult);
            texture = avatarTexture.GetTexture();
            SetTexture(texture).SetName("AVATAR");
        }

        public override void Remove()
        {
            base.Remove();
            Object.DestroyObject(texture);
        }
    }

    /// <summary>
    /// All work happens in the constructor; GetTexture only returns the finished result.
    /// </summary>
    public class AvatarTexture
    {
        private Atlas atlas;
        private Material material;
        private Material alpha_material;
        string gender;
        private int Width;
        private int Height;
        float kw;
        float kh;
        private int multiplier;
        Texture2D texture;
        /// <summary>
        /// Per-sprite offsets from the offset text asset, keyed by full sprite name; sprites
        /// without an entry use zero.
        /// </summary>
        Dictionary<string, Vector2> Offset = new Dictionary<string, Vector2>();

        public AvatarTexture(int[] param, int mult=2)// param: {gender, body, face, mustage, hair, hat, other}
        {
            atlas = Atlas.Get("avatar");
            multiplier = mult;
            parseOffset();
            material = Resources.Load("materials/avatar", typeof(Material)) as Material;
            alpha_material = Resources.Load("materials/avatar_alpha", typeof(Material)) as Material;
            Material outline_material = Resources.Load("materials/avatar_outline", typeof(Material)) as Material;

            // With a 512x512 base canvas, kw and kh are both 1, so stored offsets pass through
            // unchanged.
            Width = 512;
            Height = 512;
            kw = (float)512/Width;
            kh = (float)512/Height;

            // param[0] equal to 0 selects female sprites and any other value selects male. Names
            // are prefix plus gender plus index, so param[1]=3 for a male gives body_male_3.
            gender = "male_";
            if (param[0] == 0) gender = "female_";

            // Starts from a cleared canvas. Layers follow a fixed order: body, face, mustache,
            // hair, hat, other. A zero index skips a layer, and a sprite missing from the atlas
            // logs a warning and is skipped.
            RenderTexture render = createRenderTexture();
            if (param[1]!=0)
            {
                string spriteName = "body_" + gender +  param[1];
                if (atlas.ContainsSprite(spriteName))
                {
                    Vector2 offset = Vector2.zero;
                    if (Offset.ContainsKey(spriteName)) offset = Offset[spriteName];
                    // _Tx1 gets the canvas so far and _Tx2 gets the sprite; the blit writes their
                    // combination into a fresh target and releases the old one.
                    setMaterial(render, atlas[spriteName], offset.x, offset.y);
                    render = Blit(material, render,multiplier);
                }
                else Debug.LogWarning("Avatar sprite '" + spriteName + "' NOT FOUND!");
            }

            if (param[2] != 0)
            {
                string spriteName = "face_" + gender + param[2];
                if (atlas.ContainsSprite(spriteName))
                {
                    Vector2 offset = Vector2.zero;
                    if (Offset.ContainsKey(spriteName)) offset = Offset[spriteName];
                    setMaterial(render, atlas[spriteName], offset.x, offset.y);
                    render = Blit(material, render,multiplier);
                }
                else Debug.LogWarning("Avatar sprite '" + spriteName + "' NOT FOUND!");
            }

            if (param[3] != 0)
            {
                string spriteName = "mustache_" + gender + param[3];
                if (atlas.ContainsSprite(spriteName))
                {
                    Vector2 offset = Vector2.zero;
                    if (Offset.ContainsKey(spriteName)) offset = Offset[spriteName];
                    setMaterial(render, atlas[spriteName], offset.x, offset.y);
                    render = Blit(material, render,multiplier);
                }
                else Debug.LogWarning("Avatar sprite '" + spriteName + "' NOT FOUND!");
            }

            if (param[4] != 0)
            {
                string spriteName = "hair_" + gender + param[4];
                if (atlas.ContainsSprite(spriteName))
                {
                    Vector2 offset = Vector2.zero;
                    if (Offset.ContainsKey(spriteName)) offset = Offset[spriteName];
                    setMaterial(render, atlas[spriteName], offset.x, offset.y);
                    render = Blit(material,render,multiplier);
                }
                else Debug.LogWarning("Avatar sprite '" + spriteName + "' NOT FOUND!");
            }

            if (param[5] != 0)
            {
                string spriteName = "hat_" + gender + param[5];
                if (atlas.ContainsSprite(spriteName))
                {
                    Vector2 offset = Vector2.zero;
                    if (Offset.ContainsKey(spriteName)) offset = Offset[spriteName];
                    setMaterial(render, atlas[spriteName], offset.x, offset.y);
                    render = Blit(material, render,multiplier);
                }
                else Debug.LogWarning("Avatar sprite '" + spriteName + "' NOT FOUND!");
            }

            if (param[6] != 0)
            {
                string spriteName = "other_" + gender + param[6];
                if (atlas.ContainsSprite(spriteName))
                {
                    Vector2 offset = Vector2.zero;
                    if (Offset.ContainsKey(spriteName)) offset = Offset[spriteName];
                    setMaterial(render, atlas[spriteName], offset.x, offset.y);
                    render = Blit(material, render,multiplier);
                }
                else Debug.LogWarning("Avatar sprite '" + spriteName + "' NOT FOUND!");
            }

            // Each pass reads the previous result through _MainTex. Point filtering on the source
            // makes the outline passes sample pixels without interpolation.
            alpha_material.SetTexture("_MainTex", render);
            render = Blit(alpha_material, render,multiplier);

            outline_material.SetTexture("_MainTex",render);
            render.filterMode = FilterMode.Point;
            render = Blit(outline_material, render,multiplier);

            outline_material.SetTexture("_MainTex", render);
            render.filterMode = FilterMode.Point;
            render = Blit(outline_material, render,multiplier);

            render = Blur(render,multiplier);

            // Makes the final target active so ReadPixels can copy it to the CPU, then restores
            // the previous active target and releases the temporary. Apply skips mipmaps and keeps
            // the texture readable.
            texture = new Texture2D(render.width, render.height, TextureFormat.ARGB32, false);
            RenderTexture preRT = RenderTexture.active;
            RenderTexture.active = render;
            texture.ReadPixels(new UnityEngine.Rect(0, 0, texture.width, texture.height), 0, 0);
            RenderTexture.active = preRT;
            RenderTexture.ReleaseTemporary(render);
            texture.Apply(false, false);
        }
        public Texture2D GetTexture()
        {
            return texture;
        }

        /// <summary>
        /// mult 0 means the instance multiplier. The target comes from Unity's temporary pool and
        /// only its colour is cleared, to transparent mid-grey (0.5, 0.5, 0.5, 0). Callers must
        /// release it with ReleaseTemporary.
        /// </summary>
        public RenderTexture createRenderTexture(int mult=0)
        {
            if (mult == 0) mult = multiplier;
            RenderTexture render = RenderTexture.GetTemporary(Width*mult, Height*mult);
            render.Create();
            RenderTexture preRT = RenderTexture.active;
            RenderTexture.active = render;
            GL.Clear(false,true,new Color(0.5f,0.5f,0.5f,0.0f));
            RenderTexture.active = preRT;
            return render;
        }

        /// <summary>
        /// Renders the material with no source texture, so its inputs come from textures already
        /// bound to it. The target is then released, and the caller must not touch it again.
        /// </summary>
        RenderTexture Blit(Material mat, RenderTexture target,int mult)
        {
            RenderTexture copy = createRenderTexture(mult);
            copy.filterMode = FilterMode.Bilinear;
            Graphics.Blit(null, copy, mat);
            RenderTexture.ReleaseTemporary(target);
            return copy;
        }

        /// <summary>
        /// Copies target into a new target of the given size and releases the original.
        /// </summary>
        RenderTexture Blit(RenderTexture target,int mult)
        {
            RenderTexture copy = createRenderTexture(mult);
            copy.filterMode = FilterMode.Bilinear;
            Graphics.Blit(target, copy);
            RenderTexture.ReleaseTemporary(target);
            return copy;
        }

        /// <summary>
        /// Blurs target into a new target and releases the original.
        /// </summary>
        RenderTexture Blur(RenderTexture target,int mult)
        {
            RenderTexture copy = createRenderTexture(mult);
            copy.filterMode = FilterMode.Bilinear;
            LanteTra.Images.Filter.FastBlur.Applay(target, copy, 0.5f, 0.5f, 3);
            RenderTexture.ReleaseTemporary(target);
            return copy;
        }

        /// <summary>
        /// Binds two plain textures with identity parameters, so neither is scaled nor offset.
        /// </summary>
        void setMaterial(Texture tx1, Texture tx2)
        {
            material.SetTexture("_Tx1", tx1);
            setNullParams("_Tx1");
            material.SetTexture("_Tx2", tx2);
            setNullParams("_Tx2");
        }

        /// <summary>
        /// Layer setup: _Tx1 is the canvas with identity parameters, and _Tx2 is the sprite placed
        /// by setParams after scaling the offsets by kw and kh.
        /// </summary>
        void setMaterial(Texture tx1, AtlasSprite sprite, float offset_x,float offset_y)
        {
            offset_x *= kw;
            offset_y *= kh;
            material.SetTexture("_Tx1", tx1);
            setNullParams("_Tx1");
            setParams("_Tx2", sprite, offset_x, offset_y);
        }

        void setMaterial(AtlasSprite sprite1, float offset1_x, float offset1_y, AtlasSprite sprite2, float offset2_x, float offset2_y)
        {
            offset1_x *= kw;
            offset1_y *= kh;
            offset2_x *= kw;
            offset2_y *= kh;

            setParams("_Tx1", sprite1, offset1_x, offset1_y);
            setParams("_Tx2", sprite2, offset2_x, offset2_y);
        }

        /// <summary>
        /// param.xy is the sprite size as a fraction of the canvas and param.zw is the offset.
        /// Texture scale maps canvas UV to atlas UV, and the offset makes the sprite's uv.left land
        /// at canvas u=(1-param.x)/2+offset_x. Example: a 256px sprite gives param.x 0.5; in a 2048
        /// atlas the scale is 0.25, so at canvas u 0.25+off the atlas u is exactly uv.left, which
        /// centres the sprite.
        /// </summary>
        void setParams(string tx, AtlasSprite sprite, float offset_x, float offset_y)
        {
            material.SetTexture(tx, sprite.texture);
            int  spriteWidth = (int)(sprite.width.value * 1334);
            int spriteHeight = (int)(sprite.height.value * 1334);
           
            Vector4 param = new Vector4();
            param.x = (float)spriteWidth / Width;
            param.y = (float)spriteHeight / Height;
            param.z = offset_x;
            param.w = offset_y;
            material.SetVector(tx + "_params", param);
            material.SetTextureScale(tx, new Vector2((float)Width / sprite.texture.width, (float)Height / sprite.texture.height));
            float sx = sprite.uv.left - ((float)Width / sprite.texture.width) * ((1 - param.x) / 2 + offset_x);
            float sy = sprite.uv.bottom - ((float)Height / sprite.texture.height) * ((1 - param.y) / 2 + offset_y);
            material.SetTextureOffset(tx, new Vector2(sx, sy));

        }

        /// <summary>
        /// Identity values: full-size params, unit scale and zero offset, so the texture maps
        /// straight onto the canvas.
        /// </summary>
        void setNullParams(string tx)
        {
            material.SetVector(tx + "_params", new Vector4(1, 1, 0, 0));
            material.SetTextureScale(tx, new Vector2(1, 1));
            material.SetTextureOffset(tx, new Vector2(0,0));
        }

        /// <summary>
        /// Each line is a name followed by x and y, separated by single spaces. A duplicate name
        /// makes Offset.Add throw, and a line with fewer than three fields, such as an empty one,
        /// makes indexing throw.
        /// </summary>
        void parseOffset()
        {
            TextAsset textOffset = Resources.Load("texture/atlas/avatar/offset") as TextAsset;
            string[] lines = textOffset.text.Split('\n');
            for (int i = 0; i < lines.Length; i++){
                string[] str = lines[i].Split(' ');
                // The file uses a decimal dot, whatever the device's culture.
                Offset.Add(str[0], new Vector2(float.Parse(str[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(str[2], System.Globalization.CultureInfo.InvariantCulture)));
            }
        }
    }

    /// <summary>
    /// Shows the shared PlayerState avatar texture and swaps it whenever onAvatarChanged fires;
    /// this class neither owns nor destroys that texture.
    /// </summary>
    public class AvatarPlayer : TexturedRect
    {
        public AvatarPlayer(float size)
        {
            Style("width:" + size + "sh;height:" + size + "sh;center:0sh;middle:0sh;");
            SetTexture(PlayerState.avatarTx).SetName("AVATAR");
            PlayerState.onAvatarChanged += ChangeAvatar;
        }

        public void ChangeAvatar()
        {
            SetTexture(PlayerState.avatarTx);
        }
        /// <summary>
        /// Unsubscribes first, so the static event no longer references this element after removal.
        /// </summary>
        public override void Remove()
        {
            PlayerState.onAvatarChanged -= ChangeAvatar;
            base.Remove();
        }

    }
}
