/*
 * Tracks the colliders inside a trigger area and the ITarget owners above them, so an equipped
 * item can ask what it could affect. Trigger enter and exit keep both lists in step. When the
 * static HighlightTargetPreview flag is on, a target that newly enters is marked selected if the
 * equipped item's preview validation accepts it. GetColliders and GetTargets first prune destroyed
 * or inactive colliders and rebuild the target list from what remains. On destroy, each target
 * found through a remaining collider is deselected.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Moonfrost.Items
{
    public class CollisionFinder : MonoBehaviour
    {
        /// <summary>
        /// Shared by every finder, and read only at the moment a target first enters.
        /// </summary>
        public static bool HighlightTargetPreview = false; 
        
        [SerializeField]
        private Collider _areaCollider;
        private List<Collider> _colliders = new List<Collider>();
        /// <summary>
        /// Holds each target at most once, even when several of its colliders are inside.
        /// </summary>
        private List<ITarget> _targets = new List<ITarget>();
        
        private EquippableItem _equippableItem;

        public void SetEquippableItem(EquippableItem item)
        {
            _equippableItem = item;
        }
        
        private void OnTriggerEnter(Collider other)
        {
            _colliders.Add(other);

            ITarget otherTarget = other?.GetComponentInParent<ITarget>();
            if (otherTarget != null && !_targets.Contains(otherTarget))
            {
                _targets.Add(otherTarget);
                if (HighlightTargetPreview  && _equippableItem != null)
                {
                    // Validation is asked with a null first argument and the entering target; only
                    // an accepted target is highlighted.
                    if (_equippableItem.PreviewUseValidation(null, otherTarget))
                    {
                        otherTarget.SetSelected(true);
                    }
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            _colliders.Remove(other);

            ITarget otherTarget = other?.GetComponentInParent<ITarget>();
            if (otherTarget != null)
            {
                _targets.Remove(otherTarget);
                otherTarget.SetSelected(false);
            }
        }

        public IEnumerable<Collider> GetColliders()
        {
            // Without an area collider the query returns null rather than an empty list.
            if (_areaCollider == null)
                return null;
            
            // Returns the live internal list, pruned just before it is handed out.
            FilterColliders();
            return _colliders;
        }

        public IEnumerable<ITarget> GetTargets()
        {
            if (_areaCollider == null)
                return null;
            
            FilterColliders();
            return _targets;
        }

        private void FilterColliders()
        {
            // Targets are rebuilt from scratch from the colliders that survive pruning.
            _targets.Clear();
            for (int index = 0; index < _colliders.Count; index++)
            {
                // Checks only the collider object's own active flag. A null or inactive entry is
                // removed and the index is stepped back, so the entry that shifts into its slot is
                // not skipped.
                if (_colliders[index] == null || !_colliders[index].gameObject.activeSelf)
                {
                    _colliders.RemoveAt(index);
                    index--;
                }
                else
                {
                    ITarget otherTarget = _colliders[index]?.GetComponentInParent<ITarget>();
                    if (otherTarget != null && !_targets.Contains(otherTarget))
                    {
                        _targets.Add(otherTarget);
                    }
                }
            }
        }

        private void OnDestroy()
        {
            // Deselects the target above each remaining collider, so none stays highlighted after
            // the finder is gone.
            foreach (var targetCollider in _colliders)
            {
                if (targetCollider != null)
                {
                    ITarget selectableTarget = targetCollider.GetComponentInParent<ITarget>();
                    if(selectableTarget != null)
                        selectableTarget.SetSelected(false);
                }
            }
        }
    }
}
