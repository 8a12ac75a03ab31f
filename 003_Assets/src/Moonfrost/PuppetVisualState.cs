/*
 * Each setter changes its flag or flags, then pushes all five flags to the puppet at once. The
 * puppet therefore always receives the combined state, never a single change. Reset clears every
 * flag and pushes. When the puppet is null the flags still update, but nothing is pushed.
 */
namespace Moonfrost
{
    /// <summary>Keeps a puppet's highlight flags (selected, occluding, invalid, to delete, build preview) and hands them to the puppet together.</summary>
    public class PuppetVisualState
    {
        private readonly BasePuppet _puppet;
        private bool _isSelected;
        private bool _isOccluding;
        private bool _isInvalid;
        private bool _isToDelete;
        private bool _isBuildPreview;

        public PuppetVisualState(BasePuppet puppet)
        {
            _puppet = puppet;
        }

        public void Reset()
        {
            _isSelected = false;
            _isOccluding = false;
            _isInvalid = false;
            _isToDelete = false;
            _isBuildPreview = false;
            Apply();
        }

        public void SetOccluder(bool isOccluder)
        {
            _isOccluding = isOccluder;
            Apply();
        }

        /// <summary>
        /// Selection and invalidity are always set together, so selecting a valid target also
        /// clears a previous invalid flag.
        /// </summary>
        public void SetSelected(bool isSelected, bool isInvalid)
        {
            _isSelected = isSelected;
            _isInvalid = isInvalid;
            Apply();
        }

        public void SetDeleteState(bool isToDelete)
        {
            _isToDelete = isToDelete;
            Apply();
        }

        public void SetIsBuildPreview(bool isBuildPreview)
        {
            _isBuildPreview = isBuildPreview;
            Apply();
        }

        private void Apply()
        {
            // Skips only the push; the stored flags keep the latest values.
            if (_puppet == null)
            {
                return;
            }

            // Argument order must match the puppet's method: selected, occluding, invalid, to
            // delete, build preview.
            _puppet.UpdateSelectedOccluder(_isSelected, _isOccluding, _isInvalid, _isToDelete, _isBuildPreview);
        }
    }
}
