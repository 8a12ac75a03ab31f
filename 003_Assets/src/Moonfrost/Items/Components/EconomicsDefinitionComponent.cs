/*
 * Holds an item's economics definition, which defaults to one constructed with 0, as a custom item
 * property. ApplyProperty passes incoming properties to the definition's Apply, so the field never
 * points at a different object after construction.
 */
using CALVAREN.Items.Data;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    [DisallowMultipleComponent]
    public class EconomicsDefinitionComponent : MonoBehaviour, IDefinitiveItemComponent
    {
        [SerializeField] private EconomicsDefinition _economicsDefinition = new EconomicsDefinition(0);

        public EconomicsDefinition EconomicsDefinition => _economicsDefinition;

        public string ComponentName => nameof(EconomicsDefinitionComponent);

        public void ApplyProperty(ICustomItemProperty property)
        {
            _economicsDefinition.Apply(property);
        }
        public ICustomItemProperty GetPropertyDefinition()
        {
            return _economicsDefinition;
        }
    }
}
