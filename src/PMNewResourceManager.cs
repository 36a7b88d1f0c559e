using System.Collections.Generic;
using UnityEngine;
using PM.Utils;

/// <summary>
/// Loads More Games images from Resources and reports them by id; keeps loaded ones until released.
/// </summary>
public static class PMNewResourceManager {

    public static event AdAction<Object, string> ResourceLoadedEvent;
    public static event AdActionString FailToLoadResourceEvent;

    private static Dictionary<string, Texture2D> loaded = new Dictionary<string, Texture2D>();

    /// <summary>
    /// Loads the texture; a cached one (keepInCache) is handed out again without loading.
    /// </summary>
    public static void LoadResource(string resourceId, bool keepInCache) {
        Texture2D texture;
        if (!loaded.TryGetValue(resourceId, out texture)) {
            texture = Resources.Load(resourceId) as Texture2D;
            if (texture != null && keepInCache) {
                loaded[resourceId] = texture;
            }
        }

        if (texture == null) {
            if (PMLogger.DEBUG) {
                PMLogger.LogWarning("Resource not found: " + resourceId);
            }
            if (FailToLoadResourceEvent != null) {
                FailToLoadResourceEvent(resourceId);
            }
            return;
        }

        if (ResourceLoadedEvent != null) {
            ResourceLoadedEvent(texture, resourceId);
        }
    }

    public static void ReleaseResource(string resourceId) {
        loaded.Remove(resourceId);
    }
}
