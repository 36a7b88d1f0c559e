using UnityEngine;

namespace ParkingGame.Gameplay {
    /// <summary>
    /// The gearbox side of the car: the gear engaged (0 neutral, -1 reverse).
    /// </summary>
    [System.Serializable]
    public class Drivetrain {
        public int gear;
    }

    /// <summary>
    /// The player's vehicle; it takes the player's driving only while CanDrive.
    /// </summary>
    public class Car : MonoBehaviour {

        public Drivetrain Drivetrain = new Drivetrain();

        private bool canDrive = true;

        public bool CanDrive {
            get { return canDrive; }
            set {
                canDrive = value;
                Drivetrain.gear = value ? 1 : 0;
            }
        }
    }
}
