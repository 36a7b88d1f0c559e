using UnityEngine;
using ParkingGame.Traffic_v2;

namespace ParkingGame.Gameplay.Controls {
    /// <summary>
    /// A traffic point found for the GPS, with its position.
    /// </summary>
    public class TrafficPointData {
        public TrafficPoint point;
        public Vector3 position;

        public TrafficPointData( TrafficPoint point ) {
            this.point = point;
            position = point.transform.position;
        }
    }
}
