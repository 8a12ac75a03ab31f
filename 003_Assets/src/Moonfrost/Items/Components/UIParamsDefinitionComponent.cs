/*
 * Holds an item's UI parameter definition as a custom item property. ApplyProperty forwards
 * incoming properties into the definition's Apply, so the stored instance is updated rather than
 * replaced.
 */
using CALVAREN.Items.Data;
using Moonfrost.Items.Data;
using UnityEngine;

namespace Moonfrost.Items.Components
{
	[DisallowMultipleComponent]
	public class UIParamsDefinitionComponent : MonoBehaviour, IDefinitiveItemComponent
	{
		[SerializeField] private ClientUIParamsDefinition _uiParamsDefinition = new ClientUIParamsDefinition();

		public ClientUIParamsDefinition Definition => _uiParamsDefinition;

		public string ComponentName => nameof(UIParamsDefinitionComponent);

		public void ApplyProperty(ICustomItemProperty property)
		{
			_uiParamsDefinition.Apply(property);
		}
		public ICustomItemProperty GetPropertyDefinition()
		{
			return _uiParamsDefinition;
		}
	}
}
