using System.Collections.Generic;
using System.Xml;
using PM.Utils;
using UnityEngine;

namespace BRANODEX.MoreGames {
    /// <summary>
    /// The More Games window: reads the app list (Resources/MoreGames/MoreGamesApps), creates an AppIcon per app
    /// from the scene's icon object and hands the banner entries to the scene's AppBanner.
    /// </summary>
    public class ValvitixMoreGamesWindowManager : MonoBehaviour {

        private const string appsListResource = "MoreGames/MoreGamesApps";

        public static ValvitixMoreGamesWindowManager Instance { get; private set; }

        public AppIcon iconTemplate;
        public Transform iconsParent;
        public AppBanner banner;
        public RectTransform canvasRectTransform;

        private List<AppIcon> shownIcons = new List<AppIcon>();

        public List<AppIcon> ShownIcons {
            get { return shownIcons; }
        }

        void Awake() {
            Instance = this;
        }

        void OnEnable() {
            List<PMMGAppInfo> icons = new List<PMMGAppInfo>();
            List<PMMGAppInfo> banners = new List<PMMGAppInfo>();
            ReadAppsList(icons, banners);

            if (iconTemplate != null) {
                iconTemplate.gameObject.SetActive(false);
                foreach (PMMGAppInfo app in icons) {
                    GameObject iconObject = Instantiate(iconTemplate.gameObject);
                    iconObject.transform.SetParent(iconsParent, false);
                    iconObject.SetActive(true);
                    shownIcons.Add(iconObject.GetComponent<AppIcon>());
                    iconObject.GetComponent<AppIcon>().SetAndLoad(app);
                }
            }

            if (banner != null) {
                banner.Set(banners, canvasRectTransform);
            }
        }

        void OnDisable() {
            if (banner != null) {
                banner.StopBannerSequence();
            }
            foreach (AppIcon icon in shownIcons) {
                Destroy(icon.gameObject);
            }
            shownIcons.Clear();
        }

        private void ReadAppsList(List<PMMGAppInfo> icons, List<PMMGAppInfo> banners) {
            TextAsset list = Resources.Load(appsListResource) as TextAsset;
            if (list == null) {
                PMLogger.LogWarning("More Games app list not found: " + appsListResource, this);
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(list.text);
            foreach (XmlElement node in doc.DocumentElement.ChildNodes) {
                PMMGAppInfo app = new PMMGAppInfo();
                app.appId = node.GetAttribute(Application.platform == RuntimePlatform.IPhonePlayer ? "appStoreId" : "appId");
                app.title = node.GetAttribute("title");
                app.iconInResources = node.GetAttribute("iconInResources");
                float.TryParse(node.GetAttribute("rating"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out app.rating);
                (node.Name == "banner" ? banners : icons).Add(app);
            }
        }

        public void AppIconLoaded(AppIcon icon) {
            if (!shownIcons.Contains(icon)) {
                shownIcons.Add(icon);
            }
            icon.SetActive(true);
        }

        public void AppIconFailed(AppIcon icon) {
            shownIcons.Remove(icon);
            Destroy(icon.gameObject);
        }
    }
}
