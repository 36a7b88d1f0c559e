/*
 * Runs a two-phase traffic light at one crossing, switches its light renderers, and decides which
 * traffic cars may enter. An arriving car calls IsCrossroadFree, which either registers it on the
 * crossroad or puts it in a queue for its incoming side and line. When a phase turns green, or
 * when a car leaves, queued cars are checked again through CanDrive. CanDrive combines a check on
 * the outgoing group with right-of-way rules for each turn direction. Start must run before Update
 * or any car query, because it builds lightsStates and both per-side dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;
using ParkingGame.Gameplay;

namespace ParkingGame.Traffic_v2
{
	[RequireComponent(typeof(BoxCollider))]
	public class TrafficCrossing : MonoBehaviour {
		
		public enum LightState { Red, Green, Yellow, YellowAndRed }
		
		#region public
		[Space] public Vector2 connectionRange = new Vector2(10, 10);
		public float curvePointMultipler = 1;
		[HideInInspector] public Transform bottomLights;
		[HideInInspector] public Transform rightLights;
		[HideInInspector] public Transform topLights;
		[HideInInspector] public Transform leftLights;
		
		[HideInInspector] public bool allwaysGreen;
		public Color gizmoColor;
		
		public bool allowGPSPathTurnAround;
		public PavementConnectionType pavementConnectionType = PavementConnectionType.NoConnection;
		#endregion
		#region private
		/// <summary>
		/// Each outer index matches the CacheLights call order in Awake: bottom, right, top, left.
		/// UpdateLightObjects pairs lightsStates[i] with the same index.
		/// </summary>
		private List<List<Renderer>> _redLights = new List<List<Renderer>>();
		private List<List<Renderer>> _yellowLights = new List<List<Renderer>>();
		private List<List<Renderer>> _greenLights = new List<List<Renderer>>();
		
		/// <summary>
		/// Whole seconds (0 to 4) added to the game time, so crossings do not all switch together.
		/// </summary>
		private int _timeOffset;

		/// <summary>
		/// One state per side index, created in Start. Until then it is empty, and GetLightColor
		/// falls back to green.
		/// </summary>
		[HideInInspector] public List<LightState> lightsStates = new List<LightState>();

		[HideInInspector] public List<TrafficLineGroup> leftSideIncomming = new List<TrafficLineGroup>();
		[HideInInspector] public List<TrafficLineGroup> rightSideIncomming = new List<TrafficLineGroup>();
		[HideInInspector] public List<TrafficLineGroup> topSideIncomming = new List<TrafficLineGroup>();
		[HideInInspector] public List<TrafficLineGroup> bottomSideIncomming = new List<TrafficLineGroup>();
		
		[HideInInspector] public List<TrafficLineGroup> leftSideOutgoing = new List<TrafficLineGroup>();
		[HideInInspector] public List<TrafficLineGroup> rightSideOutgoing = new List<TrafficLineGroup>();
		[HideInInspector] public List<TrafficLineGroup> topSideOutgoing = new List<TrafficLineGroup>();
		[HideInInspector] public List<TrafficLineGroup> bottomSideOutgoing = new List<TrafficLineGroup>();

		[HideInInspector] public List<TrafficPoint> outgoingPoints = new List<TrafficPoint>();

		/// <summary>
		/// Fixed at four slots. It is not read anywhere in this class.
		/// </summary>
		[HideInInspector] public TrafficLineGroup[] pavementConnections = new TrafficLineGroup[4]; 

		/// <summary>
		/// The go-right-on-red check runs every third Update. _framesCount starts at a random value
		/// so crossings spread that work over different frames.
		/// </summary>
		int _framesDelay = 3, 
			_framesCount;

		/// <summary>
		/// Keyed by side, then by line index into the sorted IncommingGroups list. Index 0 of each
		/// list is the head of the queue, which is the car released first.
		/// </summary>
		private Dictionary<CrossroadSide, Dictionary<int, List<TrafficCarBehaviour>>> carQueue = new Dictionary<CrossroadSide, Dictionary<int, List<TrafficCarBehaviour>>>();
		private Dictionary<CrossroadSide, Dictionary<int, List<TrafficCarBehaviour>>> carsOnCrossroad = new Dictionary<CrossroadSide, Dictionary<int, List<TrafficCarBehaviour>>>();
		/// <summary>
		/// When _whichLine is true, side indices 0 and 2 get the current phase and 1 and 3 stay
		/// red. _notify records that a red or yellow phase happened, so only the next green
		/// releases queued cars.
		/// </summary>
		bool _notify, _whichLine = true;
		/// <summary>
		/// -1 means no phase has been applied yet, 0 is red, 1 is yellow and 2 is green. Setting it
		/// to -1 makes the next Update reapply the lights.
		/// </summary>
		int _currentMode = -1;
		#endregion

		void Awake()
		{
			// Determine random time offset
			_timeOffset = UnityEngine.Random.Range(0, 5);
			_framesCount = UnityEngine.Random.Range(0, _framesDelay);

			// Cache light objects
			CacheLights(bottomLights);
			CacheLights(rightLights);
			CacheLights(topLights);
			CacheLights(leftLights);

			// Make collider smaller
			var col = GetComponent<BoxCollider>();
			// Shrinks every axis. For example, a size of (10, 2, 10) becomes (6.5, 1.3, 6.5).
			col.size *= 0.65f;

			if (allwaysGreen)
			{
				if (bottomLights != null)
				{
					bottomLights.gameObject.SetActive(false);
				}
				if (rightLights != null)
				{
					rightLights.gameObject.SetActive(false);
				}
				if (topLights != null)
				{
					topLights.gameObject.SetActive(false);
				}
				if (leftLights != null)
				{
					leftLights.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Adds one list per color even when the transform is null, so the list index stays aligned
		/// with the side order.
		/// </summary>
		void CacheLights(Transform light)
		{
			_redLights.Add(new List<Renderer>());
			_yellowLights.Add(new List<Renderer>());
			_greenLights.Add(new List<Renderer>());

			if (light == null)
			{
				return;
			}

			// Includes inactive children. Only exact names are matched, and "ORANGE" renderers are
			// driven as the yellow lamp.
			var renderers = light.GetComponentsInChildren<Renderer>(true);
			for (int i = 0; i < renderers.Length; i++)
			{
				if (renderers[i].gameObject.name == "GREEN")
				{
					_greenLights[_greenLights.Count - 1].Add(renderers[i]);
				}
				else if (renderers[i].gameObject.name == "ORANGE")
				{
					_yellowLights[_yellowLights.Count - 1].Add(renderers[i]);
				}
				else if (renderers[i].gameObject.name == "RED")
				{
					_redLights[_redLights.Count - 1].Add(renderers[i]);
				}
			}
		}
		
		void Start () {

			// Null groups are dropped and the rest are sorted by groupType, so a line index is a
			// position in this sorted order. Every queue key and every rule in the turn checks
			// depends on that order.
			leftSideIncomming.RemoveAll(g => g == null);
			rightSideIncomming.RemoveAll(g => g == null);
			topSideIncomming.RemoveAll(g => g == null);
			bottomSideIncomming.RemoveAll(g => g == null);

			leftSideIncomming.Sort((g1, g2) => g1.groupType.CompareTo(g2.groupType));
			rightSideIncomming.Sort((g1, g2) => g1.groupType.CompareTo(g2.groupType));
			topSideIncomming.Sort((g1, g2) => g1.groupType.CompareTo(g2.groupType));
			bottomSideIncomming.Sort((g1, g2) => g1.groupType.CompareTo(g2.groupType));

			for (int i = 0; i < 4; i++) {
				lightsStates.Add(allwaysGreen ? LightState.Green : LightState.Red);
				var side = (CrossroadSide)i;
				carQueue.Add(side, new Dictionary<int, List<TrafficCarBehaviour>>());
				carsOnCrossroad.Add(side, new Dictionary<int, List<TrafficCarBehaviour>>());
				// One queue and one on-crossroad list per incoming line. A side with no incoming
				// groups gets empty dictionaries.
				for (int j = 0; j < IncommingGroups(side).Count; j++) {
					carQueue[side].Add(j, new List<TrafficCarBehaviour>());
					carsOnCrossroad[side].Add(j, new List<TrafficCarBehaviour>());
				}
			}
			GameStateRecorder.Instance.StateChanged += OnStopRewind;

			GameManager.Instance.VehicleLoaded += Clear;
		}

		public List<TrafficLineGroup> IncommingGroups(CrossroadSide side) {
			switch (side) {
				case CrossroadSide.Left:
					return leftSideIncomming;
				case CrossroadSide.Right:
					return rightSideIncomming;
				case CrossroadSide.Top:
					return topSideIncomming;
				default:
					// Any side other than Left, Right or Top falls to the bottom list.
					return bottomSideIncomming;
			}
		}

		public List<TrafficLineGroup> OutgoingGroups(CrossroadSide side) {
			switch (side) {
				case CrossroadSide.Left:
					return leftSideOutgoing;
				case CrossroadSide.Right:
					return rightSideOutgoing;
				case CrossroadSide.Top:
					return topSideOutgoing;
				default:
					return bottomSideOutgoing;
			}
		}

		/// <summary>
		/// Empties every queue and on-crossroad list but leaves the cars' own flags alone.
		/// Resetting _currentMode makes the next Update reapply the lights.
		/// </summary>
		void Clear() {
			for (int i = 0; i < 4; i++) {
				var side = (CrossroadSide)i;
				for (int j = 0; j < IncommingGroups(side).Count; j++) {
					carQueue[side][j].Clear();
					carsOnCrossroad[side][j].Clear();
				}
			}
			_currentMode = -1;
		}

		/// <summary>
		/// Acts only when the recorder enters Recording. It then rebuilds this crossing's lists
		/// from the active cars, using each car's own flags.
		/// </summary>
		void OnStopRewind(GameStateRecorder.RecorderState state) {
			if (state != GameStateRecorder.RecorderState.Recording) {
				return;
			}

			Clear();

			var cars = TrafficManager.Instance.activeTrafficCars;
			for (int i = 0; i < cars.Count; i++) {
				// Skip cars without a route or whose last crossing is another one
				if (cars[i].Route.Count == 0 || cars[i].RouteWrapper.lastCrossing != this)
					continue;

				// The first route entry gives the car's incoming group, and that group's position
				// on its side gives the line.
				var group = TrafficManager.Instance.trafficGroups[cars[i].Route[0].groupId];
				int line = IncommingGroups(group.incomingSide).IndexOf(group);
				if (line == -1 || group == null)
					continue;

				// Should again evaluate car position on crossroad
				if (cars[i].OnCrossroad) {
					carsOnCrossroad[group.incomingSide][line].Add(cars[i]);
					cars[i].WaitingOnCrossroad = false;
				}
				else if (cars[i].WaitingOnCrossroad) {
					carQueue[group.incomingSide][line].Add(cars[i]);
				}
			}
				
			for (int i = 0; i < 4; i++) {
				var side = (CrossroadSide)i;
				for (int j = 0; j < carQueue[side].Count; j++) {
					// Sorts each queue by distance from the crossing's centre, nearest first, so
					// the closest car becomes the head.
					carQueue[side][j].Sort((p, q) => Vector3.Distance(p.CarPosition, transform.position).CompareTo(Vector3.Distance(q.CarPosition, transform.position)));
				}
			}

			_currentMode = -1;
		}
		
		/// <summary>
		/// Maps a side's state to a display color. An id outside the list returns green, and
		/// YellowAndRed shows as plain red.
		/// </summary>
		public Color GetLightColor(int id) {
			if (lightsStates == null || lightsStates.Count <= id)
				return Color.green;

			switch (lightsStates[id]) {
			case LightState.Green:
				return new Color (0, 0.7f, 0);
			case LightState.Red:
				return Color.red;
			case LightState.Yellow:
				return Color.yellow;
			case LightState.YellowAndRed:
				return Color.red;
			default:
				return Color.magenta;
			}
		}
		
		void Update () {

			if (allwaysGreen) {
				return;
			}

			// For example, with greenLightTime 10 and yellowLightTime 3, t = 5 is green, t = 12 is
			// yellow and t = 14 is red. Yellow and red each require t to be strictly above its
			// bound.
			var t = (GameManager.Instance.ElapsedTime + _timeOffset) % TrafficManager.Instance.TotalLightsTimeCycle;
			
			if (t > TrafficManager.Instance.greenLightTime + TrafficManager.Instance.yellowLightTime) {	// Turn on red light
				if (_currentMode != 0) {
					_currentMode = 0;
					// The parity of the cycle count picks the pair. For example, (elapsed +
					// offset) = 30 with a cycle of 26 gives 1, which is odd, so _whichLine is
					// false and sides 1 and 3 take the phase.
					_whichLine = (int)((GameManager.Instance.ElapsedTime + _timeOffset) / TrafficManager.Instance.TotalLightsTimeCycle) % 2 == 0;
					_notify = true;
					// The pair that just had green and yellow goes red, while the other pair shows
					// yellow-and-red before its green in the next cycle.
					SetLightStates(!_whichLine, LightState.YellowAndRed);
				}
			} else if (t > TrafficManager.Instance.greenLightTime) {	// Turn on yellow light
				if (_currentMode != 1) {
					_currentMode = 1;
					_whichLine = (int)((GameManager.Instance.ElapsedTime + _timeOffset) / TrafficManager.Instance.TotalLightsTimeCycle) % 2 == 0;
					_notify = true;
					SetLightStates(_whichLine, LightState.Yellow);
				}
			} else {	// Turn on green light
				if (_currentMode != 2) {
					_currentMode = 2;
					_whichLine = (int)((GameManager.Instance.ElapsedTime + _timeOffset) / TrafficManager.Instance.TotalLightsTimeCycle) % 2 == 0;
					SetLightStates(_whichLine, LightState.Green);
					// Queued cars are released only on a real change to green, and never while
					// rewinding.
					if (_notify && GameStateRecorder.Instance.State != GameStateRecorder.RecorderState.Rewinding) {
						NotifyWaitingCars(_whichLine ? CrossroadSide.Bottom : CrossroadSide.Right);
						NotifyWaitingCars(_whichLine ? CrossroadSide.Top : CrossroadSide.Left);
					}
					_notify = false;
				}
			}
			if (GameStateRecorder.Instance.State == GameStateRecorder.RecorderState.Rewinding) {
				return;
			}
			_framesCount++;
			// Right turns on red are only offered to the sides whose lights are red in this cycle.
			if (_framesCount % _framesDelay == 0) {
				if (TrafficManager.Instance.allowsGoRightOnRed) {
					NotifyWaitingCarsGoRight(!_whichLine ? CrossroadSide.Bottom : CrossroadSide.Right);
					NotifyWaitingCarsGoRight(!_whichLine ? CrossroadSide.Top : CrossroadSide.Left);
				}
			}
		}

		/// <summary>
		/// Always writes all four entries, so it needs the four states created in Start.
		/// </summary>
		void SetLightStates(bool line, LightState color) {
			lightsStates[0] = line ? color : LightState.Red;
			lightsStates[2] = line ? color : LightState.Red;
			lightsStates[1] = !line ? color : LightState.Red;
			lightsStates[3] = !line ? color : LightState.Red;

			UpdateLightObjects();
		}

		/// <summary>
		/// A renderer is on only while its color is active. For example, YellowAndRed enables both
		/// the red and the yellow lamps of that side.
		/// </summary>
		void UpdateLightObjects() {
			for (int i = 0; i < lightsStates.Count; i++) {
				// Set red light state
				if (_redLights.Count > i) {
					bool bRed = (lightsStates[i] == LightState.Red) || (lightsStates[i] == LightState.YellowAndRed);
					for (int j = 0; j < _redLights[i].Count; j++) {
						_redLights[i][j].enabled = bRed;
					}
				}

				// Set green light state
				if (_greenLights.Count > i) {
					bool bGreen = (lightsStates[i] == LightState.Green);
					for (int j = 0; j < _greenLights[i].Count; j++) {
						_greenLights[i][j].enabled = bGreen;
					}
				}

				// Set yellow light state
				if (_yellowLights.Count > i) {
					bool bYellow = (lightsStates[i] == LightState.Yellow) || (lightsStates[i] == LightState.YellowAndRed);
					for (int j = 0; j < _yellowLights[i].Count; j++) {
						_yellowLights[i][j].enabled = bYellow;
					}
				}
			}
		}
		
		/// <summary>
		/// Returns false without queueing when the group is not an incoming group of its own side.
		/// </summary>
		public bool IsCrossroadFree(TrafficLineGroup group, TrafficCarBehaviour car) {
			if (IncommingGroups(group.incomingSide).Contains(group)) {
				int line = IncommingGroups(group.incomingSide).IndexOf(group);

				// Entry needs a green light on the car's side, the car not already queued, and
				// CanDrive with register set, which tests the car's next group. A refused car is
				// queued, and an accepted one is registered on the crossroad.
				bool result = lightsStates[(int)group.incomingSide] == LightState.Green &&
							  !carQueue[group.incomingSide][line].Contains(car) && carQueue[group.incomingSide][line].IndexOf(car) < 1 &&
							  CanDrive(car, line, group.incomingSide, true);
				if (!result) {
					AddCarToQueue(car, line, group.incomingSide);
				} else {
					AddCarToCrossRoad(car, line, group.incomingSide);
				}
				return result;
			}
			return false;
		}

		/// <summary>
		/// A car is never queued twice, and it is not queued while it is registered on the
		/// crossroad.
		/// </summary>
		void AddCarToQueue(TrafficCarBehaviour car, int line, CrossroadSide side) {
			if (!carsOnCrossroad[side][line].Contains(car) && !carQueue[side][line].Contains(car)) {
				carQueue[side][line].Add(car);
				car.WaitingOnCrossroad = true;
				car.OnCrossroad = false;
			}
		}

		void AddCarToCrossRoad(TrafficCarBehaviour car, int line, CrossroadSide side) {
			if (!carsOnCrossroad[side][line].Contains(car)) {
				carsOnCrossroad[side][line].Add(car);
				car.OnCrossroad = true;
				car.WaitingOnCrossroad = false;
			}
		}

		/// <summary>
		/// Lines are handled from the highest index down. Cars leave each queue in order from the
		/// head, and the first car that cannot go stops that line, so no car overtakes the one
		/// ahead.
		/// </summary>
		public void NotifyWaitingCars(CrossroadSide side) {
			var sideQueue = carQueue[side];
			for (int i = IncommingGroups(side).Count - 1; i >= 0; i--) {
				var lineQueue = sideQueue[i];
				for (int j = 0; j < lineQueue.Count; j++) {
					if (lightsStates[(int)side] == LightState.Green && CanDrive(lineQueue[j], i, side, false)) {
						AddCarToCrossRoad(lineQueue[j], i, side);
						lineQueue[j].NotifyIsGreenLight();
					}
					else {
						break;
					}
				}
				// Drops from the queue every car now registered on this line, including cars added
				// directly through IsCrossroadFree.
				for (int j = 0; j < carsOnCrossroad[side][i].Count; j++) {
					lineQueue.Remove(carsOnCrossroad[side][i][j]);
					carsOnCrossroad[side][i][j].WaitingOnCrossroad = false;
				}
			}
		}

		/// <summary>
		/// Only the head of each line is tested, only while that side is red, and only for cars
		/// turning right. A released car leaves the queue immediately.
		/// </summary>
		public void NotifyWaitingCarsGoRight(CrossroadSide side) {
			var sideQueue = carQueue[side];
			for (int i = IncommingGroups(side).Count - 1; i >= 0; i--) {
				var lineQueue = sideQueue[i];
				if (lineQueue.Count == 0) {
					continue;
				}
				var car = lineQueue[0];
				if (lightsStates[(int)side] == LightState.Red && car.CarTurnDirection == Direction.Right && CanDrive(car, i,  side, false)) {
					AddCarToCrossRoad(car, i, side);
					car.NotifyIsGreenLight();
					car.WaitingOnCrossroad = false;
					lineQueue.RemoveAt(0);
				}
			}
		}

		/// <summary>
		/// After a car leaves, every green side is checked again, because the space it freed may
		/// let queued cars enter.
		/// </summary>
		public void RemoveCarFromCrossRoad(TrafficCarBehaviour car) {
			if (!car.OnCrossroad)
				return;

			for (int cSide = 0; cSide < 4; cSide++) {
				for (int line = 0; line < carsOnCrossroad[(CrossroadSide)cSide].Count; line++) {
					if (carsOnCrossroad[(CrossroadSide)cSide][line].Remove(car)) {
						car.OnCrossroad = false;
						for (int light = 0; light < 4; ++light) {
							if (lightsStates[light] == LightState.Green) {
								NotifyWaitingCars((CrossroadSide) light);
							}
						}
						return;
					}
				}
			}
		}

		/// <summary>
		/// Removes the car from the first queue that holds it and clears its waiting flag. A car
		/// not flagged as waiting is ignored.
		/// </summary>
		public void RemoveCarFromWaiting(TrafficCarBehaviour car) {
			if (!car.WaitingOnCrossroad)
				return;

			for (int cSide = 0; cSide < 4; cSide++) {
				for (int line = 0; line < carQueue[(CrossroadSide)cSide].Count; line++) {
					if (carQueue[(CrossroadSide)cSide][line].Remove(car)) {
						car.WaitingOnCrossroad = false;						
						return;
					}
				}
			}
		}
		
		/// <summary>
		/// A car already registered on this line may always continue. Otherwise the sides are found
		/// relative to its own: for side 0, the opposite is 2, the left is 3 and the right is 1.
		/// </summary>
		bool CanDrive(TrafficCarBehaviour car, int line, CrossroadSide side, bool register) {
			if (car.OnCrossroad && carsOnCrossroad[side][line].Contains(car)) {
				return true;
			}
			if (!CheckIfOutgointGroupIsFree(car, line, side, register)) {
				return false;
			}

			var anotherSide = (CrossroadSide)(((int)side + 2) % 4);
			var leftSide = (CrossroadSide)(((int)side + 3) % 4);
			var rightSide = (CrossroadSide)(((int)side + 1) % 4);
			switch (car.CarTurnDirection) {
			case Direction.Left:
				return WhileTurningLeft(car, line, side, anotherSide, leftSide, rightSide);
			case Direction.Right:
				return WhileTurningRight(car, line, side, anotherSide, leftSide, rightSide);
			case Direction.Straight:
				return WhileTurningStraight(car, line, side, anotherSide, leftSide, rightSide);
			default:
				return true;
			}
		}

		/// <summary>
		/// With register set it tests the car's next group, and otherwise its current group. It
		/// refuses when any car registered on another line already has that group as its current
		/// group, and it does not scan the car's own line.
		/// </summary>
		bool CheckIfOutgointGroupIsFree(TrafficCarBehaviour car, int line, CrossroadSide side, bool register) {
			TrafficLineGroup outgoingGroup = null;
			if (register) {
				outgoingGroup = ((RouteWrapperTraffic_v2)car.RouteWrapper).GetNextGroup();
			} else {
				outgoingGroup = ((RouteWrapperTraffic_v2)car.RouteWrapper).GetCurrentGroup();
			}

			for (int cSide = 0; cSide < 4; cSide++) {
				var sideCars = carsOnCrossroad[(CrossroadSide)cSide];
				var cnt = 0;
				for (int i = 0; i < sideCars.Count; i++) {
					if (((CrossroadSide)cSide == side) && (line == i)) {
						cnt++;
						if (cnt >= 2) {
							return false;
						}
					}
					else {
						var lineCars = sideCars[i];
						for (int j = 0; j < lineCars.Count; j++) {
							var carGroup = ((RouteWrapperTraffic_v2)lineCars[j].RouteWrapper).GetCurrentGroup();
							if (carGroup != null && carGroup == outgoingGroup) {
								return false;
							}
						}
					}
				}
			}
			// waitingFor is cleared here, but the turn rule that runs next may set it again.
			car.waitingFor = null;
			return true;
		}


		/// <summary>
		/// Going straight, the car yields to any car on the crossroad from its right side. On an
		/// allwaysGreen crossing it also yields to a right-side queue head that is not turning
		/// left. It yields to opposite cars turning left and to left-side cars going straight or
		/// left.
		/// </summary>
		bool WhileTurningStraight(TrafficCarBehaviour car, int line, CrossroadSide side, CrossroadSide anotherSide, CrossroadSide leftSide, CrossroadSide rightSide) {
			for (int i = 0; i < carsOnCrossroad[rightSide].Count; i++) {
				if (carsOnCrossroad[rightSide][i].Count > 0) {
					car.waitingFor = carsOnCrossroad[rightSide][i][0];
					return false;
				}
			}
			if (allwaysGreen) {
				for (int i = 0; i < carQueue[rightSide].Count; i++) {
					if (carQueue[rightSide][i].Count > 0 && carQueue[rightSide][i][0].CarTurnDirection != Direction.Left) {
						car.waitingFor = carQueue[rightSide][i][0];
						return false;
					}
				}
			}

			for (int i = 0; i < carsOnCrossroad[anotherSide].Count; i++) {
				for (int j = 0; j < carsOnCrossroad[anotherSide][i].Count; j++) {
					if (carsOnCrossroad[anotherSide][i][j].CarTurnDirection == Direction.Left) {
						car.waitingFor = carsOnCrossroad[anotherSide][i][j];
						return false;
					}
				}
			}
			for (int i = 0; i < carsOnCrossroad[leftSide].Count; i++) {
				for (int j = 0; j < carsOnCrossroad[leftSide][i].Count; j++) {
					if (carsOnCrossroad[leftSide][i][j].CarTurnDirection == Direction.Straight || 
						carsOnCrossroad[leftSide][i][j].CarTurnDirection == Direction.Left) {
						car.waitingFor = carsOnCrossroad[leftSide][i][j];
						return false;
					}
				}
			}
			car.waitingFor = null;
			return true;
		}

		bool WhileTurningRight(TrafficCarBehaviour car, int line, CrossroadSide side, CrossroadSide anotherSide, CrossroadSide leftSide, CrossroadSide rightSide) {
			// The group's type value is used directly as a line bound in the loops below.
			var lineTypes = IncommingGroups(side)[line].groupType;
			for (int i = 0; i < carsOnCrossroad[rightSide].Count; i++) {
				if (carsOnCrossroad[rightSide][i].Count > 0) {
					car.waitingFor = carsOnCrossroad[rightSide][i][0];
					return false;
				}
			}
			// Own-side lines below that bound block the car while they hold a car going straight.
			for (int i = 0; i < lineTypes; i++) {
				for (int j = 0; j < carsOnCrossroad[side][i].Count; j++) {
					if (carsOnCrossroad[side][i][j].CarTurnDirection == Direction.Straight) {
						car.waitingFor = carsOnCrossroad[side][i][j];
						return false;
					}
				}
			}
			for (int i = 0; i <= lineTypes && i < carsOnCrossroad[anotherSide].Count; i++) {
				for (int j = 0; j < carsOnCrossroad[anotherSide][i].Count; j++) {
					if (carsOnCrossroad[anotherSide][i][j].CarTurnDirection == Direction.Left) {
						car.waitingFor = carsOnCrossroad[anotherSide][i][j];
						return false;
					}
				}
			}
			// Left-side lines up to this car's own line index block it while they hold a car going
			// straight.
			for (int i = 0; i < carsOnCrossroad[leftSide].Count && i <= line; i++) {
				for (int j = 0; j < carsOnCrossroad[leftSide][i].Count; j++) {
					if (carsOnCrossroad[leftSide][i][j].CarTurnDirection == Direction.Straight) {
						car.waitingFor = carsOnCrossroad[leftSide][i][j];
						return false;
					}
				}
			}
			car.waitingFor = null;
			return true;
		}

		bool WhileTurningLeft(TrafficCarBehaviour car, int line, CrossroadSide side, CrossroadSide anotherSide, CrossroadSide leftSide, CrossroadSide rightSide) {
			for (int i = 0; i < carsOnCrossroad[rightSide].Count; i++) {
				if (carsOnCrossroad[rightSide][i].Count > 0) {
					car.waitingFor = carsOnCrossroad[rightSide][i][0];
					return false;
				}
			}
			if (allwaysGreen) {
				for (int i = 0; i < carQueue[rightSide].Count; i++) {
					if (carQueue[rightSide][i].Count > 0 && carQueue[rightSide][i][0].CarTurnDirection != Direction.Left) {
						car.waitingFor = carQueue[rightSide][i][0];
						return false;
					}
				}
			}

			for (int i = 0; i < carsOnCrossroad[anotherSide].Count; i++) {
				for (int j = 0; j < carsOnCrossroad[anotherSide][i].Count; j++) {
					// An opposite car turning right blocks a left turn only when its line index is
					// at least this car's line.
					if (carsOnCrossroad[anotherSide][i][j].CarTurnDirection == Direction.Straight ||
						carsOnCrossroad[anotherSide][i][j].CarTurnDirection == Direction.Left ||
						(carsOnCrossroad[anotherSide][i][j].CarTurnDirection == Direction.Right && i >= line)) {
						car.waitingFor = carsOnCrossroad[anotherSide][i][j];
						return false;
					}
				}
			}

			// Opposite cars still waiting in queue also block a left turn when they go straight or
			// turn right, so oncoming traffic keeps priority.
			for (int i = 0; i < carQueue[anotherSide].Count; i++) {
				for (int j = 0; j < carQueue[anotherSide][i].Count; j++) {
					if (carQueue[anotherSide][i][j].CarTurnDirection == Direction.Straight ||
						carQueue[anotherSide][i][j].CarTurnDirection == Direction.Right) {
						car.waitingFor = carQueue[anotherSide][i][j];
						return false;
					}
				}
			}
			// A left turn also yields to left-side cars on the crossroad going straight or turning
			// left. waitingFor names the first car found to block.
			for (int i = 0; i < carsOnCrossroad[leftSide].Count; i++) {
				for (int j = 0; j < carsOnCrossroad[leftSide][i].Count; j++) {
					if (carsOnCrossroad[leftSide][i][j].CarTurnDirection == Direction.Straight ||
						carsOnCrossroad[leftSide][i][j].CarTurnDirection == Direction.Left) {
						car.waitingFor = carsOnCrossroad[leftSide][i][j];
						return false;
					}
				}
			}
			car.waitingFor = null;
			return true;
		}
	}
}
