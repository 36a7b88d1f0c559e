using System;
using UnityEngine;
using ParkingGame.Levels;
using ParkingGame.Scoring;

namespace ParkingGame.Gameplay {
    /// <summary>
    /// The level's director: loads the level and its vehicle, starts the game when the vehicle is released,
    /// counts the time and finishes or restarts the game.
    /// </summary>
    public class GameManager : MonoBehaviour {

        private static GameManager instance;

        public static GameManager Instance {
            get {
                if(instance == null) {
                    instance = FindObjectOfType<GameManager>();
                }
                return instance;
            }
        }

        public event Action LevelLoaded;
        public event Action VehicleLoaded;
        public event Action GameStarted;
        public event Action GameFinished;
        public event Action GameRestart;

        public EndGameAnimation EndGameAnimation;

        public Car Vehicle { get; private set; }
        public LevelScoreData CurrentScoreData = new LevelScoreData();
        public GameResult GameResult { get; private set; }
        public float PenaltyTime;

        private bool started;
        private bool finished;
        private float startTime;
        private float finishedTime;

        public float ElapsedTime {
            get {
                if(finished) {
                    return finishedTime;
                }
                return started ? Time.time - startTime : 0f;
            }
        }

        public bool IsStarted {
            get { return started && !finished; }
        }

        void Awake() {
            instance = this;
        }

        void Start() {
            LoadLevel();
        }

        void Update() {
            if(!started && Vehicle != null && Vehicle.CanDrive) {
                started = true;
                startTime = Time.time;
                if(GameStarted != null) {
                    GameStarted();
                }
            }
        }

        private void LoadLevel() {
            started = false;
            finished = false;
            GameResult = GameResult.None;
            PenaltyTime = 0;

            if(LevelLoaded != null) {
                LevelLoaded();
            }

            Vehicle = FindObjectOfType<Car>();
            if(Vehicle != null && VehicleLoaded != null) {
                VehicleLoaded();
            }
        }

        public void FinishGame( GameResult result ) {
            if(finished) {
                return;
            }
            finishedTime = ElapsedTime;
            finished = true;
            GameResult = result;
            if(Vehicle != null) {
                Vehicle.CanDrive = false;
            }

            float time = finishedTime + PenaltyTime;
            if(result == GameResult.Win && (CurrentScoreData.TimeBest <= 0 || time < CurrentScoreData.TimeBest)) {
                CurrentScoreData.TimeBest = time;
            }

            if(GameFinished != null) {
                GameFinished();
            }
            if(EndGameAnimation != null) {
                EndGameAnimation.Play();
            }
        }

        public void RestartGame() {
            if(GameRestart != null) {
                GameRestart();
            }
            LoadLevel();
        }
    }
}
