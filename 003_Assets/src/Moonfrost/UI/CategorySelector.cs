/*
 * Button behaviour that, when clicked, tells a filterable container to show the configured
 * decorations tag category.
 */
using MFAttributes;
using UnityEngine;
using UnityEngine.UI;

namespace Moonfrost.UI
{
	public class CategorySelector : MonoBehaviour
	{
		[SerializeField]
		[StaticDataId("Moonfrost.Tag")]
		private string _decorationsCategory;

		[SerializeField]
		private GameObject _filterableCategoryContainer;

		private IFilterableCategoryContainer _filterContainer;

		private void Start()
		{
			Button button = gameObject.GetComponent<Button>();

			if (button != null)
			{
				button.onClick.AddListener(FilterCategory);
			}

			if (_filterableCategoryContainer != null)
			{
				_filterContainer = _filterableCategoryContainer.GetComponent<IFilterableCategoryContainer>();
			}
		}

		/// <summary>
		/// Does nothing if Start found no IFilterableCategoryContainer.
		/// </summary>
		private void FilterCategory()
		{
			if (_filterContainer != null)
			{
				_filterContainer.SetDecorationsCategory(_decorationsCategory);
			}
		}
	}
}
