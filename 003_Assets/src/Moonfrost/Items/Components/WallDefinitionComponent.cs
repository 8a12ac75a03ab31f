/*
 * Holds an item's wall definition as a custom item property. Incoming properties go through the
 * definition's Apply, keeping the serialized object as the one GetPropertyDefinition returns.
 */
using CALVAREN.Items.Data;
using Moonfrost.Items.Data;
using UnityEngine;

namespace Moonfrost.Items.Components
{
	[DisallowMultipleComponent]
	public class WallDefinitionComponent : MonoBehaviour, IDefinitiveItemComponent
	{
		[SerializeField] private ClientWallDefinition _wallDefinition = new ClientWallDefinition();

		public ClientWallDefinition Definition => _wallDefinition;

		public string ComponentName => nameof(WallDefinitionComponent);

		public void ApplyProperty(ICustomItemProperty property)
		{
			_wallDefinition.Apply(property);
		}
		public ICustomItemProperty GetPropertyDefinition()
		{
			return _wallDefinition;
		}
	}
}
