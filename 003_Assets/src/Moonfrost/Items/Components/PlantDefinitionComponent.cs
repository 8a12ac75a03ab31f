/*
 * Holds an item's plant definition as a custom item property. ApplyProperty calls the definition's
 * own Apply, so the serialized instance stays in place and is handed out by GetPropertyDefinition.
 */
using CALVAREN.Items.Data;
using Moonfrost.Items.Data;
using UnityEngine;

namespace Moonfrost.Items.Components
{
	[DisallowMultipleComponent]
	public class PlantDefinitionComponent : MonoBehaviour, IDefinitiveItemComponent
	{
		[SerializeField] private ClientPlantDefinition _plantDefinition = new ClientPlantDefinition();

		public ClientPlantDefinition Definition => _plantDefinition;

		public string ComponentName => nameof(PlantDefinitionComponent);

		public void ApplyProperty(ICustomItemProperty property)
		{
			_plantDefinition.Apply(property);
		}
		public ICustomItemProperty GetPropertyDefinition()
		{
			return _plantDefinition;
		}
	}
}
