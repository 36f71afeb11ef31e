using System;
using UnityEngine;

namespace LanteTra.UI {
    /// <summary>
    /// Кешированный объект представляет из себя любой, созданный через GameObject.
    /// Класс предоставляет средства быстрого доступа к элиментам, а так же <see cref="Restore"/>, <see cref="Release"/> и <see cref="Remove"/>.
    /// Три метода контролируют состояние элемента (восстановление, отключение, удаление)
    /// </summary>
    public class CashedObject {
        /// <summary>
        /// Содержит GameObject.
        /// </summary>
        public GameObject gameObject;
        /// <summary>
        /// Содержит ссылку на трансформ GameObject.
        /// </summary>
        public Transform goTrans;
        
        MeshFilter _meshFilter;                     //Ссылка на мешфильтр
        MeshRenderer _meshRenderer;                 //Ссылка на рендер
        Mesh _mesh;                                 //Ссылка на меш
        /// <summary>
        /// Маска определяет общее наполнение объекта. Благодаря методу <see cref="CheckObjectMask"/> можно избежать исключений.
        /// </summary>
        public readonly CashedObjectContent mask;   
        /// <summary>
        /// When meshShared is set, _mesh belongs to a caller and oldMesh keeps this object's own
        /// mesh until Release.
        /// </summary>
        bool meshShared;
        Mesh oldMesh;
        bool objectDetached;
        /// <summary>
        /// Так же как и для RectController, объекты представляются кешированной иерархией объектов.
        /// Каждый кешированный объект содержит строго один GameObject.
        /// </summary>
        /// <param name="contentMask">Контент.</param>
        public CashedObject(CashedObjectContent contentMask) {
            mask = contentMask;
            gameObject = new GameObject("GUI_Object");
            goTrans = gameObject.transform;
            // A component is added only when its flag is set. The getters below throw for a
            // missing flag instead of returning null.
            if((mask & CashedObjectContent.meshFilter) != 0) {
                _meshFilter = gameObject.AddComponent<MeshFilter>();
            }
            if((mask & CashedObjectContent.meshRenderer) != 0){
                _meshRenderer = gameObject.AddComponent<MeshRenderer>();
                _meshRenderer.castShadows = false;
                _meshRenderer.receiveShadows = false;
            }
            // The mesh flag needs the meshFilter flag too; without it _meshFilter is null here and
            // this line throws.
            if((mask & CashedObjectContent.mesh) != 0) {
                _mesh = new Mesh();
                _meshFilter.sharedMesh = _mesh;
            }
        }

        /// <summary>
        /// Wraps an existing object. Its component fields stay null and nothing is added to it.
        /// </summary>
        public CashedObject(GameObject go) {
            gameObject = go;
            goTrans = gameObject.transform;
            mask = CashedObjectContent.prefab;
        }
        
        
        /// <summary>
        /// Ссылка на объект ввиде компонента MeshFilter.
        /// </summary>
        /// <exception cref='Exception'>На объекте отсутствует MeshFilter.</exception>
        public MeshFilter meshFilter {
            get {
                if((mask & CashedObjectContent.meshFilter) == 0) {
                    throw new Exception("GUI Object have not mesh Filter");
                }
                return _meshFilter;
            }
        }
        /// <summary>
        /// Ссылка на объект ввиде компонента MeshRenderer
        /// </summary>
        /// <exception cref='Exception'>На объекте отсутствует MeshRenderer.</exception>
        public MeshRenderer meshRenderer {
            get {
                if((mask & CashedObjectContent.meshRenderer) == 0) {
                    throw new Exception("GUI Object have not mesh Renderer");
                }
                return _meshRenderer;
            }
        }
        /// <summary>
        /// Ссылка на объект ввиде компонента Mesh.
        /// </summary>
        /// <exception cref='Exception'>На объекте отсутствует Mesh.</exception>
        public Mesh mesh {
            get {
                if((mask & CashedObjectContent.mesh) == 0) {
                    throw new Exception("GUI Object have not Mesh");
                }
                return _mesh;
            }
        }
        /// <summary>
        /// Позволяет проверить наличие нужных элементов в объекте.
        /// </summary>
        /// <returns><c>true</c>, если имеется хотя бы один из нужных элементов, <c>false</c> - ни одного из них нет.</returns>
        /// <param name="mask">Маска нужных объектов, для комбинирования используется or (|).</param>
        public bool CheckObjectMask(CashedObjectContent mask) {
            // True if any requested bit is present, not all of them. CheckObjectMask(meshFilter |
            // mesh) is true when only meshFilter is set.
            return !((this.mask & mask) == 0);
        }
        
