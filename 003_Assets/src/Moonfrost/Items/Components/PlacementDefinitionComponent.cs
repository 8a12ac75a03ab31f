/*
 * Holds an item's placement definition as a custom item property. ApplyProperty merges an incoming
 * property through the definition's Apply, and GetPropertyDefinition returns the same stored
 * object.
 */
using CALVAREN.Items.Data;
using UnityEngine;

namespace Moonfrost.Items.Components
{
	[DisallowMultipleComponent]
	public class PlacementDefinitionComponent : MonoBehaviour, IDefinitiveItemComponent
	{
		[SerializeField]
		private PlacementDefinition _placementDefinition = new PlacementDefinition();

		public PlacementDefinition Definition => _placementDefinition;

		public string ComponentName => nameof(PlacementDefinitionComponent);

		public void ApplyProperty(ICustomItemProperty property)
		{
			_placementDefinition.Apply(property);
		}
		public ICustomItemProperty GetPropertyDefinition()
		{
			return _placementDefinition;
		}
	}
}
