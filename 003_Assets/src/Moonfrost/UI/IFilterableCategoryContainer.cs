/*
 * A UI container that takes a decorations category as a string.
 */
namespace Moonfrost.UI
{
	public interface IFilterableCategoryContainer
	{
		void SetDecorationsCategory(string category);
	}
}
