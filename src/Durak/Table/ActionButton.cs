/*
 * Creates one on-table action button from a prefab with its own copy of a material. It shows the
 * current state by shifting which quarter of a localized texture is visible. Setting status
 * re-applies that texture offset, and the position, scale and rotation setters push straight to
 * the transform. Remove destroys both the object and the material copy.
 */
using UnityEngine;

using LanteTra;

namespace Durak.Table {
    public class ActionButton {

        GameObject go;
        MeshRenderer mr;
        Transform   transform;
        Material material;
        Vector3 _position;
        Vector3 _scale;
        Quaternion _rotation;

        AButtonStatus _status;

        public ActionButton() {
            go = Object.Instantiate(Resources.Load("Prefabs/ActionButton")) as GameObject;
            transform = go.transform;
            mr = go.GetComponent<MeshRenderer>();

            // Each button gets its own material copy, so shifting its texture offset leaves other
            // buttons unchanged.
            material = Object.Instantiate(Resources.Load ("materials/ActionButton")) as Material;
            mr.material = material;

            _status = AButtonStatus.Wait;

            SetTextures();
        }

        public Vector3 position {
            get {return _position;}
            // Getters return the cached value, not the transform's, so before the first assignment
            // they give default values rather than the prefab's placement.
            set {transform.position = _position = value; }
        }
        public Vector3 scale {
            get {return _scale;}
            set {transform.localScale = _scale = value; }
        }
        public Quaternion rotation {
            get {return _rotation;}
            set {transform.rotation = _rotation = value; }
        }

        public AButtonStatus status {
            get {return _status;}
            set {
                _status = value;
                SetOffset();
            }
        }

        public void SetOffset () {

            float Y = 0;

            // With the texture scaled to a quarter of its height, each offset picks one band (0,
            // 0.25, 0.5 or 0.75); Wait and PickupWaiting share 0.25, and any unlisted status falls
            // back to 0.
            switch (_status) {
                case AButtonStatus.PickupWaiting : Y = 0.25f; break;
                case AButtonStatus.Attack : Y = 0.75f; break;
                case AButtonStatus.PickupReady : Y = 0.5f; break;
                case AButtonStatus.Defense : Y = 0; break;
                case AButtonStatus.Wait : Y = 0.25f; break;
            }
            material.SetTextureOffset("_MainTex", new Vector2 (0, Y));
        }

        public void SetTextures () {

            // The prefix picks the file, for example ru loads texture/action_button_ru; the 0.25
            // vertical scale is why the offsets step by quarters.
            material.SetTexture("_MainTex", Resources.Load("texture/action_button_" + Localization.prefix) as Texture);
            material.SetTextureScale("_MainTex", new Vector2 (1, 0.25f));
            SetOffset();

        }

        public void Remove () {
            GameObject.Destroy(go);
            GameObject.Destroy(material);
        }

    }
}
