/*
 * Holds the doodad data record passed to Initialize and exposes it read-only through Data. Until
 * Initialize runs, Data returns null.
 */
using UnityEngine;

namespace Moonfrost.WorldMap.Components
{
    //=========================================================================

    public class DoodadComponent : MonoBehaviour
    {
        private Data.Doodad _data;
        public Data.Doodad Data
        {
            get { return _data; }
        }

        //---------------------------------------------------------------------

        public void Initialize(Data.Doodad data)
        {
            _data = data;
        }
    }
}
