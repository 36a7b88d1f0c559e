// The example: plays the Unity host for a game scene, on this machine. It serves the studio's remote
// config from www/ with the web-server stand-in, starts the scene and prints the game's log.
// Usage: dotnet run --project example [android|ios]
using System;
using System.IO;
using UnityEngine;
using UnityHost;

public static class Program
{
    public static void Main(string[] args)
    {
        bool ios = args.Length > 0 && args[0].ToLower() == "ios";
        using (WebServer server = new WebServer(Path.Combine(AppContext.BaseDirectory, "www")))
        {
            Environment.SetEnvironmentVariable("UNITY_WWW_REDIRECT", server.Url);
            Host.Reset();
            Host.SetPlatform(ios ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android);
            Host.SetOperatingSystem(ios ? "iPhone OS 9.3.2" : "Android OS 9 / API-28");
            PM.Utils.PMLogger.DEBUG = true;

            // The game scene holds the Plugin Manager's Tester GUI, which starts the Plugin Manager.
            PMTesterGUI testerGUI = new GameObject("PMTesterGUI").AddComponent<PMTesterGUI>();
            testerGUI.Sequence = "TL;TR;BR;";

            Host.RunUntil(() => PluginManager.IsPluginManagerReady);
            Host.Frames(5);

            PMProvidersManager providers = GameObject.Find("PMProvidersManager").GetComponent<PMProvidersManager>();
            System.Console.WriteLine("== Plugin Manager ready: " + PluginManager.IsPluginManagerReady
                + ", platform: " + Application.platform
                + ", providers initialized: " + string.Join(", ", providers.GetProviders().Keys)
                + ", Tester GUI enabled: " + testerGUI.EnableGUI);

            // The player opens the More Games window and taps the banner.
            BRANODEX.MoreGames.ValvitixMoreGamesWindowManager moreGames = Scenes.MoreGamesWindow();
            Host.RunFor(1f);
            Host.ClickUI(moreGames.banner.gameObject);
            System.Console.WriteLine("== More Games icons: " + string.Join(", ", moreGames.ShownIcons.ConvertAll(i => i.appName.text))
                + ", store opened: " + Host.OpenedUrls[Host.OpenedUrls.Count - 1]);

            // The parking level: the countdown releases the car, the player drives through the waypoints
            // (the GPS then targets the nearest traffic point) and parks: the level is won.
            Level level = Level.Load();
            level.ghosts.recordOnStart = true;
            level.ghosts.saveOnGameFinish = true;
            CyroRex.GhostLevelElement levelGhost = new GameObject("LevelGhost").AddComponent<CyroRex.GhostLevelElement>();
            levelGhost.delayStart = 4f;
            Junction junction = Junction.Build(level, new Vector3(0, 0, 200), false);
            ParkingGame.Traffic_v2.TrafficCarBehaviour[] cars = {
                junction.AddCar(0, 2), junction.AddCar(1, 3), junction.AddCar(2, 3, 1), junction.AddCar(3, 0) };
            Host.RunUntil(() => level.gameManager.IsStarted, 600);
            level.car.GetComponent<CyroRex.GhostRecorder>().uploadOnSave = true;
            Host.ClickUI(level.viewButton.gameObject);
            level.DriveTo(new Vector3(0, 0, 20));
            level.DriveTo(new Vector3(20, 0, 20));
            // Meanwhile the traffic crossing's lights cycle and its cars take turns.
            Host.RunFor(30f);
            System.Console.WriteLine("== Crossing lights: " + string.Join(", ", junction.crossing.lightsStates)
                + ", traffic cars across: " + System.Array.FindAll(cars, c => c.Route.Count == 1).Length + " of " + cars.Length);
            level.gameManager.FinishGame(ParkingGame.Scoring.GameResult.Win);
            System.Console.WriteLine("== Level won in " + level.gameManager.ElapsedTime.ToString("F2") + " s, best time "
                + level.gameManager.CurrentScoreData.TimeBest.ToString("F2") + " s, GPS target: "
                + ParkingGame.Gameplay.Controllers.InGame.TrafficGPS.Instance.Target.point.name
                + ", camera: " + ParkingGame.Cameras.CameraSettingsManager.Instance.CurrentType);
            Host.Frames(2);
            System.Console.WriteLine("== Level ghost: " + level.ghosts.ghostCar.state + " at " + level.ghosts.ghostCar.transform.position
                + ", recorded ghost: " + level.ghosts.GetRecordedGhost().records.Count + " samples, uploaded: "
                + File.Exists(Path.Combine(server.Folder, "ghosts", "ghost_Normal_Career_Sedan_Level1.ghost")));

        }
    }
}
