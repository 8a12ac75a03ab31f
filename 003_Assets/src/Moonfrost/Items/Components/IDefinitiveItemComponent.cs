using CALVAREN.Items.Data;

namespace Moonfrost.Items.Components
{
	/// <summary>An item component that carries one of the item definition's custom properties, under its component name.</summary>
	public interface IDefinitiveItemComponent
	{
		/// <summary>
		/// Implementations here return their own class name.
		/// </summary>
		string ComponentName { get; }

		ICustomItemProperty GetPropertyDefinition();

		void ApplyProperty(ICustomItemProperty property);
	}
}
