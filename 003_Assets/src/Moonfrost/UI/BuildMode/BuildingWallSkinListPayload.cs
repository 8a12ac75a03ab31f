/*
 * Carries the callback that the wall skin list screen calls when a skin is picked, and hands it to
 * that screen as its data definition.
 */
using System;
using Moonfrost.WorldMap.Data;

namespace Moonfrost.UI.BuildMode
{
    public class BuildingWallSkinListPayload : UIDataDefinition
    {
        private readonly Action<WallSkin>           _onWallSkinSelected;
        public           Action<WallSkin>           OnWallSkinSelected => _onWallSkinSelected;

        public BuildingWallSkinListPayload(Action<WallSkin> onWallSkinSelected)
        {
            _onWallSkinSelected = onWallSkinSelected;
        }
    }
}
