/*
 * Sets the camera's orthographic projection every frame, in edit mode as well. The Zoom slider is
 * mapped to a pixel height, scaled by the shake factor, and converted to an orthographic
 * half-height. The pixel height is also published as the global _OrthoSize shader value.
 * OnZoomChange and OnShakeZoom are the outside inputs, and Update reads them on the next frame.
 */
using UnityEngine;


namespace Moonfrost
{

    [ExecuteInEditMode]

    public class OrthoCameraMatrix : MonoBehaviour
    {
        [SerializeField, Range(0f, 1f)] private float Zoom;
        private                                 Vector4 _orthoMatrix;
        private                                 Camera  _camera;
        private                                 float   _orthSize;
        private                                 float _shakeZoomScale = 1.0f;


        private void OnEnable()
        {
            _camera = GetComponent<Camera>();

            // Initial setup of orthographic projection matrix
            _orthoMatrix = new Vector4(-1, 1, -0.5625f, 0.5625f);
            // These values are replaced by the first Update. 7.954952 equals the size Update
            // computes at Zoom 1.
            _orthSize    = 7.954952f;
        }

        private void Update()
        {
            float aspect = 1.7777778f;

            // Map the slider to a pixel height between 360 and 720
            float pixels = Mathf.FloorToInt(Mathf.Lerp(360, 720, Zoom)) * _shakeZoomScale;

            // For example, 720 pixels gives 720 / 64 × 0.7071 ≈ 7.955, and 360 pixels gives about
            // 3.977.
            _orthSize = pixels / 64f * (1.0f / Mathf.Sqrt(2f));

            _orthoMatrix = new Vector4(-aspect * _orthSize, aspect * _orthSize, -_orthSize, _orthSize);

            _camera.projectionMatrix = Matrix4x4.Ortho(_orthoMatrix.x, _orthoMatrix.y, _orthoMatrix.z, _orthoMatrix.w,
                                                      _camera.nearClipPlane,               _camera.farClipPlane);

            // Shaders receive the pixel height, not the orthographic size.
            Shader.SetGlobalFloat("_OrthoSize", pixels);
        }

        public float GetZoom()
        {
            return Zoom;
        }

        public void OnZoomChange(float zoomChange)
        {
            // Subtracts, so a positive change lowers Zoom and therefore the orthographic size. For
            // example, 0.5 with 0.2 becomes 0.3, and the result is clamped to 0 to 1.
            Zoom = Mathf.Clamp01(Zoom - zoomChange);
        }

        public void OnShakeZoom(float shakeZoomScale)
        {
            _shakeZoomScale = shakeZoomScale;
        }
    }
}
