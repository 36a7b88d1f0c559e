using System.Collections.Generic;
using ParkingGame.Cameras;
using ParkingGame.Gameplay.Controllers.InGame;
using ParkingGame.Scoring;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
    public class LevelTests : TestScene
    {
        private static bool[] Active(GameObject[] lights) { return System.Array.ConvertAll(lights, l => l.activeSelf); }

        [Fact]
        public void StartCountdown_RedLights321_ThenGoAndTheCarIsReleased()
        {
            Level level = Level.Load();
            int started = 0;
            level.gameManager.GameStarted += () => started++;
            Host.Frame();
            Assert.False(level.car.CanDrive);
            Assert.Equal(new[] { true, true, true }, Active(level.delayStart.RedLights));
            Assert.Equal(new[] { false, false, false }, Active(level.delayStart.GreenLights));
            Assert.Equal(Color.red, level.countdown.topColor);

            List<string> texts = new List<string>();
            for (int i = 0; i < 6 * 60; i++)
            {
                Host.Frame();
                if (texts.Count == 0 || texts[texts.Count - 1] != level.countdown.text) texts.Add(level.countdown.text);
                if (level.countdown.text == "2") Assert.Equal(new[] { true, false, false }, Active(level.delayStart.RedLights));
                if (level.countdown.text == "GO!")
                {
                    Assert.True(level.car.CanDrive);
                    Assert.Equal(Color.green, level.countdown.botColor);
                    Assert.Equal(new[] { true, true, true }, Active(level.delayStart.GreenLights));
                    Assert.Equal(new[] { false, false, false }, Active(level.delayStart.RedLights));
                }
            }
            Assert.Equal(new[] { string.Empty, "3", "2", "1", "GO!", string.Empty }, texts);
            Assert.Equal(new[] { false, false, false }, Active(level.delayStart.LightFrames));
            Assert.Equal(1, started);
            Assert.InRange(level.gameManager.ElapsedTime, 1.9f, 2.1f);
        }

        [Fact]
        public void CameraFarPlaneAndLodBias_FollowTheFps()
        {
            Level level = Level.Load();
            Host.RunFor(3f, 1f / 20f);
            Assert.Equal(100, level.camera.farClipPlane);
            Assert.Equal(0.5f, QualitySettings.lodBias, 3);

            Host.RunFor(5f, 1f / 60f);
            Assert.True(level.camera.farClipPlane > 300, "far plane " + level.camera.farClipPlane);
            Assert.True(QualitySettings.lodBias > 1f);

            Host.RunFor(3f, 1f / 40f);
            float far = level.camera.farClipPlane;
            Host.RunFor(1f, 1f / 40f);
            Assert.Equal(far, level.camera.farClipPlane);
        }

        [Fact]
        public void ToggleView_CyclesTheViews_AndResetsWithTheVehicle()
        {
            Level level = Level.Load();
            Host.Frame();
            List<CameraType> toggled = new List<CameraType>();
            level.viewButton.OnToggled += toggled.Add;

            Host.ClickUI(level.viewButton.gameObject);
            Assert.Equal(CameraType.TopDown, CameraSettingsManager.Instance.CurrentType);
            Host.Frame();
            Assert.Equal(new Vector3(0, -1, 0), level.camera.transform.forward);
            Host.ClickUI(level.viewButton.gameObject);
            Assert.Equal(CameraType.Relative, CameraSettingsManager.Instance.CurrentType);
            Assert.Equal(RelativeCameraPosition.Front, CameraSettingsManager.Instance.CurrentPosition);
            Host.Frame();
            Assert.Equal(new Vector3(0, 2.5f, 6), level.camera.transform.position);
            Assert.Equal(new Vector3(0, -2.5f, -6) / 6.5f, level.camera.transform.forward);
            Host.ClickUI(level.viewButton.gameObject);
            Assert.Equal(RelativeCameraPosition.Behind, CameraSettingsManager.Instance.CurrentPosition);
            Assert.Equal(new[] { CameraType.TopDown, CameraType.Relative, CameraType.Relative }, toggled);

            Host.ClickUI(level.viewButton.gameObject);
            level.gameManager.RestartGame();
            Host.ClickUI(level.viewButton.gameObject);
            Assert.Equal(CameraType.TopDown, CameraSettingsManager.Instance.CurrentType);
        }

        [Fact]
        public void GpsTarget_IsSetOnlyWhenAllWaypointsAreVisited()
        {
            Level level = Level.Load();
            Host.RunFor(4.5f);

            level.DriveTo(new Vector3(0, 0, 20));
            Assert.Null(TrafficGPS.Instance.Target);
            level.DriveTo(new Vector3(20, 0, 20));

            Assert.Equal("TrafficPoint1", TrafficGPS.Instance.Target.point.name);
            Assert.Equal(new Vector3(28, 0, 22), TrafficGPS.Instance.TargetRequestedFrom);
        }

        [Fact]
        public void BestTime_ChangesOnlyOnABetterWin()
        {
            Level level = Level.Load();
            int finished = 0, restarted = 0;
            float bestWhenFinished = 0;
            level.gameManager.GameFinished += () => { finished++; bestWhenFinished = level.gameManager.CurrentScoreData.TimeBest; };
            level.gameManager.GameRestart += () => restarted++;

            Host.RunFor(4.5f);
            Host.RunFor(10f);
            level.gameManager.PenaltyTime = 2;
            level.gameManager.FinishGame(GameResult.Win);
            float best = level.gameManager.CurrentScoreData.TimeBest;
            Assert.InRange(best, 12.3f, 12.6f);
            Assert.Equal(best, bestWhenFinished);
            Assert.False(level.car.CanDrive);

            level.gameManager.RestartGame();
            Host.RunFor(4.5f);
            Host.RunFor(5f);
            level.gameManager.FinishGame(GameResult.Lose);
            Assert.Equal(best, level.gameManager.CurrentScoreData.TimeBest);

            level.gameManager.RestartGame();
            Host.RunFor(4.5f);
            Host.RunFor(15f);
            level.gameManager.FinishGame(GameResult.Win);
            Assert.Equal(best, level.gameManager.CurrentScoreData.TimeBest);

            level.gameManager.RestartGame();
            Host.RunFor(4.5f);
            Host.RunFor(6f);
            level.gameManager.FinishGame(GameResult.Win);
            Assert.InRange(level.gameManager.CurrentScoreData.TimeBest, 6.3f, 6.6f);
            Assert.Equal(4, finished);
            Assert.Equal(3, restarted);
        }
    }
}
