/*
 * Read-only bundle of gameplay references assigned in the Inspector: weather and day-night
 * systems, world state, starting map, default and end-of-event screens, and the two quest reward
 * screens. Other code reads them through the properties and GetRewardScreen.
 */
using Moonfrost.Climates;
using Moonfrost.UI;
using UnityEngine;

namespace Moonfrost.ServiceManagement.Gameplay
{
    [CreateAssetMenu(fileName = "GameplayConfig", menuName ="Moonfrost/Config/GameplayConfig")]
    public class GameplayConfig : ScriptableObject
    {
        [SerializeField] WeatherMachine _weatherMachine;
        [SerializeField] DayNightManager _dayNightManager;
        [SerializeField] private WorldState _worldState;
        [SerializeField] InfoMap _defaultMap;
        [SerializeField] private UIScreenDefinition[] _defaultScreens;
        [SerializeField] private UIScreenDefinition _endOfEventScreen;
        [SerializeField] private QuestRewardFlow _questRewardFlow;
        
        /// <summary>
        /// Serializable so Unity stores and shows the two reward screens as one nested field.
        /// </summary>
        [System.Serializable]
        private struct QuestRewardFlow
        {
            public UIScreenDefinition RewardScreen;
            public UIScreenDefinition QuestTrackCompleteScreen;
        }

        public UIScreenDefinition GetRewardScreen(bool final)
        {
            // final true gives the track-complete screen; false gives the per-reward screen.
            return final ? _questRewardFlow.QuestTrackCompleteScreen : _questRewardFlow.RewardScreen;
        }

        public WeatherMachine WeatherMachine => _weatherMachine;
        public DayNightManager DayNightManager => _dayNightManager;
        public WorldState WorldState => _worldState;
        public InfoMap DefaultMap => _defaultMap;
        public UIScreenDefinition[] DefaultScreens => _defaultScreens;
        public UIScreenDefinition EndOfEventScreen => _endOfEventScreen;
    }
}
