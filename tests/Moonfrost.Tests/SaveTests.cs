using System;
using System.IO;
using Moonfrost.FTUE;
using Moonfrost.Network;
using Moonfrost.SaveSystem;
using Moonfrost.SaveSystem.SaveDataTypes;
using Moonfrost.Serialization.Helpers;
using Moonfrost.Services;
using UnityEngine;
using Xunit;

namespace Moonfrost.Tests
{
    [Collection("ServiceLocator")]
    public sealed class SaveTests : IDisposable
    {
        private const string Profile = "{\"AvatarId\":\"fox\",\"Coins\":12}";
        private const string MapName = "HomeMap";
        private const string MapString = "0,0,0|_|9,0,9|_|g1|g2|_|chair&1~2|_||_|3/100.5|_||_||_||_|";

        private readonly string _root = Path.Combine(Path.GetTempPath(), "moonfrost-save-" + Guid.NewGuid().ToString("N"));
        private string Folder => Path.Combine(_root, SaveManager.Pepper);

        public SaveTests()
        {
            Application.persistentDataPath = _root;
        }

        public void Dispose()
        {
            if (ServiceLocator.Active != null)
            {
                ServiceLocator.Active.DestroyAll();
            }
            Directory.Delete(Folder, true);
        }

        // Boot order of the save path: coroutines, network (offline), save manager, FTUE.
        private static (SaveManager save, FTUEManager ftue) StartSession()
        {
            ServiceLocator.Create();
            EngineLoop.Run(new CoroutineManagerInitializer().InstallServices());
            var network = new NetworkService();
            EngineLoop.Run(ServiceLocator.Active.Register(network));
            network.SetGameOffline();
            var save = new SaveManager();
            EngineLoop.Run(ServiceLocator.Active.Register(save));
            var ftue = new FTUEManager();
            EngineLoop.Run(ServiceLocator.Active.Register(ftue));
            save.LoadSaveData();
            return (save, ftue);
        }

        private static void WriteProfileAndMap()
        {
            var files = new FileSaveHandler(Application.persistentDataPath, SaveManager.Pepper);
            var profile = new ProfileSaveData { playerProfile = Profile, playerPosition = new SerializableVector3(1.5f, 0f, -2.25f) };
            var map = new MapSaveData();
            map.mapData.Add(MapName, MapString);
            files.SaveData("playerProfile.moonsave", profile.ToString());
            files.SaveData("mapData.moonsave", map.ToString());
        }

        [Fact]
        public void QuittingSavesAndTheNextSessionLoadsProfileMapAndFtue()
        {
            var (_, ftue) = StartSession();
            Assert.False(ftue.InfographicSeen);
            WriteProfileAndMap();
            ftue.SetInfographicSeen(true);
            ServiceLocator.Active.DestroyAll();

            var (save, nextFtue) = StartSession();
            Assert.True(save.IsPlayerProfileLoaded);
            Assert.Equal(Profile, save.PlayerProfile);
            Assert.Equal(new Vector3(1.5f, 0f, -2.25f), save.PlayerPosition);
            Assert.Equal(MapString, save.MapSavedData.Get(MapName).value);
            Assert.True(nextFtue.InfographicSeen);
        }

        [Fact]
        public void EraseDeletesTheThreeFilesAndLaterSavesDoNotWriteThemBack()
        {
            var (save, _) = StartSession();
            WriteProfileAndMap();
            save.SaveToCloud();
            Assert.Equal(3, Directory.GetFiles(Folder, "*.moonsave").Length);

            save.DisableSaveAndErase();
            Assert.Empty(Directory.GetFiles(Folder));
            save.SaveToCloud();
            ServiceLocator.Active.DestroyAll();
            Assert.Empty(Directory.GetFiles(Folder));

            var (next, ftue) = StartSession();
            Assert.False(next.IsPlayerProfileLoaded);
            Assert.False(ftue.InfographicSeen);
        }
    }
}
