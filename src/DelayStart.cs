/*
 * Runs a start countdown with lights. When the vehicle loads, the car is locked and all red lights
 * and frames are switched on. Each level load restarts a coroutine that counts down from
 * timeToStart, switching off one red light per second. It then shows GO!, lights the greens and
 * lets the car drive, clearing the frames and text a second later.
 */
using UnityEngine;
using System.Collections;
using ParkingGame.Gameplay;

public class DelayStart : MonoBehaviour {
    public int timeToStart = 3;
    bool carStart = false;
    public exSpriteFont number;
    private Color greenCol = new Color(0f, 1f, 0f);
    private Color redCol = new Color(1f, 0f, 0f);

    public GameObject[] GreenLights;
    public GameObject[] RedLights;
    public GameObject[] LightFrames;
    Car car;

    private void Awake( ) {
        GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
        GameManager.Instance.LevelLoaded += HandleLevelLoaded;

        number.text = string.Empty;
    }

    private void HandleLevelLoaded( ) {
        // Stopping by name first keeps two countdowns from running when levels load close
        // together.
        StopCoroutine("WaitForStart");
        StartCoroutine("WaitForStart");
    }

    private void HandleVehicleLoaded( ) {
        // Takes the first Car found in the scene; WaitForStart unlocks this reference, so the
        // vehicle must load before the countdown ends.
        car = (Car)FindObjectOfType(typeof(Car));
        car.CanDrive = false;
        foreach (GameObject red in RedLights) {
            red.SetActive(true);
        }
        foreach (GameObject green in GreenLights) {
            green.SetActive(false);
        }
        foreach (GameObject frames in LightFrames) {
            frames.SetActive(true);

        }
    }

    private void OnDestroy( ) {
        if(GameManager.Instance) {
            GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
            GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
        }
    }
    IEnumerator WaitForStart( ) {
        number.topColor = redCol;
        number.botColor = redCol;
        yield return new WaitForSeconds(1f);
        // Red lights go off from the highest index down: with timeToStart 3, indices 2, 1 and 0 go
        // dark, so RedLights needs at least timeToStart entries.
        for (int i = timeToStart; i > 0; i--) {
            number.text = i.ToString();
            RedLights[i - 1].SetActive(false);
            yield return new WaitForSeconds(1f);
        }
        number.topColor = greenCol;
        number.botColor = greenCol;
        number.text = "GO!";
        // Fixed indices 0 to 2 require at least three green lights and three frames.
        GreenLights[0].SetActive(true);
        GreenLights[1].SetActive(true);
        GreenLights[2].SetActive(true);
        car.CanDrive = true;
        Debug.Log(car.Drivetrain.gear);
        yield return new WaitForSeconds(1f);
        LightFrames[0].SetActive(false);
        LightFrames[1].SetActive(false);
        LightFrames[2].SetActive(false);
        number.text = string.Empty;

    }
}
