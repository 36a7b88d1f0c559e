using UnityEngine;
using ParkingGame.Gameplay;

namespace ParkingGame.Cameras {
    public enum CameraType { Relative, TopDown, Cockpit }

    public enum RelativeCameraPosition { Behind, Front, Left, Right }

    /// <summary>
    /// Keeps the camera type and relative position, places the main camera around the vehicle and turns it to the vehicle.
    /// </summary>
    public class CameraSettingsManager : MonoBehaviour {

        private static CameraSettingsManager instance;

        public static CameraSettingsManager Instance {
            get {
                if(instance == null) {
                    instance = FindObjectOfType<CameraSettingsManager>();
                }
                return instance;
            }
        }

        public CameraType CurrentType = CameraType.Relative;
        public RelativeCameraPosition CurrentPosition = RelativeCameraPosition.Behind;
        public float distance = 6f;
        public float height = 2.5f;

        void Awake() {
            instance = this;
        }

        public void ChangeCameraType( CameraType cameraType ) {
            CurrentType = cameraType;
        }

        public void SetCameraPosition( RelativeCameraPosition position ) {
            CurrentPosition = position;
        }

        public Vector3 GetOffset() {
            switch(CurrentType) {
                case CameraType.TopDown:
                    return new Vector3(0, distance * 3, 0);
                case CameraType.Cockpit:
                    return new Vector3(0, 1.2f, 0.2f);
                default:
                    switch(CurrentPosition) {
                        case RelativeCameraPosition.Front:
                            return new Vector3(0, height, distance);
                        case RelativeCameraPosition.Left:
                            return new Vector3(-distance, height, 0);
                        case RelativeCameraPosition.Right:
                            return new Vector3(distance, height, 0);
                        default:
                            return new Vector3(0, height, -distance);
                    }
            }
        }

        void Update() {
            Camera camera = Camera.main;
            if(camera == null || GameManager.Instance == null || GameManager.Instance.Vehicle == null) {
                return;
            }
            Transform vehicle = GameManager.Instance.Vehicle.transform;
            camera.transform.position = vehicle.position + vehicle.rotation * GetOffset();
            if(CurrentType == CameraType.Cockpit) {
                camera.transform.rotation = vehicle.rotation;
            } else {
                camera.transform.LookAt(vehicle.position, CurrentType == CameraType.TopDown ? vehicle.forward : vehicle.up);
            }
        }
    }
}
