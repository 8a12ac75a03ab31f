/*
 * Holds an item's world view definition as a custom item property. ApplyProperty routes incoming
 * properties through the definition's own Apply, so GetPropertyDefinition keeps returning the same
 * object.
 */
using CALVAREN.Items.Data;
using Moonfrost.Items.Data;
using UnityEngine;

namespace Moonfrost.Items.Components
{
	[DisallowMultipleComponent]
	public class WorldViewDefinitionComponent : MonoBehaviour, IDefinitiveItemComponent
	{
		[SerializeField] private ClientWorldViewDefinition _worldViewDefinition = new ClientWorldViewDefinition();

		public ClientWorldViewDefinition Definition => _worldViewDefinition;

		public string ComponentName => nameof(WorldViewDefinitionComponent);

		public void ApplyProperty(ICustomItemProperty property)
		{
			_worldViewDefinition.Apply(property);
		}
		public ICustomItemProperty GetPropertyDefinition()
		{
			return _worldViewDefinition;
		}
	}
}
