using System;
using UnityEngine;

namespace ParkingGame.Gameplay {
    /// <summary>
    /// The game's rewind control: records the game, or rewinds it; StateChanged reports each switch.
    /// </summary>
    public class GameStateRecorder : MonoBehaviour {

        public enum RecorderState { Recording, Rewinding }

        private static GameStateRecorder instance;

        public static GameStateRecorder Instance {
            get {
                if(instance == null) {
                    instance = FindObjectOfType<GameStateRecorder>();
                }
                return instance;
            }
        }

        public event Action<RecorderState> StateChanged;

        public RecorderState State { get; private set; }

        void Awake() {
            instance = this;
        }

        public void StartRewind() {
            SetState(RecorderState.Rewinding);
        }

        public void StopRewind() {
            SetState(RecorderState.Recording);
        }

        private void SetState( RecorderState state ) {
            if(State == state) {
                return;
            }
            State = state;
            if(StateChanged != null) {
                StateChanged(state);
            }
        }
    }
}
