/*
 * On use against a loot item, pulls that item toward the player's character over the configured
 * travel time. The settings come from ClientLootAttractorData, which IDefinitiveItemComponent can
 * read and replace.
 */
using Moonfrost.Character;
using CALVAREN.Items.Data;
using Moonfrost.Items.Data;
using Moonfrost.Items.LootItems;
using Moonfrost.Services;
using UnityEngine;

namespace Moonfrost.Items.Components
{
    public class LootAttractorComponent : ItemComponent<BaseItem,ITarget>, IDefinitiveItemComponent
    {
        [SerializeField]
        private ClientLootAttractorData _lootAttractorData;

        private CharacterMaster _characterMaster;
        
        public ClientLootAttractorData LootAttractorData => _lootAttractorData;

        /// <summary>
        /// Looked up on first access and cached afterward; _characterMaster must already be set by
        /// Initialise.
        /// </summary>
        private Transform _characterTransform => _characterTransformCache ?? (_characterTransformCache = _characterMaster.CharacterGameObject.transform);
        private Transform _characterTransformCache;
        public string ComponentName => "LootAttractorComponent";

        public override void Initialise()
        {
            base.Initialise();

            _characterMaster = ServiceLocator.Active.Get<CharacterMaster>();
        }

        public override bool CanBeUsed(IItemUser user, ITarget target)
        {
            return base.CanBeUsed(user, target);
        }

        protected override void Use(IItemUser user, ITarget target)
        {
            base.Use(user, target);

            // After base.Use, targets that are not LootItem get no effect.
            if(target is LootItem lootTarget) lootTarget.PickupAttract(user, _characterTransform, _lootAttractorData.TravelTime);
        }

        private void OnValidate()
        {
            // Logs the settings as JSON each time the editor validates the component.
            Debug.LogWarning(JsonUtility.ToJson(LootAttractorData));
        }
        
        // IDefinitiveItemComponent implementation
        public ICustomItemProperty GetPropertyDefinition()
        {
            return _lootAttractorData;
        }

        public void ApplyProperty(ICustomItemProperty property)
        {
            // Replaces the settings; the cast throws if the property is not
            // ClientLootAttractorData.
            _lootAttractorData = (ClientLootAttractorData)property;
        }
    }
}
