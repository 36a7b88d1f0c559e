using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Traffic_v2 {
    /// <summary>
    /// Sides of a crossroad, counter-clockwise; light i of a crossing belongs to side i.
    /// </summary>
    public enum CrossroadSide { Bottom, Right, Top, Left }

    public enum Direction { Straight, Left, Right }

    public enum PavementConnectionType { NoConnection, Connected }

    /// <summary>
    /// A point of the traffic network.
    /// </summary>
    public class TrafficPoint : MonoBehaviour {
    }

    /// <summary>
    /// A lane group: its points, the side of a crossroad it comes in from and its lane index on that side (groupType).
    /// </summary>
    public class TrafficLineGroup : MonoBehaviour {
        public int groupId;
        public int groupType;
        public CrossroadSide incomingSide;
        public List<TrafficPoint> points = new List<TrafficPoint>();

        void Awake() {
            TrafficManager.Instance.trafficGroups[groupId] = this;
        }
    }

    /// <summary>
    /// Wraps a traffic car's route: the crossing it came to last.
    /// </summary>
    public class RouteWrapper {
        public TrafficCrossing lastCrossing;
    }

    /// <summary>
    /// Route of a Traffic_v2 car: the lane group it is on and the one it goes to next.
    /// </summary>
    public class RouteWrapperTraffic_v2 : RouteWrapper {
        private readonly List<TrafficLineGroup> route;
        internal int currentIndex;

        public RouteWrapperTraffic_v2( List<TrafficLineGroup> route ) {
            this.route = route;
        }

        public TrafficLineGroup GetCurrentGroup() {
            return currentIndex < route.Count ? route[currentIndex] : null;
        }

        public TrafficLineGroup GetNextGroup() {
            return currentIndex + 1 < route.Count ? route[currentIndex + 1] : null;
        }
    }

    /// <summary>
    /// The level's traffic: light timings, right on red, the active traffic cars and the lane groups by id.
    /// </summary>
    public class TrafficManager : MonoBehaviour {

        private static TrafficManager instance;

        public static TrafficManager Instance {
            get {
                if(instance == null) {
                    instance = FindObjectOfType<TrafficManager>();
                }
                return instance;
            }
        }

        public float greenLightTime = 10f;
        public float yellowLightTime = 2f;
        public bool allowsGoRightOnRed;

        public List<TrafficCarBehaviour> activeTrafficCars = new List<TrafficCarBehaviour>();
        public Dictionary<int, TrafficLineGroup> trafficGroups = new Dictionary<int, TrafficLineGroup>();

        /// <summary>
        /// Green, then yellow, then the red-and-yellow phase of the other line, as long as yellow.
        /// </summary>
        public float TotalLightsTimeCycle {
            get { return greenLightTime + 2 * yellowLightTime; }
        }

        void Awake() {
            instance = this;
        }
    }
}
