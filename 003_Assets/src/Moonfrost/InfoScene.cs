/*
 * Data asset describing one scene: a scene reference plus its type, target platform, debug flag
 * and production status. Load and GetScene go through Unity's SceneManager using the reference's
 * path and name. CanLoadOnPlatform checks the serialized platform against the current one.
 */
using UnityEngine;
using DevLocker.Utils;
using MFAttributes;
using Moonfrost.Tags;

namespace Moonfrost
{
	[CreateAssetMenu(fileName = "InfoScene", menuName = "Moonfrost/SceneManagement/InfoScene", order = 1)]
    [StaticDataGroup("InfoScene", false, null)]
    public class InfoScene : ScriptableObject, IOrderable
    {
        public string ScenePath => sceneRef.ScenePath;
        public string SceneName => sceneRef.SceneName;
        /// <summary>
        /// Delegates to LegacyTools with the serialized platform value.
        /// </summary>
        public bool CanLoadOnPlatform => LegacyTools.IsCurrentPlatform(platform);

        public int OrderIndex => _orderIndex;

        [SerializeField]
        [Tooltip("All tags applied to this definition")]
        [TooltipIconAttribute]
        protected System.Collections.Generic.List<Tag> _allTags;

        [SerializeField]
        [Tooltip("Index for ordering definitions")]
        [TooltipIconAttribute]
        [UnityEngine.Serialization.FormerlySerializedAs("Type")]
        private int _orderIndex;


        [SerializeField]
        [Tooltip("Name of this element, for auto renaming")]
        [TooltipIconAttribute]
        private string _name;

        [Tooltip("Identifies the type of scene, is it a scene for UI, Maps, or the main game?")]
        public EnumSceneType typeOfScene;

        [Tooltip("Enable us to load some scenes by platform.")]
        [TooltipIconAttribute]
        public EnumPlatform platform;

        [Tooltip("Debug scenes will only be included in debug builds (not yet implemented)")]
        public bool isDebug;

        [SerializeField]
        [Tooltip("Link to Scene")]
        private SceneReference sceneRef;

        [Tooltip("Status of this info element, only used for production report and to remember when things are broken / wip / etc.")]
        [TooltipIconAttribute]
        public EnumElemStatus Status;

        public void Load(UnityEngine.SceneManagement.LoadSceneMode loadingMode_)
        {
            // Synchronous load by path; the mode decides whether open scenes are replaced or kept.
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneRef.ScenePath, loadingMode_);
        }

        public UnityEngine.SceneManagement.Scene GetScene()
        {
            // SceneManager finds only loaded scenes by name; for a scene that isn't loaded, the
            // returned Scene is not valid.
            return UnityEngine.SceneManagement.SceneManager.GetSceneByName(SceneName);
        }

        public override string ToString()
        {
            // A null sceneRef adds nothing to the text instead of throwing.
            return base.ToString() + " typeOfScene: " + typeOfScene.ToString()
                + " sceneRef: " + sceneRef?.ToString()
                + " platform: " + platform.ToString();
        }

    }
}
