using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ParkingGame.Gameplay {
    /// <summary>
    /// The game's on-screen button: a click presses it.
    /// </summary>
    public class Button : MonoBehaviour, IPointerClickHandler {

        public event Action<Button> Pressed;

        public void OnPointerClick( PointerEventData eventData ) {
            if(Pressed != null) {
                Pressed(this);
            }
        }
    }

    /// <summary>
    /// A command run by the Button on the same GameObject.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public abstract class ButtonCommand : MonoBehaviour {

        public int PressCount { get; private set; }

        protected virtual void Awake() {
            GetComponent<Button>().Pressed += HandlePressed;
        }

        protected virtual void HandlePressed( Button button ) {
            PressCount++;
        }
    }
}
