/*
 * Scene behaviour that exposes a render texture, a RenderTextureZoom and a static Instance. It
 * also lets other code inject a CameraSystem and move this object by a local offset.
 */
using Moonfrost.CameraService;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI
{
    public class RenderTextureSetter : MonoBehaviour
    {
        #region Properties
        #region Public
        public RenderTexture RenderTexture
        {
            get { return _renderTexture; }
            set { _renderTexture = value; }
        }

        /// <summary>
        /// Set in Awake to whichever instance woke last. It stays null until one has woken and is
        /// not cleared when that instance is destroyed.
        /// </summary>
        public static RenderTextureSetter Instance { get; private set; }
        public RenderTextureZoom ZoomSystem { get { return _zoomSystem; } }
        #endregion
        #region Private
        #endregion
        #endregion

        #region Fields
        #region Public
        #endregion

        #region Private
        [Header("Setup")]
        [SerializeField] private RawImage m_rawImageForRT;
        [SerializeField] private RenderTextureZoom _zoomSystem;

        private RenderTexture _renderTexture;
        private CameraSystem _camSys;

        #endregion
        #endregion

        #region Methods
        #region Public + inherited from Parent
        #endregion
        #region Private + protected

        private void Awake()
        {
            Instance = this;
        }

        public void InjectCameraSystem(CameraSystem cameraSystem)
        {
            _camSys = cameraSystem;
        }
        
        /// <summary>
        /// Sets the local position directly, so the offset is relative to the parent and replaces
        /// any previous offset rather than adding to it.
        /// </summary>
        public void SetOffset(Vector3 offset)
        {
            transform.localPosition = offset;
        }
        
        #endregion
        #region Debug
        #endregion
        #endregion
    }
}
