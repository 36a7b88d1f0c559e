using System;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Gameplay;

namespace ParkingGame.Waypoints {
    /// <summary>
    /// The level's waypoints: each is visited when the vehicle comes within visitDistance of it.
    /// </summary>
    public class WaypointManager : MonoBehaviour {

        private static WaypointManager instance;

        public static WaypointManager Instance {
            get {
                if(instance == null) {
                    instance = FindObjectOfType<WaypointManager>();
                }
                return instance;
            }
        }

        public Action allWaypointsVisited;

        public List<Transform> waypoints = new List<Transform>();
        public float visitDistance = 3f;

        private HashSet<Transform> visited = new HashSet<Transform>();
        private bool allVisited;

        void Awake() {
            instance = this;
        }

        void Start() {
            GameManager.Instance.VehicleLoaded += ResetWaypoints;
        }

        private void ResetWaypoints() {
            visited.Clear();
            allVisited = false;
        }

        void Update() {
            if(allVisited || GameManager.Instance == null || GameManager.Instance.Vehicle == null) {
                return;
            }
            Vector3 vehiclePosition = GameManager.Instance.Vehicle.transform.position;
            foreach(Transform waypoint in waypoints) {
                if(!visited.Contains(waypoint) && Vector3.Distance(waypoint.position, vehiclePosition) <= visitDistance) {
                    visited.Add(waypoint);
                }
            }
            if(waypoints.Count > 0 && visited.Count == waypoints.Count) {
                allVisited = true;
                if(allWaypointsVisited != null) {
                    allWaypointsVisited();
                }
            }
        }
    }
}
