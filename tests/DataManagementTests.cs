using System.Collections.Generic;
using System.IO;
using DataManagement;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
    public class SaveGame
    {
        public string player;
        public int coins;
        public List<float> times = new List<float>();
        public Dictionary<string, bool> unlocked = new Dictionary<string, bool>();
    }

    public class DataManagementTests : TestScene
    {
        private static SaveGame Sample()
        {
            SaveGame data = new SaveGame { player = "Ana", coins = 120 };
            data.times.Add(41.5f);
            data.unlocked["Level2"] = true;
            return data;
        }

        private static void AssertSample(SaveGame loaded)
        {
            Assert.Equal("Ana", loaded.player);
            Assert.Equal(120, loaded.coins);
            Assert.Equal(new List<float> { 41.5f }, loaded.times);
            Assert.True(loaded.unlocked["Level2"]);
        }

        [Fact]
        public void DocsDataManager_SavesAndLoadsTypedDataThroughTheCloudPrefs()
        {
            new DocsDataManager().SaveData("profile/save", Sample());

            Assert.NotEqual(string.Empty, CloudSave.GetString("profile/save", string.Empty));
            AssertSample(new DocsDataManager().LoadData<SaveGame>("profile/save"));
        }

        [Fact]
        public void DocsDataManager_MovesAnOldDataFileIntoThePrefs()
        {
            string oldFile = IOUtils.DataPath + "save.txt";
            File.WriteAllBytes(oldFile, Serializer.Serialize(Sample()));

            AssertSample(new DocsDataManager().LoadData<SaveGame>("save"));

            Assert.False(File.Exists(oldFile));
            AssertSample(new DocsDataManager().LoadData<SaveGame>("save"));
        }

        [Fact]
        public void DocsDataManager_MissingDataGivesDefault()
        {
            Assert.Null(new DocsDataManager().LoadData<SaveGame>("nothing"));
            Assert.Equal(0, new DocsDataManager().LoadData<int>("nothing"));
            Assert.True(Host.Logged("File not found at nothing"));
        }

        [Fact]
        public void CloudPrefs_SurviveARestartOfTheGame()
        {
            new DocsDataManager().SaveData("coins", 7);
            RestartGame();

            Assert.Equal(7, new DocsDataManager().LoadData<int>("coins"));
        }

        [Fact]
        public void ResourcesDataManagers_LoadBinaryAndXmlDataFromResources()
        {
            Host.RegisterResource("Data/save_bin", new TextAsset(Serializer.Serialize(Sample())));
            Host.RegisterResource("Data/save_xml", new TextAsset(Serializer.SerializeXML(new List<int> { 3, 1, 2 })));

            AssertSample(new BinaryResourcesDataManager().LoadData<SaveGame>("Data/save_bin"));
            Assert.Equal(new List<int> { 3, 1, 2 }, new XMLResourcesDataManager().LoadData<List<int>>("Data/save_xml"));
            Assert.Null(new XMLResourcesDataManager().LoadData<List<int>>("Data/missing"));
        }

        [Fact]
        public void SettingsAsset_IsLoadedFromResourcesOrCreatedWithDefaults()
        {
            Assert.Equal("Level1", Settings.GameSettings.Instance.levelSettings.LevelName);

            Settings.GameSettings asset = ScriptableObject.CreateInstance<Settings.GameSettings>();
            asset.levelSettings.LevelName = "Harbour";
            Host.RegisterResource("Configuration/GameSettings", asset);
            RestartGame();

            Assert.Equal("Harbour", Settings.GameSettings.Instance.levelSettings.LevelName);
        }
    }
}
