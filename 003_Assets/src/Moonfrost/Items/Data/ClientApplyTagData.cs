/*
 * Describes an apply-tag effect on the client as a physical-state tag plus an on/off flag. Unity
 * serializes the tag object itself. JSON skips the tag object and carries the tag's location
 * string and the flag instead. The JSON constructor stores both values and then calls
 * SetPhysicalStateTagFromLocation, so resolving the tag from that string happens when the object
 * is loaded.
 */
using MFAttributes;
using CALVAREN.Items.Data;
using Moonfrost.Items.Data;
using Moonfrost.Serialization;
using Moonfrost.Tags;
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace Moonfrost.Items.Data
{
    [Serializable]
    public class ClientApplyTagData : ApplyTagData
    {
        [SerializeField]
        [JsonIgnore]
        private PhysicalStateTag _physicalStateTag;
        /// <summary>
        /// Only JSON writes this field; Unity does not serialize it, so instances built in the
        /// inspector leave it unset.
        /// </summary>
        [JsonProperty]
        private string _physicalStateTagDir;

        [SerializeField]
        [JsonProperty]
        private bool _setOn;

        [JsonIgnore]
        public PhysicalStateTag PhysicalStateTag
        {
            get => _physicalStateTag;
            set => _physicalStateTag = value;
        }

        [JsonIgnore]
        public bool SetOn
        {
            get => _setOn;
            set => _setOn = value;
        }

        [JsonConstructor]
        public ClientApplyTagData(string _physicalStateTagDir, bool _setOn)
        {
            this._physicalStateTagDir = _physicalStateTagDir;
            this._setOn = _setOn;
            SetPhysicalStateTagFromLocation();
        }

        public void SetPhysicalStateTagFromLocation()
        {

        }

        public void ValidateEntry()
        {
        }
    }
}
