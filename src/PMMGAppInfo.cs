/// <summary>
/// An app of the More Games list.
/// </summary>
[System.Serializable]
public class PMMGAppInfo {
    public string appId;
    public string title;
    public string iconInResources;
    public float rating;
}
