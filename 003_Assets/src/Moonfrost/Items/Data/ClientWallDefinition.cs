/*
 * Adds a world prefab reference to the shared wall definition. Both Apply and the string
 * definition route through ApplyWallDefinition, which copies the prefab only from another
 * ClientWallDefinition.
 */
using Moonfrost.Serialization.Helpers;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Moonfrost.Items.Data
{
    [Serializable]
    public class ClientWallDefinition : CALVAREN.Items.Data.WallDefinition
    {
        [JsonConverter(typeof(WallItemAssetReferenceConverter))]
        public WallItemAssetReference WorldPrefab;

        public override void Apply(CALVAREN.Items.Data.ICustomItemProperty variation)
        {
            base.Apply(variation);
            CALVAREN.Items.Data.WallDefinition wallDefinition = variation as CALVAREN.Items.Data.WallDefinition;
            ApplyWallDefinition(wallDefinition);
        }
        public override void ConfigureFromStringDefinition(string definition)
        {
            base.ConfigureFromStringDefinition(definition);

            // The definition is decoded with the inherited DecodeFrom64 and parsed as JSON into a
            // ClientWallDefinition before its prefab is copied.
            CALVAREN.Items.Data.WallDefinition wallDefinition = JsonConvert.DeserializeObject<ClientWallDefinition>(DecodeFrom64(definition));
            ApplyWallDefinition(wallDefinition);
        }

        protected override void ApplyWallDefinition(CALVAREN.Items.Data.WallDefinition wallDefinition)
        {
            // Any other wall type, or null, is ignored and the prefab stays unchanged.
            if (wallDefinition is not ClientWallDefinition wall)
            {
                return;
            }
            WorldPrefab = wall.WorldPrefab;
        }
    }
}
