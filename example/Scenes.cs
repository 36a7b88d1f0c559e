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
    public CyroRex.GhostManager ghosts;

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
        level.ghosts = director.AddComponent<CyroRex.GhostManager>();
        RegisterGhostPrefab();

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

    /// <summary>The ghost car prefab (Resources/Ghosts/Ghost_Sedan, an engine asset): a body that plays the ghost run.</summary>
    public static void RegisterGhostPrefab()
    {
        GameObject prefab = new GameObject("Ghost_Sedan");
        prefab.SetActive(false);
        GameObject body = new GameObject("Body");
        body.transform.SetParent(prefab.transform, false);
        body.AddComponent<CyroRex.GhostPlayer>();
        UnityHost.Host.RegisterPrefab("Ghosts/Ghost_Sedan", prefab);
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

/// <summary>A four-way crossing of the level with its lights and lanes, and the traffic cars driving it.</summary>
public class Junction
{
    public ParkingGame.Traffic_v2.TrafficCrossing crossing;
    public ParkingGame.Traffic_v2.TrafficManager traffic;
    public ParkingGame.Gameplay.GameStateRecorder recorder;
    public Transform[] lights = new Transform[4];
    public ParkingGame.Traffic_v2.TrafficLineGroup[,] incoming = new ParkingGame.Traffic_v2.TrafficLineGroup[4, 2];
    public ParkingGame.Traffic_v2.TrafficLineGroup[] outgoing = new ParkingGame.Traffic_v2.TrafficLineGroup[4];
    private Vector3 center;
    private int nextGroupId;

    // Direction from the center towards each side: Bottom (south), Right (east), Top (north), Left (west).
    private static readonly Vector3[] toSide = { new Vector3(0, 0, -1), new Vector3(1, 0, 0), new Vector3(0, 0, 1), new Vector3(-1, 0, 0) };

    private static Vector3 RightOf(int side) { return new Vector3(toSide[side].z, 0, -toSide[side].x) * -1; }

    private ParkingGame.Traffic_v2.TrafficLineGroup Group(Transform parent, string name, int side, int lane, params Vector3[] points)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        ParkingGame.Traffic_v2.TrafficLineGroup group = go.AddComponent<ParkingGame.Traffic_v2.TrafficLineGroup>();
        group.groupId = nextGroupId++;
        group.groupType = lane;
        group.incomingSide = (ParkingGame.Traffic_v2.CrossroadSide)side;
        foreach (Vector3 p in points)
        {
            GameObject point = new GameObject(name + "_point");
            point.transform.SetParent(go.transform, false);
            point.transform.position = p;
            group.points.Add(point.AddComponent<ParkingGame.Traffic_v2.TrafficPoint>());
        }
        return group;
    }

    /// <summary>Adds the crossing (two incoming lanes and one outgoing lane a side) at center; lights cycle unless alwaysGreen.</summary>
    public static Junction Build(Level level, Vector3 center, bool alwaysGreen, bool rightOnRed = false)
    {
        Junction j = new Junction { center = center };
        GameObject director = level.gameManager.gameObject;
        j.traffic = director.GetComponent<ParkingGame.Traffic_v2.TrafficManager>() ?? director.AddComponent<ParkingGame.Traffic_v2.TrafficManager>();
        j.traffic.allowsGoRightOnRed = rightOnRed;
        j.recorder = director.GetComponent<ParkingGame.Gameplay.GameStateRecorder>() ?? director.AddComponent<ParkingGame.Gameplay.GameStateRecorder>();

        GameObject go = new GameObject("Crossing");
        go.SetActive(false);
        go.transform.SetParent(level.root.transform, false);
        go.transform.position = center;
        j.crossing = go.AddComponent<ParkingGame.Traffic_v2.TrafficCrossing>();
        j.crossing.allwaysGreen = alwaysGreen;
        for (int side = 0; side < 4; side++)
        {
            Vector3 edge = center + toSide[side] * 8, far = center + toSide[side] * 40, right = RightOf(side);
            // Cars come in on the right-hand lanes (lane 0 outermost) and leave on the other half of the road.
            j.incoming[side, 0] = j.Group(go.transform, "In" + side + "_0", side, 0, edge + right * 3);
            j.incoming[side, 1] = j.Group(go.transform, "In" + side + "_1", side, 1, edge + right * 1);
            j.outgoing[side] = j.Group(go.transform, "Out" + side, side, 0, edge - right * 2, far - right * 2);
            j.crossing.IncommingGroups((ParkingGame.Traffic_v2.CrossroadSide)side).AddRange(new[] { j.incoming[side, 0], j.incoming[side, 1] });
            j.crossing.OutgoingGroups((ParkingGame.Traffic_v2.CrossroadSide)side).Add(j.outgoing[side]);

            GameObject lightsObject = new GameObject("Lights" + side);
            lightsObject.transform.SetParent(go.transform, false);
            foreach (string color in new[] { "RED", "ORANGE", "GREEN" })
            {
                GameObject bulb = new GameObject(color);
                bulb.transform.SetParent(lightsObject.transform, false);
                bulb.AddComponent<Renderer>();
            }
            j.lights[side] = lightsObject.transform;
        }
        j.crossing.bottomLights = j.lights[0];
        j.crossing.rightLights = j.lights[1];
        j.crossing.topLights = j.lights[2];
        j.crossing.leftLights = j.lights[3];
        go.SetActive(true);
        return j;
    }

    /// <summary>A traffic car coming from one side in a lane, dist units before its stop line, leaving through another side.</summary>
    public ParkingGame.Traffic_v2.TrafficCarBehaviour AddCar(int from, int to, int lane = 0, float dist = 0.1f)
    {
        GameObject go = new GameObject("Car" + from + to + lane + "_" + dist);
        go.SetActive(false);
        ParkingGame.Traffic_v2.TrafficLineGroup lane0 = incoming[from, lane];
        go.transform.position = lane0.points[0].transform.position + toSide[from] * dist;
        ParkingGame.Traffic_v2.TrafficCarBehaviour car = go.AddComponent<ParkingGame.Traffic_v2.TrafficCarBehaviour>();
        car.Route.Add(lane0);
        car.Route.Add(outgoing[to]);
        car.crossing = crossing;
        go.SetActive(true);
        return car;
    }
}
