/*
 * Sizes a build-mode wall handle to a given wall height by moving its top piece and stretching its
 * post.
 */
using CALVAREN.WorldMap;
using CALVAREN.WorldMap.Grid.Coordinates;
using Moonfrost.WorldMap;
using UnityEngine;

namespace Moonfrost.WorldMap.Editing
{
    //=========================================================================

    public class BuildModeWallHandle : MonoBehaviour
    {
        [SerializeField] private Transform _handleTransform;
        [SerializeField] private Transform _topTransform;
        [SerializeField] private Transform _postTransform;

        //---------------------------------------------------------------------

        public void SetWallHeight(int height)
        {
            var topPosition = _topTransform.localPosition;
            // For height 3, the top sits at local y 3 and the post is centred at 1.5 with a y
            // scale of 1.5. A post mesh two units tall then spans 0 to 3.
            topPosition.y = height;
            _topTransform.localPosition = topPosition;
            
            var postPosition = _postTransform.localPosition;
            postPosition.y = height / 2.0f;
            _postTransform.localPosition = postPosition;
            
            var postScale = _postTransform.localScale;
            postScale.y = height / 2.0f;
            _postTransform.localScale = postScale;
        }
    }
}
