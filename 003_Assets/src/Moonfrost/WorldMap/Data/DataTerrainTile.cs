/*
 * Holds one terrain tile's elevation, terrain id, grid position and tag string, and converts it to
 * and from two forms: a dot-separated string read by one constructor, and a DataTerrainTileModel
 * that SerializeJSON writes as JSON through JsonUtility. Tags travel inside the model as a single
 * DataTerrainTileTags entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAREN;
using CALVAREN.Serialisation;
using CALVAREN.WorldMap.Grid;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    [Serializable]
    public class DataTerrainTile : IModelSerializable<DataTerrainTileModel>, CALVAREN.Serialisation.ISerializable
    {
        public EnumTileElevationType typeElevation;
        public string typeTerrainId;
        public GridTerrainCoordinate posOnGrid;
        public string Tags;

        public DataTerrainTile(EnumTileElevationType typeElevation_, string typeTerrainId_, GridTerrainCoordinate posOnGrid_, string tags)
        {
            typeElevation = typeElevation_;
            typeTerrainId = typeTerrainId_;
            this.posOnGrid = posOnGrid_;
            Tags = tags;
        }
        
        public DataTerrainTile(string serializedData)
        {
            // Fields are read by position as elevation integer, terrain id, coordinate and tags;
            // fewer than four parts or a non-integer first part throws.
            var dataString = serializedData.Split('.');
            typeElevation = (EnumTileElevationType) int.Parse(dataString[0]);
            typeTerrainId = dataString[1];
            posOnGrid = new GridTerrainCoordinate(dataString[2]);
            Tags = dataString[3];
        }

        public DataTerrainTileModel GetSerializableModel()
        {
            return new DataTerrainTileModel()
            {
                elevation = (int)typeElevation,
                type = typeTerrainId,
                gridPos = posOnGrid.GetSerializableModel(),
                tagCollections = new List<ISerializable> { new DataTerrainTileTags { tags = Tags } }
            };
        }

        public void DeserializeFromModel(DataTerrainTileModel model)
        {
            typeElevation = (EnumTileElevationType)model.elevation;
            typeTerrainId = model.type;
            posOnGrid = new GridTerrainCoordinate(model.gridPos);
            // Each tag collection's JSON output is joined with no separator, so an empty list
            // yields an empty string.
            Tags = string.Concat(model.tagCollections.Select(tagCollection => tagCollection.SerializeJSON()));
        }

        public string SerializeJSON()
        {
            return JsonUtility.ToJson(GetSerializableModel());
        }
    }
}
