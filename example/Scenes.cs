// The scene objects that a Unity scene or prefab would hold, built by the host (the example and the tests):
// their child layout is the one the game's scripts read.
using BRANODEX.MoreGames;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    private static GameObject Child(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>An app icon prefab: Frame (HasApp, DontHaveApp, Stars with five empty and five filled stars), Icon, Title.</summary>
    public static AppIcon AppIconTemplate(Transform parent)
    {
        GameObject root = Child(parent, "AppIcon");
        Transform frame = Child(root.transform, "Frame").transform;
        Child(frame, "HasApp");
        Child(frame, "DontHaveApp");
        Transform stars = Child(frame, "Stars").transform;
        for (int i = 0; i < 10; i++) Child(stars, (i < 5 ? "Empty" : "Filled") + i).AddComponent<Image>();
        RawImage icon = Child(root.transform, "Icon").AddComponent<RawImage>();
        icon.enabled = false;
        Text title = Child(root.transform, "Title").AddComponent<Text>();
        AppIcon appIcon = root.AddComponent<AppIcon>();
        appIcon.icon = icon;
        appIcon.appName = title;
        return appIcon;
    }

    /// <summary>The banner: a holder with a LayoutElement, the AppBanner (1000 px wide) and its image root as child 0.</summary>
    public static AppBanner Banner(Transform parent)
    {
        GameObject holder = Child(parent, "BannerHolder");
        holder.AddComponent<LayoutElement>();
        GameObject banner = Child(holder.transform, "Banner");
        ((RectTransform)banner.transform).sizeDelta = new Vector2(1000, 0);
        Child(banner.transform, "Images");
        return banner.AddComponent<AppBanner>();
    }

    /// <summary>The More Games window on a canvas, opened: it reads the app list, creates the icons and starts the banner.</summary>
    public static ValvitixMoreGamesWindowManager MoreGamesWindow()
    {
        GameObject canvas = new GameObject("Canvas");
        RectTransform canvasRect = canvas.AddComponent<RectTransform>();
        canvasRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        GameObject window = Child(canvas.transform, "MoreGamesWindow");
        window.SetActive(false);
        ValvitixMoreGamesWindowManager manager = window.AddComponent<ValvitixMoreGamesWindowManager>();
        manager.iconsParent = Child(window.transform, "Icons").transform;
        manager.iconTemplate = AppIconTemplate(manager.iconsParent);
        manager.banner = Banner(window.transform);
        manager.canvasRectTransform = canvasRect;
        window.SetActive(true);
        return manager;
    }
}

/// <summary>The objects of a parking level scene, as the level's scene holds them.</summary>
public class Level
{
    public GameObject root;
    public ParkingGame.Gameplay.GameManager gameManager;
    public ParkingGame.Gameplay.Car car;
    public DelayStart delayStart;
    public exSpriteFont countdown;
    public Camera camera;
    public ChangeCameraDistanceRealtime cameraDistance;
    public ToggleView viewButton;
    public ParkingGame.Waypoints.WaypointManager waypoints;
    public ParkingGame.Traffic_v2.SetTargetOnWaypointsFinish gpsTarget;

    private static GameObject Add(Transform parent, string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }

    private static GameObject[] Lights(Transform parent, string name)
    {
        GameObject[] lights = new GameObject[3];
        for (int i = 0; i < 3; i++) lights[i] = Add(parent, name + i, Vector3.zero);
        return lights;
    }

    /// <summary>Builds the level inactive (so that fields are set before Awake, as a scene's are), then loads it.</summary>
    public static Level Load()
    {
        Level level = new Level();
        level.root = new GameObject("Level");
        level.root.SetActive(false);
        Transform t = level.root.transform;

        GameObject director = Add(t, "GameManager", Vector3.zero);
        level.gameManager = director.AddComponent<ParkingGame.Gameplay.GameManager>();
        director.AddComponent<ParkingGame.Cameras.CameraSettingsManager>();
        director.AddComponent<ParkingGame.Gameplay.Controllers.InGame.TrafficGPS>();
        level.waypoints = director.AddComponent<ParkingGame.Waypoints.WaypointManager>();

        level.car = Add(t, "Car", Vector3.zero).AddComponent<ParkingGame.Gameplay.Car>();

        GameObject cameraObject = Add(t, "Main Camera", new Vector3(0, 2.5f, -6));
        level.camera = cameraObject.AddComponent<Camera>();
        level.camera.farClipPlane = 500;
        level.cameraDistance = cameraObject.AddComponent<ChangeCameraDistanceRealtime>();
        level.cameraDistance.MinFPSThreshold = 30;
        level.cameraDistance.MaxFPSThreshold = 50;
        level.cameraDistance.MinDistance = 100;
        level.cameraDistance.MaxDistance = 1000;
        level.cameraDistance.SpeedFactor = 10;
        level.cameraDistance.MinLODBias = 0.5f;
        level.cameraDistance.MaxLODBias = 2f;
        level.cameraDistance.BiasStep = 0.05f;
        level.cameraDistance.biasChangeEnabled = true;

        GameObject startLights = Add(t, "StartLights", Vector3.zero);
        level.delayStart = startLights.AddComponent<DelayStart>();
        level.countdown = Add(startLights.transform, "Countdown", Vector3.zero).AddComponent<exSpriteFont>();
        level.delayStart.number = level.countdown;
        level.delayStart.RedLights = Lights(startLights.transform, "Red");
        level.delayStart.GreenLights = Lights(startLights.transform, "Green");
        level.delayStart.LightFrames = Lights(startLights.transform, "Frame");

        level.viewButton = Add(t, "ViewButton", Vector3.zero).AddComponent<ToggleView>();
        level.viewButton.views = new System.Collections.Generic.List<ToggleView.ViewType> {
            new ToggleView.ViewType(ParkingGame.Cameras.CameraType.Relative, ParkingGame.Cameras.RelativeCameraPosition.Behind),
            new ToggleView.ViewType(ParkingGame.Cameras.CameraType.TopDown, ParkingGame.Cameras.RelativeCameraPosition.Behind),
            new ToggleView.ViewType(ParkingGame.Cameras.CameraType.Relative, ParkingGame.Cameras.RelativeCameraPosition.Front) };

        level.waypoints.waypoints.Add(Add(t, "Waypoint1", new Vector3(0, 0, 20)).transform);
        level.waypoints.waypoints.Add(Add(t, "Waypoint2", new Vector3(20, 0, 20)).transform);
        Add(t, "TrafficPoint1", new Vector3(30, 0, 20)).AddComponent<ParkingGame.Traffic_v2.TrafficPoint>();
        Add(t, "TrafficPoint2", new Vector3(100, 0, 0)).AddComponent<ParkingGame.Traffic_v2.TrafficPoint>();
        level.gpsTarget = Add(t, "GpsTarget", new Vector3(28, 0, 22)).AddComponent<ParkingGame.Traffic_v2.SetTargetOnWaypointsFinish>();

        level.root.SetActive(true);
        return level;
    }

    /// <summary>The player drives the car to a position (one step a frame, as a driven car moves).</summary>
    public void DriveTo(Vector3 target, float speed = 20f)
    {
        while (car.transform.position != target)
        {
            car.transform.position = Vector3.MoveTowards(car.transform.position, target, speed * UnityEngine.Time.deltaTime + 0.01f);
            UnityHost.Host.Frame();
        }
    }
}
