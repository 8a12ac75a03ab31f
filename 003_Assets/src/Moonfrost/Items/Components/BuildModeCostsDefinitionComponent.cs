/*
 * Holds an item's build-mode cost definition as a custom item property. ApplyProperty forwards an
 * incoming property to the definition's own Apply, so the serialized field keeps the same object.
 * GetPropertyDefinition returns that object.
 */
using CALVAREN.Items.Data;
using UnityEngine;

namespace Moonfrost.Items.Components
{
	[DisallowMultipleComponent]
	public class BuildModeCostsDefinitionComponent : MonoBehaviour, IDefinitiveItemComponent
	{
		[SerializeField] private BuildModeCostsDefinition _buildModeCostsDefinition;
		public BuildModeCostsDefinition Definition => _buildModeCostsDefinition;

		public string ComponentName => nameof(BuildModeCostsDefinitionComponent);

		public void ApplyProperty(ICustomItemProperty property)
		{
			_buildModeCostsDefinition.Apply(property);
		}
		public ICustomItemProperty GetPropertyDefinition()
		{
			return _buildModeCostsDefinition;
		}
	}
}
