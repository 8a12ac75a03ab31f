/*
 * Holds an item's equipment definition as a custom item property. ApplyProperty updates it through
 * the definition's Apply, keeping the same instance. GetPropertyDefinition hands out that
 * instance.
 */
using CALVAREN.Items.Data;
using Moonfrost.Items.Data;
using UnityEngine;

namespace Moonfrost.Items.Components
{
	[DisallowMultipleComponent]
	public class EquipmentDefinitionComponent : MonoBehaviour, IDefinitiveItemComponent
	{
		[SerializeField] private ClientEquipmentDefinition _equipmentDefinition = new ClientEquipmentDefinition();

		public ClientEquipmentDefinition Definition => _equipmentDefinition;

		public string ComponentName => nameof(EquipmentDefinitionComponent);

		public void ApplyProperty(ICustomItemProperty property)
		{
			_equipmentDefinition.Apply(property);
		}
		public ICustomItemProperty GetPropertyDefinition()
		{
			return _equipmentDefinition;
		}
	}
}
