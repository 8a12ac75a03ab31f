using Cysharp.Threading.Tasks;
using CALVAREN.Items.Container;
using CALVAREN.Items.Data;
using CALVAREN.PlayerData.Data;
using CALVAREN.Serialisation;
using Newtonsoft.Json;

namespace CALVAREN.PlayerData
{
    public class Equipment
    {
        /// <summary>
        /// Every slot starts as its own non-null ItemSlot, so RefreshData and GetData can call into
        /// any slot without a null check.
        /// </summary>
        public ItemSlot Head = new ItemSlot();
        public ItemSlot Torso = new ItemSlot();
        public ItemSlot Legs = new ItemSlot();
        public ItemSlot Shoes = new ItemSlot();
        public ItemSlot Accessories = new ItemSlot();
        
        public ItemSlot HeadCosmetics = new ItemSlot();
        public ItemSlot TorsoCosmetics = new ItemSlot();
        public ItemSlot LegsCosmetics = new ItemSlot();
        public ItemSlot ShoesCosmetics = new ItemSlot();
        public ItemSlot AccessoriesCosmetics = new ItemSlot();

        /// <summary>
        /// Slots load one after another, each awaited before the next starts. If one throws, the
        /// slots after it keep their previous contents. Slot names must stay matched one to one
        /// with the EquipmentData fields.
        /// </summary>
        public async UniTask RefreshData(EquipmentData equipmentData, IItemAccessorLoader<ItemAccessor> itemAccessorLoader)
        {
            await Head.DeserializeFromModel(equipmentData.Head, itemAccessorLoader);
            await Torso.DeserializeFromModel(equipmentData.Torso, itemAccessorLoader);
            await Legs.DeserializeFromModel(equipmentData.Legs, itemAccessorLoader);
            await Shoes.DeserializeFromModel(equipmentData.Shoes, itemAccessorLoader);
            await Accessories.DeserializeFromModel(equipmentData.Accessories, itemAccessorLoader);
            
            await HeadCosmetics.DeserializeFromModel(equipmentData.HeadCosmetics, itemAccessorLoader);
            await TorsoCosmetics.DeserializeFromModel(equipmentData.TorsoCosmetics, itemAccessorLoader);
            await LegsCosmetics.DeserializeFromModel(equipmentData.LegsCosmetics, itemAccessorLoader);
            await ShoesCosmetics.DeserializeFromModel(equipmentData.ShoesCosmetics, itemAccessorLoader);
            await AccessoriesCosmetics.DeserializeFromModel(equipmentData.AccessoriesCosmetics, itemAccessorLoader);
        
        }

        /// <summary>
        /// Builds a new snapshot on every call. Adding a slot means changing this method,
        /// RefreshData, the EquipmentData fields and EquipmentData.DeserializeFromModel together.
        /// </summary>
        public EquipmentData GetData()
        {
            return new EquipmentData()
            {
                Head = Head.GetSerializableModel(),
                Torso = Torso.GetSerializableModel(),
                Legs = Legs.GetSerializableModel(),
                Shoes = Shoes.GetSerializableModel(),
                Accessories = Accessories.GetSerializableModel(),
                
                HeadCosmetics = HeadCosmetics.GetSerializableModel(),
                TorsoCosmetics = TorsoCosmetics.GetSerializableModel(),
                LegsCosmetics = LegsCosmetics.GetSerializableModel(),
                ShoesCosmetics = ShoesCosmetics.GetSerializableModel(),
                AccessoriesCosmetics = AccessoriesCosmetics.GetSerializableModel(),
                
            };
        }
    }
    
    
}
