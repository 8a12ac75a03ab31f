/*
 * Holds the player uid and contribution data; NetworkContribution sends it as JSON through
 * JsonUtility.
 */
using System;
using UnityEngine;

namespace Moonfrost.Network.QueryForms
{
    [Serializable]
    public class SendContributionForm: WWWForm
    {
        public string uuid;
        public string data;
        
    }
}
