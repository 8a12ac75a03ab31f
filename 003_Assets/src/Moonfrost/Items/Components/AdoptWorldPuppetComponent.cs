/*
 * Initialise turns the world instance of the owner's definition into the held model. Its puppet is
 * reparented under this object with its local pose kept, set as the owner's puppet, moved to the
 * animation-locked layer and has its NavMesh obstacles disabled, and the instance is then passed
 * to DestroyAutomated.
 */
using Moonfrost.Items;
using Moonfrost.Items.Data;
using UnityEngine.AI;

namespace Moonfrost.Items.Components
{
    public class AdoptWorldPuppetComponent : ItemComponent<EquippableItem, ITarget>
    {
        public override void Initialise()
        {
            base.Initialise();
            
            var worldInstance = _owner.Definition.GetInstanceForWorld();
            worldInstance.Puppet.transform.SetParent(transform, false);
            _owner.Puppet = worldInstance.Puppet;

            LegacyTools.SetLayerRecursively(_owner.Puppet.gameObject, Constants.Layers.ANIMATION_LOCKED);
            foreach (var obstacle in _owner.Puppet.GetComponentsInChildren<NavMeshObstacle>())
            {
                obstacle.enabled = false;
            }
            
            worldInstance.DestroyAutomated();
        }
    }
}
