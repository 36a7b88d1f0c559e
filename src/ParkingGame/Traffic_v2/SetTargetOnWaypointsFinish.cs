/*
 * Picks the traffic point nearest this object when a level loads and, once every waypoint is
 * visited, sets it as the traffic GPS target; manager events are wired in Awake and unwired in
 * OnDestroy.
 */
using ParkingGame.Gameplay.Controllers.InGame;
using ParkingGame.Gameplay.Controls;
using ParkingGame.Waypoints;
using UnityEngine;

namespace ParkingGame.Traffic_v2{
    public class SetTargetOnWaypointsFinish : MonoBehaviour
    {
        /// <summary>
        /// Stays null if TrafficGPS was missing at level load or the lookup returned null; the
        /// finish event then does nothing.
        /// </summary>
        private TrafficPointData _targetTrafficPoint;

        private void Awake()
        {
            if (Gameplay.GameManager.Instance != null)
            {
                Gameplay.GameManager.Instance.LevelLoaded += OnLevelLoaded;            
            }
            
            if (WaypointManager.Instance != null)
            {
                WaypointManager.Instance.allWaypointsVisited += OnWaypointsFinish;
            }
        }

        private void OnDestroy()
        {
            if (Gameplay.GameManager.Instance != null)
            {                
                Gameplay.GameManager.Instance.LevelLoaded -= OnLevelLoaded;
            }

            if (WaypointManager.Instance != null)
            {
                WaypointManager.Instance.allWaypointsVisited -= OnWaypointsFinish;
            }
        }

        private void OnLevelLoaded()
        {
            if(TrafficGPS.Instance != null)
            {
                // Only the first load picks a point; later loads keep it even if the object has
                // moved.
                if(_targetTrafficPoint == null)
                    _targetTrafficPoint = TrafficGPS.Instance.FindClosestTrafficPoints(this.transform.position, false);                            
            }
        }

        private void OnWaypointsFinish()
        {
            if(_targetTrafficPoint != null)
            {
                TrafficGPS.Instance.SetTargetPoint(_targetTrafficPoint, this.transform.position);
            }
        }
    }
}
