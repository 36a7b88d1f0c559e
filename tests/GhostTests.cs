using System.Collections.Generic;
using System.IO;
using CyroRex;
using DataManagement;
using ParkingGame.Scoring;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
    public class GhostTests : TestScene
    {
        private static string GhostFile { get { return Application.persistentDataPath + "/Ghosts/ghost_Normal_Career_Sedan_Level1.ghost"; } }

        /// <summary>The level with ghost recording on; the player drives to the first waypoint and the game finishes.</summary>
        private static Level PlayRecordedLevel(GameResult result, float timeBest, bool upload = false)
        {
            Level level = Level.Load();
            level.ghosts.recordOnStart = true;
            level.ghosts.saveOnGameFinish = true;
            level.gameManager.CurrentScoreData.TimeBest = timeBest;
            Host.RunUntil(() => level.gameManager.IsStarted);
            level.car.GetComponent<GhostRecorder>().uploadOnSave = upload;
            level.DriveTo(new Vector3(0, 0, 20));
            level.gameManager.FinishGame(result);
            Host.Frames(2);
            return level;
        }

        [Fact]
        public void AWinningRunIsRecordedAndSaved_AndPlaysBackAsAGhost()
        {
            Level level = PlayRecordedLevel(GameResult.Win, 0);

            GhostRecordsTable saved = Serializer.Deserialize<GhostRecordsTable>(File.ReadAllBytes(GhostFile));
            Assert.Equal(new[] { 0f, 0f, 20f }, saved.records[saved.records.Count - 1].position);
            Assert.InRange(saved.Duration, 0.9f, 1.1f);
            Assert.Same(level.ghosts.GetRecordedGhost().records, level.ghosts.GetRecordedGhost().records);

            level.ghosts.LoadGhost(VehicleType.Sedan, saved);
            GhostPlayer ghost = level.ghosts.ghostCar;
            ghost.Play();
            Host.RunFor(0.5f);
            Assert.InRange(ghost.transform.position.z, 9f, 11f);
            Host.RunFor(1f);
            Assert.Equal(GhostPlayer.State.Stopped, ghost.state);
            Assert.Equal(new Vector3(0, 0, 20), ghost.transform.position);
        }

        [Fact]
        public void SaveDecision_SlowerWinCancels_LossSavesOnlyWithoutABestTime()
        {
            Level level = PlayRecordedLevel(GameResult.Win, 0.5f);
            Assert.False(File.Exists(GhostFile));
            Assert.Null(level.ghosts.GetRecordedGhost());

            RestartGame();
            PlayRecordedLevel(GameResult.Lose, 30f);
            Assert.False(File.Exists(GhostFile));

            RestartGame();
            PlayRecordedLevel(GameResult.Win, 30f);
            Assert.True(File.Exists(GhostFile));
            File.Delete(GhostFile);

            RestartGame();
            PlayRecordedLevel(GameResult.Lose, 0);
            Assert.True(File.Exists(GhostFile));
            File.Delete(GhostFile);

            RestartGame();
            Level unrecorded = Level.Load();
            unrecorded.ghosts.saveOnGameFinish = true;
            Host.RunUntil(() => unrecorded.gameManager.IsStarted);
            unrecorded.gameManager.FinishGame(GameResult.Lose);
            Assert.False(File.Exists(GhostFile));
        }

        [Fact]
        public void Upload_PostsTheGhostToTheGameServer_OrReportsTheError()
        {
            PlayRecordedLevel(GameResult.Win, 0, upload: true);
            string uploaded = Path.Combine(Server.Folder, "ghosts/ghost_Normal_Career_Sedan_Level1.ghost");
            Assert.Contains("filename=ghost_Normal_Career_Sedan_Level1.ghost", File.ReadAllText(uploaded));
            Assert.True(new FileInfo(uploaded).Length > new FileInfo(GhostFile).Length);

            File.Delete(Path.Combine(Server.Folder, "ghosts/ghost_Normal_Career_Sedan_Level1.ghost"));
            Directory.CreateDirectory(Path.Combine(Server.Folder, "ghosts/ghost_Normal_Career_Sedan_Level1.ghost"));
            RestartGame();
            string error = null;
            ServerConnect.FailedWhenConnectingWithServer += e => error = e;
            PlayRecordedLevel(GameResult.Win, 0, upload: true);
            Assert.Equal("500 Internal Server Error", error);
            Assert.True(Host.Logged("Error while uploading data 500"));
        }

        [Fact]
        public void LevelGhost_IsLoadedFromResources_AndPlaysAfterItsDelay()
        {
            Level level = Level.Load();
            GhostLevelElement element = new GameObject("Ghost").AddComponent<GhostLevelElement>();
            element.delayStart = 2f;
            Host.Frame();
            GhostPlayer ghost = level.ghosts.ghostCar;
            Assert.True(level.ghosts.IsLoaded);
            Assert.Equal(41, ghost.Table.records.Count);
            Assert.Null(level.car.GetComponent<GhostRecorder>());

            Host.RunFor(1.9f);
            Assert.Equal(GhostPlayer.State.Stopped, ghost.state);
            Host.RunFor(0.2f);
            Assert.Equal(GhostPlayer.State.Playing, ghost.state);
            Host.RunFor(7.5f);
            Assert.InRange(ghost.transform.position.x, 9f, 11f);
            Assert.Equal(20f, ghost.transform.position.z, 3);
        }

        [Fact]
        public void GhostAssetOnStart_PlaysWhenTheGameStarts()
        {
            Level level = Level.Load();
            level.ghosts.loadGhostAssetOnStart = true;
            level.ghosts.playOnStart = true;
            Host.Frame();
            Assert.Equal(GhostPlayer.State.Stopped, level.ghosts.ghostCar.state);
            Host.RunUntil(() => level.gameManager.IsStarted);
            Assert.Equal(GhostPlayer.State.Playing, level.ghosts.ghostCar.state);
        }

        [Fact]
        public void GhostLevelElement_ParametersSurviveASaveLoadRoundTrip()
        {
            GhostLevelElement saved = new GameObject("Ghost").AddComponent<GhostLevelElement>();
            saved.transform.position = new Vector3(1, 2, 3);
            saved.ghostAssetToLoad = "ghost_fast";
            saved.recordGhostData = true;
            saved.loadGhostFileFromResources = true;
            saved.delayStart = 1.5f;
            byte[] levelData = Serializer.Serialize(saved.SaveParameters());

            GhostLevelElement loaded = new GameObject("Ghost").AddComponent<GhostLevelElement>();
            loaded.LoadParameters(Serializer.Deserialize<Dictionary<object, object>>(levelData));

            Assert.Equal("ghost_fast", loaded.ghostAssetToLoad);
            Assert.True(loaded.recordGhostData && loaded.loadGhostFileFromResources);
            Assert.Equal(1.5f, loaded.delayStart);
            Assert.Equal(new Vector3(1, 2, 3), loaded.transform.position);
        }
    }
}
