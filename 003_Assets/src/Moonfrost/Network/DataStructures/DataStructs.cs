/*
 * Serializable JSON shapes for the player identity and the main config. MainConfigList can drop
 * one entry from its list.
 */
using System;
using UnityEngine;

namespace Moonfrost.Network.DataStructures
{
    [Serializable]
    public class IdentityData
    {
        public PlayerData player;
    }

    [Serializable]
    public class PlayerData
    {
        public string uid;
        public int characters;
    }
    
    [Serializable]
    public class MainConfigData 
    {
        public string mainUrl;
        public string environment;
        public string pepper;
        public int pingseconds;
        public int minutesInDay;
    }

    [Serializable]
    public class MainConfigList
    {
        public MainConfigData[] list;

        public void ExcludeProduction()
        {
            int foundIndex = -1;
            // The loop does not stop early, so foundIndex ends as the last entry whose environment
            // is "alpha". For [alpha, beta, alpha] only index 2 is removed. If nothing matches,
            // the list is left unchanged. A null list throws here.
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].environment == "alpha")
                {
                    foundIndex = i;
                }
            }

            if (foundIndex == -1) return;

            var newList = System.Linq.Enumerable.ToList(list);
            newList.RemoveAt(foundIndex);
            list = newList.ToArray();
        }
    }
}
