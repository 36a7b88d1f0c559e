using UnityEngine;
using PM.Utils;

/// <summary>
/// Receives the native web-view tag player's messages (GameObject "PMWKTagsManager") and raises them as events.
/// </summary>
public class PMWKTagsManager : MonoBehaviour {

    public event AdActionString PMWKTagsLoadSuccesEvent;
    public event AdActionString PMWKTagsLoadFailEvent;
    public event AdActionString PMWKTagsDisplayDidSucceddEvent;

    public void TagLoadSuccess(string placement) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("TagLoadSuccess: " + placement, this);
        }
        if (PMWKTagsLoadSuccesEvent != null) {
            PMWKTagsLoadSuccesEvent(placement);
        }
    }

    public void TagLoadFail(string placement) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("TagLoadFail: " + placement, this);
        }
        if (PMWKTagsLoadFailEvent != null) {
            PMWKTagsLoadFailEvent(placement);
        }
    }

    public void TagDisplaySuccess(string placement) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("TagDisplaySuccess: " + placement, this);
        }
        if (PMWKTagsDisplayDidSucceddEvent != null) {
            PMWKTagsDisplayDidSucceddEvent(placement);
        }
    }
}
