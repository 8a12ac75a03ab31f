namespace Moonfrost.Items.Components
{
    using System.Collections;
    using UnityEngine;

    public class SwingComponent : ItemComponent<BaseItem, ITarget>
    {
        [SerializeField]
        protected float m_duration = .5f;

        protected override void Use(IItemUser user, ITarget target)
        {
            StartCoroutine(CoUse());
        }

        private IEnumerator CoUse()
        {
            var timeStart = Time.timeSinceLevelLoad;
            var straightPosition = Quaternion.AngleAxis(90, Vector3.right);
            var rotationVelocity = 90/m_duration;
            yield return null;
        }
    }
}
