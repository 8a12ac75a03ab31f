/*
 * Holds the map a gameplay session loads, fixed when it is constructed.
 */
namespace Moonfrost.Services.Gameplay
{
    public class GameplaySessionData
    {
        InfoMap _mapToLoad;

        public InfoMap MapToLoad => _mapToLoad;

        public GameplaySessionData(InfoMap mapToLoad)
        {
            _mapToLoad = mapToLoad;
        }
    }
}
