using UnityEngine;
using ParkingGame.Gameplay.Controls;
using ParkingGame.Traffic_v2;

namespace ParkingGame.Gameplay.Controllers.InGame {
    /// <summary>
    /// The in-game GPS: finds traffic points of the level and keeps the target the player is led to.
    /// </summary>
    public class TrafficGPS : MonoBehaviour {

        private static TrafficGPS instance;

        public static TrafficGPS Instance {
            get {
                if(instance == null) {
                    instance = FindObjectOfType<TrafficGPS>();
                }
                return instance;
            }
        }

        public TrafficPointData Target { get; private set; }
        public Vector3 TargetRequestedFrom { get; private set; }

        void Awake() {
            instance = this;
        }

        /// <summary>
        /// The nearest traffic point of the level; the current target is skipped when excludeTarget.
        /// </summary>
        public TrafficPointData FindClosestTrafficPoints( Vector3 position, bool excludeTarget ) {
            TrafficPoint closest = null;
            float closestDistance = float.MaxValue;
            foreach(TrafficPoint point in FindObjectsOfType<TrafficPoint>()) {
                if(excludeTarget && Target != null && Target.point == point) {
                    continue;
                }
                float distance = Vector3.Distance(point.transform.position, position);
                if(distance < closestDistance) {
                    closestDistance = distance;
                    closest = point;
                }
            }
            return closest != null ? new TrafficPointData(closest) : null;
        }

        public void SetTargetPoint( TrafficPointData point, Vector3 position ) {
            Target = point;
            TargetRequestedFrom = position;
        }
    }
}
