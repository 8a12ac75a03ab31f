/*
 * Lets a drop table be authored as an editor asset and read back through DropTableData.
 */
using CALVAREN.Items.LootItems;
using UnityEngine;

namespace Moonfrost.Items.LootItems
{
    [CreateAssetMenu(fileName = "ItemDropTable", menuName = "Moonfrost/Data/Loot/Item Drop Table")]
    public class ItemDropTableDataSO : ScriptableObject
    {
        [SerializeField]
        private ItemDropTableData _dropTableData;

        public ItemDropTableData DropTableData => _dropTableData;
    }
}
