using System.Linq;
using System.Reflection;
using ParkingGame.Traffic_v2;
using UnityEngine;
using UnityHost;
using Xunit;
using LightState = ParkingGame.Traffic_v2.TrafficCrossing.LightState;

namespace Tests
{
    public class TrafficTests : TestScene
    {
        private const int Bottom = 0, Right = 1, Top = 2, Left = 3;
        private Level level;
        private Junction junction;

        private void Build(bool alwaysGreen = false, bool rightOnRed = false)
        {
            level = Level.Load();
            junction = Junction.Build(level, new Vector3(0, 0, 200), alwaysGreen, rightOnRed);
            junction.traffic.greenLightTime = 10;
            junction.traffic.yellowLightTime = 2;
            Host.RunUntil(() => level.gameManager.IsStarted);
        }

        private float CycleTime
        {
            get { return level.gameManager.ElapsedTime + (int)typeof(TrafficCrossing).GetField("_timeOffset", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(junction.crossing); }
        }

        /// <summary>Runs until the light cycle time (elapsed time plus the crossing's offset) reaches t.</summary>
        private void RunTo(float t) { Assert.True(Host.RunUntil(() => CycleTime >= t, 3000)); Host.Frame(); }

        private bool Lit(int side, string color) { return junction.lights[side].Find(color).GetComponent<Renderer>().enabled; }

        private static bool Crossed(TrafficCarBehaviour car) { return car.Route.Count == 1; }

        [Fact]
        public void LightsCycle_LinesAlternate_RenderersFollow()
        {
            Build();
            var expected = new[] {
                (33f, new[] { LightState.Green, LightState.Red, LightState.Green, LightState.Red }),
                (39f, new[] { LightState.Yellow, LightState.Red, LightState.Yellow, LightState.Red }),
                (41f, new[] { LightState.Red, LightState.YellowAndRed, LightState.Red, LightState.YellowAndRed }),
                (47f, new[] { LightState.Red, LightState.Green, LightState.Red, LightState.Green }),
                (53f, new[] { LightState.Red, LightState.Yellow, LightState.Red, LightState.Yellow }),
                (55f, new[] { LightState.YellowAndRed, LightState.Red, LightState.YellowAndRed, LightState.Red }) };
            foreach (var (time, states) in expected)
            {
                RunTo(time);
                Assert.Equal(states, junction.crossing.lightsStates);
            }
            Assert.True(Lit(Bottom, "RED") && Lit(Bottom, "ORANGE") && !Lit(Bottom, "GREEN"));
            Assert.True(Lit(Right, "RED") && !Lit(Right, "ORANGE") && !Lit(Right, "GREEN"));
            RunTo(61f);
            Assert.True(!Lit(Bottom, "RED") && !Lit(Bottom, "ORANGE") && Lit(Bottom, "GREEN"));
            Assert.Equal(Color.red, junction.crossing.GetLightColor(Right));
        }

        [Fact]
        public void AlwaysGreen_HidesTheLights_AndNeverCycles()
        {
            Build(alwaysGreen: true);
            Assert.All(junction.lights, l => Assert.False(l.gameObject.activeSelf));
            Host.RunFor(30f, 0.1f);
            Assert.All(junction.crossing.lightsStates, s => Assert.Equal(LightState.Green, s));
        }

        [Fact]
        public void CarOnRed_WaitsInItsQueue_AndGoesWhenItsLineTurnsGreen()
        {
            Build();
            RunTo(29f);
            TrafficCarBehaviour car = junction.AddCar(Right, Left);
            Host.Frames(10);
            Assert.True(car.WaitingOnCrossroad);
            Vector3 waitingAt = car.CarPosition;

            RunTo(41f);
            Assert.Equal(waitingAt, car.CarPosition);
            RunTo(42.5f);
            Assert.False(car.WaitingOnCrossroad);
            Host.RunFor(4f);
            Assert.True(Crossed(car));
            Assert.False(car.OnCrossroad);
            Assert.Contains(car, junction.traffic.activeTrafficCars);
        }

        [Fact]
        public void RightOfWay_CarFromTheRightGoesFirst()
        {
            Build(alwaysGreen: true);
            TrafficCarBehaviour fromRight = junction.AddCar(Right, Left);
            Host.Frames(2);
            Assert.True(fromRight.OnCrossroad);
            TrafficCarBehaviour fromBottom = junction.AddCar(Bottom, Top);
            Host.Frames(2);
            Assert.True(fromBottom.WaitingOnCrossroad);
            Assert.Same(fromRight, fromBottom.waitingFor);

            Assert.True(Host.RunUntil(() => Crossed(fromRight), 600));
            Assert.False(fromBottom.WaitingOnCrossroad);
            Assert.True(fromBottom.OnCrossroad);
        }

        [Fact]
        public void RightOfWay_LeftTurnWaitsForOncomingCars()
        {
            Build();
            RunTo(29f);
            TrafficCarBehaviour oncoming = junction.AddCar(Top, Bottom, 0);
            TrafficCarBehaviour turningLeft = junction.AddCar(Bottom, Left, 1);
            Host.Frames(2);
            Assert.Equal(Direction.Left, turningLeft.CarTurnDirection);
            Assert.True(oncoming.OnCrossroad);
            Assert.True(turningLeft.WaitingOnCrossroad);
            Assert.Same(oncoming, turningLeft.waitingFor);

            Assert.True(Host.RunUntil(() => Crossed(oncoming), 600));
            Assert.True(turningLeft.OnCrossroad);
        }

        [Fact]
        public void RightOfWay_TheNextGroupTakenByACarOnTheCrossroad_Waits()
        {
            Build();
            RunTo(29f);
            TrafficCarBehaviour first = junction.AddCar(Bottom, Right, 0);
            Host.Frames(2);
            TrafficCarBehaviour second = junction.AddCar(Bottom, Right, 1);
            Host.Frames(2);
            Assert.True(first.OnCrossroad);
            Assert.True(second.WaitingOnCrossroad);

            Assert.True(Host.RunUntil(() => Crossed(first), 600));
            Assert.True(second.OnCrossroad);
        }

        [Fact]
        public void RightOnRed_ARightTurnGoesWhenFree_StraightCarsWait()
        {
            Build(rightOnRed: true);
            RunTo(29f);
            TrafficCarBehaviour right = junction.AddCar(Right, Top, 0);
            TrafficCarBehaviour straight = junction.AddCar(Right, Left, 1);
            Host.Frames(6);

            Assert.Equal(LightState.Red, junction.crossing.lightsStates[Right]);
            Assert.True(right.OnCrossroad);
            Assert.True(straight.WaitingOnCrossroad);
        }

        [Fact]
        public void RightOnRed_NotAllowed_RightTurnWaits()
        {
            Build();
            RunTo(29f);
            TrafficCarBehaviour right = junction.AddCar(Right, Top, 0);
            Host.Frames(6);
            Assert.True(right.WaitingOnCrossroad);
        }

        [Fact]
        public void QueuesClearedWithTheVehicle_AreRebuiltFromTheCarsAfterARewind()
        {
            Build();
            RunTo(29f);
            TrafficCarBehaviour near = junction.AddCar(Right, Left, 0);
            TrafficCarBehaviour far = junction.AddCar(Right, Left, 0, 6f);
            Host.RunFor(1f);
            Assert.True(near.WaitingOnCrossroad && far.WaitingOnCrossroad);

            level.gameManager.RestartGame();
            Host.RunUntil(() => level.gameManager.IsStarted);
            junction.recorder.StartRewind();
            junction.recorder.StopRewind();

            RunTo(47f);
            Assert.False(near.WaitingOnCrossroad);
            Assert.True(Host.RunUntil(() => Crossed(near) && Crossed(far), 600));
        }
    }
}
