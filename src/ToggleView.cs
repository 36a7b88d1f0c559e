/*
 * Cycles the camera through a configured list of views on each button press. The index resets to 0
 * when a vehicle loads, so the first press selects the second entry. Relative views also set the
 * camera position, and OnToggled receives the new camera type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Gameplay;
using ParkingGame.Cameras;
using CameraType = ParkingGame.Cameras.CameraType;

public class ToggleView : ButtonCommand {

    [Serializable]
    public struct ViewType {

        public CameraType cameraType;

        public RelativeCameraPosition cameraPosition;

        public ViewType( CameraType cameraType, RelativeCameraPosition cameraPosition ) {
            this.cameraType = cameraType;
            this.cameraPosition = cameraPosition;
        }

    }

    public Action<CameraType> OnToggled;

    public List<ViewType> views;

    int counter;

    protected override void Awake() {
        base.Awake();

        GameManager.Instance.VehicleLoaded += OnVehicleLoaded;
    }

    void OnVehicleLoaded() {
        counter = 0;
    }

    protected override void HandlePressed( Button button ) {
        base.HandlePressed(button);

        if(views.Count == 0) {
            return;
        }

        // Wraps to 0 past the end; with three views, presses select 1, 2, 0, 1 and so on.
        counter++;
        if(counter >= views.Count) {
            counter = 0;
        }

        CameraSettingsManager.Instance.ChangeCameraType(views[counter].cameraType);
        if(views[counter].cameraType == CameraType.Relative) {
            CameraSettingsManager.Instance.SetCameraPosition(views[counter].cameraPosition);
        }

        if(OnToggled != null) {
            OnToggled(views[counter].cameraType);
        }
    }

}
