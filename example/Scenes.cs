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
