/*
 * End-to-end tests of map and save behaviour, played through PlaySession in one process. The first
 * test works the soil with the first three hotbar tools, walks away from the spawn point and quits
 * under a German locale, then restarts and checks that the tile, plant, position and tool meters
 * were restored. The second clears the save from the debug sheet and checks that the next start is
 * a first-time one. The third goes into the Cave and back. StartOffline either runs a full new
 * session or resumes a save, waiting for the character and 30 more frames.
 */
using System.IO;
using Moonfrost.Character;
using Moonfrost.Services;
using Moonfrost.WorldMap;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Moonfrost.Tests
{
    // The map and save jobs driven as the player does; quitting and starting again happen in one process.
    [Collection("ServiceLocator")]
    public sealed class MapSavePlayerTests : PlaySession
    {
        /// <summary>
        /// Save files live in the default0 folder under persistentDataPath.
        /// </summary>
        private static string SaveFolder => Path.Combine(Application.persistentDataPath, "default0");

        [Fact]
        public void QuitSavesTheTilledTileThePlantedSeedThePositionAndTheToolMetersAndTheNextStartRestoresThem()
        {
            // Saved under a comma-decimal locale, the positions must still read back.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, and the original culture comes back only after
            // the second start has read the save.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            StartOffline(firstTime: true);
            // Three uses of the first hotbar slot spend 3 of the watering can's 10 charges, which
            // the restart shows as 0.7.
            for (int i = 0; i < 3; i++)
            {
                Use("Player/Hotbar1", 2f, 0f);
            }
            Use("Player/Hotbar2", 1f, 0f);
            Use("Player/Hotbar3", 1f, 0f);
            InputAction move = InputAction.Find("Player/Move");
            // Moving right for 30 frames takes the character off the spawn point, so a matching
            // position after restart comes from the save and not from a respawn.
            move.Press(new Vector2(1f, 0f));
            EngineLoop.Frames(30);
            move.Release();
            EngineLoop.Frames(5);
            Vector3 position = Character.transform.position;
            Assert.True(Vector3.Distance(position, ServiceLocator.Active.Get<MapLoader>().MapToUse.MapObjectHosts.SpawnPoint.position) > 0.1f);
            // Quitting writes the save that the second start reads.
            Application.Quit();

            StartOffline(firstTime: false);
            System.Globalization.CultureInfo.CurrentCulture = culture;
            // A first-time start shows the infographic screen, so its absence means the flag was
            // restored.
            Assert.Null(GameObject.Find("InfographicScreen(Clone)")); // the first-time flag came back
            Assert.True(Vector3.Distance(position, Character.transform.position) < 0.01f);
            Map map = ServiceLocator.Active.Get<MapLoader>().MapToUse;
            Assert.NotNull(map.MapObjectHosts.StatusItems.Find("TilledSoil(Clone)"));
            Assert.NotNull(map.MapObjectHosts.Items.Find("CarrotSprout_Plant(Clone)"));
            // The watering can's charge (7 of 10) and the hoe's durability came back with their slots.
            Assert.Equal("0.99", Find("Hotbar(Clone)/Slots").GetChild(1).Find("Durability/Fill").GetComponent<UnityEngine.UI.Image>().fillAmount.ToString("0.00"));
            // Selecting the watering can shows its charge meter, whose x scale is 7 of 10.
            InputAction.Find("Player/Hotbar1").Perform();
            EngineLoop.Frames(1);
            Assert.Equal(0.7f, Find("Hotbar(Clone)/Charge/Fill").localScale.x, 3);
        }

        [Fact]
        public void TheSavePagesClearErasesTheSaveAndTheNextStartBeginsAgain()
        {
            StartOffline(firstTime: true);
            Application.Quit();
            // A first-time session followed by a quit leaves three .moonsave files.
            Assert.Equal(3, Directory.GetFiles(SaveFolder, "*.moonsave").Length);

            StartOffline(firstTime: false);
            Press("Save");
            Press("Clear Save Data");
            // Clearing removes every file in the folder, and the following quit writes nothing
            // back.
            Assert.Empty(Directory.GetFiles(SaveFolder));
            Application.Quit();
            Assert.Empty(Directory.GetFiles(SaveFolder));

            // With no save left, the next start is a first-time one again and shows the
            // infographic screen.
            PlayOffline();
            RunUntil(() => GameObject.Find("InfographicScreen(Clone)") != null);
        }

        [Fact]
        public void InteractingWithTheCaveEntranceChangesToTheCaveAndItsExitLeadsBack()
        {
            StartOffline(firstTime: true);
            MapLoader loader = ServiceLocator.Active.Get<MapLoader>();

            // The cave entrance is reached by pointing at (6, 0) on the Farm.
            InteractWith(6f, 0f);
            // The change counts as done once the Cave is the map in use and its exit object
            // exists.
            RunUntil(() => loader.MapToUse != null && loader.MapToUse.InfoMap.Id == "Cave" && loader.MapToUse.MapObjectHosts.Items.Find("CaveExit_World(Clone)") != null);
            EngineLoop.Frames(1);
            Assert.Null(GameObject.Find("Farm(Clone)"));

            // Sixty frames pass before the exit at (1, 1) is used.
            EngineLoop.Frames(60);
            InteractWith(1f, 1f);
            RunUntil(() => loader.MapToUse != null && loader.MapToUse.InfoMap.Id == "Farm");

            // Each map's scene took its dog and villager with it; the character and the HUD stay.
            RunUntil(() => Object.FindObjectsOfType<Moonfrost.NPC>().Length > 0);
            EngineLoop.Frames(30);
            // Exactly one pet and one NPC remain after the return, so the Cave's pair did not stay
            // alongside the Farm's.
            Assert.Single(Object.FindObjectsOfType<Moonfrost.Creatures.Pet>());
            Assert.Single(Object.FindObjectsOfType<Moonfrost.NPC>());
            Assert.True(Character != null && Active("Hotbar(Clone)/Slots"));
        }

        private static GameObject Character => ServiceLocator.Active.Get<CharacterMaster>()?.CharacterGameObject;

        /// <summary>
        /// A first-time start runs the whole PlaySession setup, while a resume only plays offline
        /// and waits for the character plus 30 frames.
        /// </summary>
        private void StartOffline(bool firstTime)
        {
            if (firstTime)
            {
                StartSession();
                return;
            }
            PlayOffline();
            RunUntil(() => Character != null);
            EngineLoop.Frames(30);
        }

        /// <summary>
        /// Selects the hotbar slot, gives it a frame, points at (x, z), uses, and allows 30 frames
        /// for the action to finish.
        /// </summary>
        private static void Use(string hotbar, float x, float z)
        {
            InputAction.Find(hotbar).Perform();
            EngineLoop.Frames(1);
            Point(x, z);
            InputAction.Find("Player/Use").Perform();
            EngineLoop.Frames(30);
        }

        /// <summary>
        /// No frames are run here; callers wait afterwards for the interaction to take effect.
        /// </summary>
        private static void InteractWith(float x, float z)
        {
            Point(x, z);
            InputAction.Find("Player/Interact").Perform();
        }
    }
}
