/*
 * Runtime doodad that ties together a grid coordinate, its definition, its puppet and its saved
 * DataDoodad. Saving returns or JSON-encodes the stored DataDoodad instance itself. Visibility
 * changes are passed on to the puppet.
 */
using CALVAREN;
using CALVAREN.Serialisation;
using CALVAREN.WorldMap.Grid;
using UnityEngine;

namespace Moonfrost.WorldMap.Data
{
    public class Doodad : IVisibilityToggle, IModelSerializable<DataDoodad>, ISerializable
    {
        public GridTerrainCoordinate Coordinate;
        public DoodadDefinition Definition;
        public BasePuppet BasePuppet;
        public DataDoodad Data;

        public void DeserializeFromModel(DataDoodad model)
        {
            Data = model;
        }

        public DataDoodad GetSerializableModel() => Data;

        public string SerializeJSON()
        {
            return JsonUtility.ToJson(Data);
        }

        public void SetVisible(bool visible)
        {
            BasePuppet.SetVisible(visible);
        }
    }
}
