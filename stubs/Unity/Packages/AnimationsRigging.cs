// Stand-in for UnityEngine.Animations.Rigging (Animation Rigging package): constraints keep their source transforms.
using System.Collections.Generic;

namespace UnityEngine.Animations.Rigging
{
    public struct WeightedTransform
    {
        public Transform transform;
        public float weight;
    }

    public struct WeightedTransformArray
    {
        private List<WeightedTransform> _items;

        public void SetTransform(int index, Transform transform)
        {
            _items ??= new List<WeightedTransform>();
            while (_items.Count <= index)
            {
                _items.Add(new WeightedTransform { weight = 1f });
            }
            WeightedTransform item = _items[index];
            item.transform = transform;
            _items[index] = item;
        }
    }

    public struct MultiConstraintData
    {
        public WeightedTransformArray sourceObjects { get; set; }
    }

    public class MultiParentConstraint : MonoBehaviour
    {
        public MultiConstraintData data;
    }

    public class MultiRotationConstraint : MonoBehaviour
    {
        public MultiConstraintData data;
    }

    public class MultiPositionConstraint : MonoBehaviour
    {
        public MultiConstraintData data;
    }

    public class RigBuilder : MonoBehaviour
    {
        /// <summary>
        /// Returns true without building anything, unlike Unity, which builds the rig's playable
        /// graph and reports whether that worked.
        /// </summary>
        public bool Build()
        {
            return true;
        }
    }
}
