/*
 * Holds an item's usage definition as a custom item property. ApplyProperty updates it through the
 * definition's own Apply, and GetPropertyDefinition returns that instance.
 */
using CALVAREN.Items.Data;
using UnityEngine;

namespace Moonfrost.Items.Components
{
	[DisallowMultipleComponent]
	public class UsageDefinitionComponent : MonoBehaviour, IDefinitiveItemComponent
	{
		[SerializeField] private UsageDefinition _usageDefinition = new UsageDefinition();

		public UsageDefinition Definition => _usageDefinition;

		public string ComponentName => nameof(UsageDefinitionComponent);

		public void ApplyProperty(ICustomItemProperty property)
		{
			_usageDefinition.Apply(property);
		}
		public ICustomItemProperty GetPropertyDefinition()
		{
			return _usageDefinition;
		}
	}
}
