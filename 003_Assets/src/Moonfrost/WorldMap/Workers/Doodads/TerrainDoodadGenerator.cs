using System.Collections.Generic;
using CALVAREN.RandomChoice;
using Moonfrost.WorldMap.Data;
using Moonfrost.WorldMap.Tiling;
using UnityEngine;

namespace Moonfrost.WorldMap.Workers.Doodads
{
    /// <summary>
    /// Turns a terrain tile into doodad spawn data (definition Id plus position); every choice
    /// draws from SeededRandom or RandomElementSmart.
    /// </summary>
    public static class TerrainDoodadGenerator
    {
        /// <summary>
        /// Will generate the doodad data to spawn on the specified map terrain tile
        /// </summary>
        public static DataDoodad[] GenerateDoodadData(
            TileTerrain tileNeedsDoodad,
            InfoMap map)
        {
            //make sure the terrain has doodads to begin with
            InfoTerrain data = tileNeedsDoodad.InfoTerrain;
            if (data == null || !data.HasDoodad)
            {
                // Null means the terrain has no doodads, while an empty array means no layer
                // spawned, so callers must handle both.
                return null;
            }
            
            List<DataDoodad> doodadsCreatedOnTile = new List<DataDoodad>();

            //FLOWERS
            bool createdFlowers = CreateDoodadLayer(EnumDoodadLayerTypes.Flower, tileNeedsDoodad, map, doodadsCreatedOnTile);

            //GRASS
            if (!createdFlowers)
            {
                // Grass is tried only when no flower layer was created, so a tile gets grass or
                // flowers from this method, never both.
                CreateDoodadLayer(EnumDoodadLayerTypes.Grass, tileNeedsDoodad, map, doodadsCreatedOnTile);
            }

            return doodadsCreatedOnTile.ToArray();
        }
        
        /// <summary>
        /// Will create single doodad layer to place various puppets
        /// </summary>
        private static bool CreateDoodadLayer(EnumDoodadLayerTypes typeDoodad, TileTerrain tileNeedsDoodad, InfoMap map, List<DataDoodad> doodadsCreated)
        {
            //exit if the terrain has no doodad configs per layer
            var dicDoodadLayers = tileNeedsDoodad.InfoTerrain.AllConfigsPerDoodadLayer;
            // Returning false here lets the caller fall back to the grass layer.
            if (dicDoodadLayers == null || dicDoodadLayers.Count == 0 || !dicDoodadLayers.ContainsKey(typeDoodad))
            {
                return false;
            }
            
            //exit if the perlin noise gives no doodad of this layer type on this tile
            int spawnNumber = GetDoodadSpawnNumber(tileNeedsDoodad.WorldPos, typeDoodad, map);
            if (spawnNumber <= 0)
            {
                return false;
            }
            
            //loop to spawn the number of doodad we need based on the conditions
            for (int i = 0; i < spawnNumber; i++)
            {
                //pick one doodad config to spawn
                DoodadConfig config = dicDoodadLayers[typeDoodad].RandomElementSmart();
                if (config == null)
                {
                    // Returning false mid-loop keeps doodads already added in earlier iterations,
                    // and the caller then also tries grass.
                    return false;
                }

                //exit if doodad config doesn't have doodads
                if (config.allPossiblePrefabs.Count <= 0)
                {
                    return false;
                }
                
                //exit if the config need all surrounding flat/parallel tiles and this terrain doesn't have that
                if (config.isRequireFullFlat && !tileNeedsDoodad.IsGroundFlatAround)
                {
                    return false;
                }

                EnumDoodadPositioningTypes positioning = config.Positioning;

                //if the terrain needs doodad wants to spread based on ground being flat/parallel around, force the positioning like that so the world builder visuals matches what will be placed in a playable level
                if (tileNeedsDoodad.IsGroundFlatAndSimilarAround)
                {
                    // This overrides the config's own positioning whenever the surrounding ground
                    // is flat and similar.
                    positioning = EnumDoodadPositioningTypes.CanSpread;
                }

                //define the new spawn position
                Vector3 posSpawn = tileNeedsDoodad.WorldPos;
                
                //****Apply positioning****//
                switch (positioning)
                {
                    case EnumDoodadPositioningTypes.CenteredTinyRandom:
                        // Sign and magnitude are drawn separately: with offsetTinyRandom 0.2 each
                        // offset lies in [-0.2, 0.2]. The second offset moves world z, and height
                        // is unchanged.
                        float xOffset = (SeededRandom.GetNext() > 0.5f ? 1f : -1f) * SeededRandom.GetRange(0f, config.offsetTinyRandom);
                        float yOffset = (SeededRandom.GetNext() > 0.5f ? 1f : -1f) * SeededRandom.GetRange(0f, config.offsetTinyRandom);
                        posSpawn = tileNeedsDoodad.WorldPos + new Vector3(xOffset, 0f, yOffset);
                        break;

                    case EnumDoodadPositioningTypes.CanSpread:
                        float xOffset2 = (SeededRandom.GetNext() > 0.5f ? 1f : -1f) * SeededRandom.GetRange(0f, config.offsetMax);
                        float yOffset2 = (SeededRandom.GetNext() > 0.5f ? 1f : -1f) * SeededRandom.GetRange(0f, config.offsetMax);
                        posSpawn = tileNeedsDoodad.WorldPos + new Vector3(xOffset2, 0f, yOffset2);
                        break;

                    case EnumDoodadPositioningTypes.CenteredOnTile:
                        //don't changed anything, default spawn position is the center of the tile
                        break;
                    
                    default:
                        // Unsupported positioning leaves the doodad at the tile centre.
                        Debug.LogError("[InfoTerrain] CreateDoodadLayer " + config.Positioning + " Positioning not yet supported");
                        break;
                }

                //grab puppet or prop to spawn
                DoodadDefinition doodadDefinition = config.allPossiblePrefabs.RandomElementSmart().definition;
                
                //create the data required to build the doodad when we need it in the map
                DataDoodad newData = new DataDoodad()
                {
                    DefinitionId = doodadDefinition.Id,
                    Position = posSpawn
                };
                
                doodadsCreated.Add(newData);
            }

            return true;
        }
        
