using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Traffic_v2 {
    /// <summary>
    /// A traffic car: drives its Route (lane groups) at a fixed speed; at the end of its lane it asks the crossing
    /// to pass and waits while refused, until the crossing tells it the light is green; once across it leaves the crossing.
    /// </summary>
    public class TrafficCarBehaviour : MonoBehaviour {

        public float speed = 8f;
        public List<TrafficLineGroup> Route = new List<TrafficLineGroup>();
        public RouteWrapper RouteWrapper;
        public TrafficCrossing crossing;

        public bool OnCrossroad;
        public bool WaitingOnCrossroad;
        public TrafficCarBehaviour waitingFor;

        private int pointIndex;
        private bool crossingAsked;

        public Vector3 CarPosition {
            get { return transform.position; }
        }

        /// <summary>
        /// Turn at the coming crossing: from the side the car comes in to the side its next group leaves from.
        /// </summary>
        public Direction CarTurnDirection {
            get {
                TrafficLineGroup next = ((RouteWrapperTraffic_v2)RouteWrapper).GetNextGroup();
                if(Route.Count == 0 || next == null || crossing == null) {
                    return Direction.Straight;
                }
                for(int side = 0; side < 4; side++) {
                    if(crossing.OutgoingGroups((CrossroadSide)side).Contains(next)) {
                        int turn = (side - (int)Route[0].incomingSide + 4) % 4;
                        return turn == 1 ? Direction.Right : turn == 3 ? Direction.Left : Direction.Straight;
                    }
                }
                return Direction.Straight;
            }
        }

        void Awake() {
            RouteWrapper = new RouteWrapperTraffic_v2(Route);
        }

        void OnEnable() {
            TrafficManager.Instance.activeTrafficCars.Add(this);
        }

        void OnDisable() {
            TrafficManager.Instance.activeTrafficCars.Remove(this);
        }

        public void NotifyIsGreenLight() {
            WaitingOnCrossroad = false;
            EnterCrossing();
        }

        private void EnterCrossing() {
            ((RouteWrapperTraffic_v2)RouteWrapper).currentIndex = 1;
            pointIndex = 0;
        }

        void Update() {
            if(Route.Count == 0 || WaitingOnCrossroad) {
                return;
            }
            RouteWrapperTraffic_v2 wrapper = (RouteWrapperTraffic_v2)RouteWrapper;
            TrafficLineGroup group = wrapper.GetCurrentGroup();
            if(group == null) {
                return;
            }

            if(pointIndex >= group.points.Count) {
                // End of the incoming lane: ask the crossing.
                if(wrapper.currentIndex == 0 && crossing != null && !crossingAsked && wrapper.GetNextGroup() != null) {
                    crossingAsked = true;
                    wrapper.lastCrossing = crossing;
                    if(crossing.IsCrossroadFree(Route[0], this)) {
                        EnterCrossing();
                    }
                }
                return;
            }

            Vector3 target = group.points[pointIndex].transform.position;
            transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
            if(transform.position == target) {
                pointIndex++;
                if(wrapper.currentIndex == 1 && pointIndex == 1) {
                    LeaveCrossing(wrapper);
                }
            }
        }

        // At the first point of the next group the crossing is behind.
        private void LeaveCrossing( RouteWrapperTraffic_v2 wrapper ) {
            crossing.RemoveCarFromCrossRoad(this);
            crossing = null;
            crossingAsked = false;
            Route.RemoveAt(0);
            wrapper.currentIndex = 0;
        }
    }
}