        /// <summary>
        /// Заменяет Mesh на новый. Если передается meshShared == true, старый меш сохраняется.
        /// </summary>
        /// <param name="newMesh">Новый меш.</param>
        /// <param name="meshShared">Если <c>true</c> то меш будет расшарен - то есть при отключении объекта старый меш вернется.</param>
        /// <exception cref='Exception'>На объекте отсутствует Mesh.</exception>
        public void ChangeMesh(Mesh newMesh, bool meshShared = false) {
            if((mask & CashedObjectContent.mesh) == 0) {
                throw new Exception("GUI Object have not Mesh");
            }
            // For a shared mesh, the object's own mesh is cleared but kept in oldMesh so Release
            // can put it back; a mesh shared before is the caller's and stays as it is. Otherwise
            // the own mesh is destroyed, since only this object holds it.
            if(meshShared) {
                if(!this.meshShared) {
                    oldMesh = _mesh;
                    oldMesh.Clear(false); 
                    oldMesh.UploadMeshData(false);
                }
            } else {
                GameObject.Destroy(this.meshShared ? oldMesh : _mesh);
            }
            this.meshShared = meshShared;
            
            // Remove destroys a mesh passed in here, unless it is shared; then the own mesh goes.
            _mesh = newMesh;
            _meshFilter.sharedMesh = newMesh;
        }

        /// <summary>
        /// Восстанавливает иерархию объектов.
        /// </summary>
        public void Restore() {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Отключает иерархию объектов, при этом материал отвязывается от объекта, а меш очищается.
        /// Это необходимо для корректного аллоцирования памяти в Unity3D, так как Unity не объясняет нормально когда производится освобождение памяти из под недоступных объектов.
        /// </summary>
        public void Release() {
            // A shared mesh is swapped back for the object's own mesh, so the caller's mesh is not
            // cleared.
            if(meshShared){
                _mesh = oldMesh;
                _meshFilter.sharedMesh = _mesh;
                meshShared = false;
            } else {
                if(_mesh != null) {
                    _mesh.Clear(false);
                    // UploadMeshData(false) keeps the CPU copy, so the cleared mesh can be filled
                    // again later.
                    _mesh.UploadMeshData(false);        //Очищает опубликованный меш, чтоб оговободить память из под загруженной подложки
                }
            }
            // The material is unbound on every release, so Restore alone does not bring the
            // previous look back.
            if(_meshRenderer != null) {
                _meshRenderer.sharedMaterial = null;    //Удаляет привязанный к объекту материал, для освобождения памяти занимаемой текстурой
            }
            
            // The object is always unparented. A detached object keeps its scale, rotation and
            // active state.
            goTrans.parent = null;
            if(!objectDetached) {
                goTrans.localScale = Vector3.one;
                goTrans.localRotation = Quaternion.identity;
                gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Marks the object as out of the cache's care. After this, Release no longer resets or
        /// hides it, and Remove does nothing.
        /// </summary>
        public void DetachObject() {
            objectDetached = true;
            goTrans.parent = null;
        }

        /// <summary>
        /// Удаляет иерархию и меш
        /// </summary>
        public void Remove() {
            if(objectDetached) {
                return;
            }
            if(_mesh != null) {
                UnityEngine.Object.Destroy(meshShared ? oldMesh : _mesh);
            }
            // This uses Unity's overloaded null check, so an object that was already destroyed is
            // skipped.
            if(gameObject != null) {
                UnityEngine.Object.Destroy(gameObject);
            }
        }
    }
}
