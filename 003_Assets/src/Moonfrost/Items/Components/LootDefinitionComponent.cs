/*
 * Holds an item's loot definition as a custom item property. ApplyProperty forwards incoming
 * properties to the definition's own Apply rather than swapping the stored object.
 */
using CALVAREN.Items.Data;
using Moonfrost.Items.Data;
using UnityEngine;

namespace Moonfrost.Items.Components
{
	[DisallowMultipleComponent]
	public class LootDefinitionComponent : MonoBehaviour, IDefinitiveItemComponent
	{
		[SerializeField] private ClientLootDefinition _lootDefinition = new ClientLootDefinition();

		public ClientLootDefinition Definition => _lootDefinition;

		public string ComponentName => nameof(LootDefinitionComponent);

		public void ApplyProperty(ICustomItemProperty property)
		{
			_lootDefinition.Apply(property);
		}
		public ICustomItemProperty GetPropertyDefinition()
		{
			return _lootDefinition;
		}
	}
}
