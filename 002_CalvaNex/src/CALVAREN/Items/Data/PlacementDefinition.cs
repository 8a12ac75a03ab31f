/*
 * Item property describing where an item is placed: an AreaShape and whether it targets the
 * ground. The string definition is the shape's own serialized text, then '.', then 1 or 0 for the
 * ground flag. Configuring accepts two or three '.'-separated parts and reads the last two as
 * shape and flag. Any other count leaves both fields unchanged.
 */
using CALVAREN.Items.Data;
using CALVAREN.WorldMap;
using Newtonsoft.Json;
using System;
using System.Text;
using UnityEngine;

namespace CALVAREN.Items.Data
{
    [Serializable]
    public class PlacementDefinition : ICustomItemProperty
    {
        [SerializeField, JsonProperty] private AreaShape _areaShape;
        [SerializeField, JsonProperty] private bool _targetsGround;

        [JsonIgnore]
        public AreaShape AreaShape { get => _areaShape; set => _areaShape = value; }
        [JsonIgnore]
        public bool TargetsGround { get => _targetsGround; set => _targetsGround = value; }

        public PlacementDefinition()
        {

        }

        [JsonConstructor]
        public PlacementDefinition(AreaShape _areaShape, bool _targetsGround)
        {
            this._areaShape = _areaShape;
            this._targetsGround = _targetsGround;
        }

        public void Apply(ICustomItemProperty variation)
        {
            // Must be given a PlacementDefinition. The shape reference is copied, so both
            // instances share one AreaShape.
            PlacementDefinition placementDef = variation as PlacementDefinition;
            _areaShape = placementDef._areaShape;
            _targetsGround = placementDef._targetsGround;
        }

        public void ConfigureFromStringDefinition(string definition)
        {
            // Example: "S.1" gives shape S with ground targeting on. "x.S.0" ignores x and gives S
            // with it off. A shape text containing '.' changes the part count.
            if (string.IsNullOrEmpty(definition)) return;

            string[] splitter = definition.Split('.');

            if (splitter.Length == 3)
            {
                _areaShape = new AreaShape();
                _areaShape.DeserializeCustom(splitter[1]);
                _targetsGround = int.Parse(splitter[2]) == 1;
            }
            else if (splitter.Length == 2)
            {
                _areaShape = new AreaShape();
                _areaShape.DeserializeCustom(splitter[0]);
                _targetsGround = int.Parse(splitter[1]) == 1;
            }
        }

        public ReferencedProperty ToProperty()
        {
            return new ReferencedProperty(this, typeof(PlacementDefinition));
        }

        public string GetStringDefinition()
        {
            StringBuilder sb = new StringBuilder();

            // A null shape writes nothing before the '.', giving ".0" or ".1".
            if(_areaShape != null)
                sb.Append(_areaShape.SerializeCustom());

            sb.Append('.');
            sb.Append(_targetsGround ? 1 : 0);
            return sb.ToString();
        }
    }
}
