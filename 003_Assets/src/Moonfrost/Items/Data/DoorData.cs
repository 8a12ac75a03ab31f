/*
 * Persisted state of a placed door: guid, item id, world position, rotation and open flag. It is
 * built either from a placed static item or by parsing the string SerializeCustom produces, so
 * both must keep the same field order and separators. The guid doubles as the identifier.
 */
using CALVAREN;
using CALVAREN.Serialisation;
using Moonfrost.Serialization.Helpers;
using Moonfrost.WorldMap.Data;

namespace Moonfrost.Items.Data
{
	[System.Serializable]
    public class DoorData : ICustomSerializable, Moonfrost.Data.IIdentifiable<string>
    {
        public string guid;
        public string itemId;
        public SerializableVector3 posworld;
        public EnumRotation rotation;
        public bool open;

		#region Data.IIdentifiable
		public string Id => guid;
		#endregion

		public DoorData(string guid, DataStaticItem item, bool open)
        {
	        this.guid = guid;
	        itemId = item.itemId;
	        posworld = item.posworld;
            rotation = item.rotation;
            this.open = open;
        }

        public DoorData(string serializedData)
        {
	        // Expects at least five entries in the order guid, item id, position, rotation, open.
	        // Fewer entries make the indexing throw.
	        var entries = serializedData.Split(ClientDefinitionSeparator.GeneralSeparator);
	        guid = entries[0];
	        itemId = entries[1];
	        var vector3 = entries[2].Split(ClientDefinitionSeparator.ArraySeparator);
	        // Coordinates are parsed with the invariant culture to match how SerializeCustom
	        // writes them, so the decimal point reads the same under any machine locale.
	        posworld = new SerializableVector3(
		        float.Parse(vector3[0], System.Globalization.CultureInfo.InvariantCulture),
		        float.Parse(vector3[1], System.Globalization.CultureInfo.InvariantCulture),
		        float.Parse(vector3[2], System.Globalization.CultureInfo.InvariantCulture));
	        // The rotation is stored as its enum name, which Enum.Parse reads back. bool.Parse
	        // likewise accepts the True or False text the open flag is written as.
	        rotation = (EnumRotation)System.Enum.Parse(typeof(EnumRotation), entries[3]);
	        open = bool.Parse(entries[4]);

        }

        public string SerializeCustom()
        {
	        // x, y and z are joined by the array separator into one field, and every other field
	        // is joined by the general separator.
	        return $"{guid}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{itemId}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{posworld.x.ToString(System.Globalization.CultureInfo.InvariantCulture)}{ClientDefinitionSeparator.ArraySeparator}" +
	               $"{posworld.y.ToString(System.Globalization.CultureInfo.InvariantCulture)}{ClientDefinitionSeparator.ArraySeparator}" +
	               $"{posworld.z.ToString(System.Globalization.CultureInfo.InvariantCulture)}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{rotation}{ClientDefinitionSeparator.GeneralSeparator}" +
	               $"{open}";
        }
    }

}