        /// <summary>
        /// Will return how many variation of a doodad layer to spawn
        /// </summary>
        private static int GetDoodadSpawnNumber(Vector3 position, EnumDoodadLayerTypes typeDoodad, InfoMap infoMap)
        {
            int numberDoodad = 0;

            switch (typeDoodad)
            {
                case EnumDoodadLayerTypes.Grass:
                    
                    // Frequency scales world x/z before sampling and the offset shifts the noise
                    // field: x = 10 with grassFreq 0.1 samples at grassNoiseOffset.x + 1.
                    float x = position.x * infoMap.grassFreq;
                    float y = position.z * infoMap.grassFreq;
                    float perlinValue = Mathf.PerlinNoise(infoMap.grassNoiseOffset.x + x, infoMap.grassNoiseOffset.y + y);
                    
                    // Below grassMinToSpawn gives 0, below grassMinToSpawn2 gives 1, and anything
                    // higher gives 2. If grassMinToSpawn2 <= grassMinToSpawn, the one-doodad band
                    // is empty.
                    if (perlinValue < infoMap.grassMinToSpawn)
                    {
                        numberDoodad = 0;
                    }
                    else if (perlinValue >= infoMap.grassMinToSpawn && perlinValue < infoMap.grassMinToSpawn2)
                    {
                        numberDoodad = 1;
                    }
                    else
                    {
                        numberDoodad = 2;
                    }
                    
                    break;

                case EnumDoodadLayerTypes.Flower:
                    
                    float x2 = position.x * infoMap.flowerFreq;
                    float y2 = position.z * infoMap.flowerFreq;
                    float perlinValue2 = Mathf.PerlinNoise(infoMap.flowerNoiseOffset.x + x2, infoMap.flowerNoiseOffset.y + y2);
                    
                    // The flower layer spawns at most one doodad per tile.
                    if (perlinValue2 < infoMap.flowerMinNoise1x)
                    {
                        numberDoodad = 0;
                    }
                    else
                    {
                        numberDoodad = 1;
                    }
                    
                    break;

                default:
                    // An unsupported layer yields 0, so CreateDoodadLayer skips it.
                    Debug.LogError("[MapDoodadManager] CreateDoodadLayer " + typeDoodad + " not supported");
                    break;
            }

            return numberDoodad;
        }
    }
}
