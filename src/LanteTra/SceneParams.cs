/*
 * MonoBehaviour on a scene prefab's root that carries the scene's baked lighting and fog values.
 * Environment.SetScene copies these fields into its own settings and calls Applay, which restores
 * each renderer's lightmap slot and sets the light probes.
 */
using UnityEngine;

namespace LanteTra
{
//This class contains all scene settining core
    public class SceneParams : MonoBehaviour
    {
        #region Lightning

        /// <summary>
        /// Per-renderer lightmap assignment that Applay restores.
        /// </summary>
        [SerializeField] private RendererInfo[] renderersList;
        public int lightmapsCount;
        public LightmapsMode lightmapMode;
        public Texture2D[] lightmapLight;
        public Texture2D[] lightmapDir;
        
        #endregion
        #region Scene settining
        /// <summary>
        /// Declared without new, so it hides the inherited UnityEngine.Object.name; SetScene copies
        /// this field, not the component's object name, onto the scene object.
        /// </summary>
        public string name;
        [SerializeField]
        public LightProbes probes;                  // presets
        #region Fog
        public FogMode fog;                         // fog settings
        public float fogDensity;                    //
        public float fogStartDistance;              //
        public float fogEndDistance;                //
        #endregion
        public Color fogColor;                      // fog color
        public Color ambientLight;                  // ambient color
        public Material skyBox;                     // skybox material
       
        #endregion
        #region Method
        /// <summary>
        /// Entries with a null renderer are skipped, and the probes are set globally right away.
        /// </summary>
        public void Applay ()
        {                   // preset add to scene
            foreach (RendererInfo r in renderersList)
                {
                if (r.renderer != null)
                    {
                    r.renderer.lightmapIndex = r.lightmapIndex;
                    r.renderer.lightmapScaleOffset = r.lightmapOffsetScale;
                    }
                }
            LightmapSettings.lightProbes = probes;
        }
        #endregion
        #region Subtypes (Presets)


        /// <summary>
        /// Serializable so Unity stores the list with the prefab.
        /// </summary>
        [System.Serializable]
        struct RendererInfo
        {                       // finite light info
            public Renderer renderer;
            public int lightmapIndex;
            public Vector4 lightmapOffsetScale;
        }

        #endregion
        }
}
