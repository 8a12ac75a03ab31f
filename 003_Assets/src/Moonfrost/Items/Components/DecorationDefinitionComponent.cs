/*
 * Holds an item's decoration definition as a custom item property. It also serves as the item's
 * decorations category tag provider, reading the tag from the definition on each access.
 * ApplyProperty updates the held definition through its own Apply instead of replacing it.
 */
using CALVAREN.Items.Data;
using Moonfrost.Items.Data;
using Moonfrost.Tags;
using UnityEngine;

namespace Moonfrost.Items.Components
{
	[DisallowMultipleComponent]
	public class DecorationDefinitionComponent : MonoBehaviour, IDefinitiveItemComponent, ITagProvider<DecorationsCategoryTag>
	{
		[SerializeField] private ClientDecorationDefinition _decorationDefinition = new ClientDecorationDefinition();

		public ClientDecorationDefinition Definition => _decorationDefinition;

		public string ComponentName => nameof(DecorationDefinitionComponent);
		DecorationsCategoryTag ITagProvider<DecorationsCategoryTag>.Tag => Definition.DecorationsCategory;

		public void ApplyProperty(ICustomItemProperty property)
		{
			_decorationDefinition.Apply(property);
		}
		public ICustomItemProperty GetPropertyDefinition()
		{
			return _decorationDefinition;
		}
	}
}
