/*
 * Manages ghost cars for a level. When the player's vehicle loads, it spawns a ghost prefab and
 * attaches a recorder to the vehicle; when the game ends, it saves or discards the recording. It
 * is found through a lazily searched singleton and listens to GameManager events, using the
 * end-game animation's finish and cancel events in place of GameFinished when that animation
 * exists. Recordings are written to a per-level file under persistent data and can also be
 * uploaded. Loading reads from Resources when a GhostLevelElement exists or loadGhostAssetOnStart
 * is set, and from that file otherwise.
 */
using UnityEngine;
using System.IO;
using System;
using ParkingGame.Gameplay;

namespace CyroRex {
    public class GhostManager : MonoBehaviour {

        private static GhostManager _instance = null;

        private string ghostPrefabPrefix = "Ghosts/Ghost_";

        public static GhostManager Instance {
            get {
                if(_instance == null) {
                    // The scene search runs only while the cached reference compares equal to
                    // null, so a destroyed instance causes a fresh search.
                    _instance = FindObjectOfType(typeof(GhostManager)) as GhostManager;
                }

                return _instance;
            }
        }

        private GhostRecorder currentGhostRecorder;
        private GhostPlayer _ghostCar;
        public GhostPlayer ghostCar {
            get {
                return _ghostCar;
            }
        }

        public bool recordGhost = false;
        public bool recordOnStart = false;
        public bool playOnStart = false;
        public bool saveOnGameFinish = false;
        public bool loadGhostAssetOnStart = false;
        public bool includeLvlSpecificData = true;
        public float ghostSpeed = 1f;

        public bool IsLoaded {
            get;
            private set;
        }

        /// <summary>
        /// Path to save the Documets folder
        /// </summary>
        private static string docsPath {
            get {
                return Application.persistentDataPath + "/Ghosts/";
            }
        }

        /// <summary>
        /// Name of the ghost file
        /// </summary>
        private string filename {
            get {
                if(includeLvlSpecificData) {
                    // The name joins the difficulty (always Normal here), mode, vehicle type and
                    // level name, as ghost_Normal_<mode>_<vehicle>_<level>; without level-specific
                    // data only mode and level are used, so one ghost is shared across vehicles.
                    return "ghost_" + GameDifficulty.Normal + "_" + Settings.GameSettings.Instance.levelSettings.GameMode + "_" + Settings.GameSettings.Instance.levelSettings.VehicleType + "_" + Settings.GameSettings.Instance.levelSettings.LevelName;
                } else {
                    return "ghost_" + Settings.GameSettings.Instance.levelSettings.GameMode + "_" + Settings.GameSettings.Instance.levelSettings.LevelName;
                }
            }
        }

        #region Monobehaviour
        void Awake( ) {
            GameManager.Instance.GameStarted += HandleGameStarted;
            GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;

            // Only one finish path is subscribed: the animation's finish and cancel events when an
            // animation exists, otherwise GameFinished.
            if(GameManager.Instance.EndGameAnimation != null) {
                GameManager.Instance.EndGameAnimation.AnimationFinished += HandleGameFinished;
                GameManager.Instance.EndGameAnimation.AnimationCanceled += HandleGameFinished;
            } else {
                GameManager.Instance.GameFinished += HandleGameFinished;
            }

        }

        void OnDestroy( ) {
            // Removed without any condition because Save may have added this handler to the static
            // server event.
            ServerConnect.FailedWhenConnectingWithServer -= HandleFailedWhenConnectingWithServer;
            if(GameManager.Instance) {
                GameManager.Instance.GameStarted -= HandleGameStarted;
                GameManager.Instance.GameFinished -= HandleGameFinished;
                GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
                if(GameManager.Instance.EndGameAnimation != null) {
                    GameManager.Instance.EndGameAnimation.AnimationFinished -= HandleGameFinished;
                    GameManager.Instance.EndGameAnimation.AnimationCanceled -= HandleGameFinished;
                }
            }
        }
        #endregion

        private void HandleVehicleLoaded( ) {

            GhostLevelElement ghostLevelElement = FindObjectOfType(typeof(GhostLevelElement)) as GhostLevelElement;
            GameObject ghostObj = null;

            //If the GhostLevelElement exists in the current level load the ghostAssetToLoad
            if(ghostLevelElement || loadGhostAssetOnStart) {
                // A null Resources.Load result makes Instantiate throw; the catch turns that into
                // a warning, so vehicle setup goes on without a ghost.
                try {
                    Transform parent = GameManager.Instance.Vehicle.transform;
                    if(ghostLevelElement != null) {
                        // With a level element, the ghost spawns at the prefab's own pose;
                        // otherwise it spawns at the player's vehicle position and rotation. If
                        // this first Instantiate throws, the catch also skips the fallback.
                        ghostObj = Instantiate(Resources.Load(ghostPrefabPrefix + Settings.GameSettings.Instance.levelSettings.VehicleType)) as GameObject;
                    }
                    if(ghostObj == null) {
                        ghostObj = Instantiate(Resources.Load(ghostPrefabPrefix + Settings.GameSettings.Instance.levelSettings.VehicleType), parent.position, parent.rotation) as GameObject;
                    }
                } catch(Exception ex) {
                    Debug.LogWarning("GHOST ASSET NOT FOUND!!! " + ex);
                }
            }

            // Intialize the ghost recorder
            if((ghostLevelElement != null && ghostLevelElement.recordGhostData) || recordOnStart || recordGhost) {
                // The recorder only gets attached here; recording begins in HandleGameStarted, and
                // only when recordOnStart is set.
                currentGhostRecorder = GameManager.Instance.Vehicle.gameObject.AddComponent<GhostRecorder>();
            }

            if(ghostObj != null) {
                // The earlier ghost's object is destroyed before the reference is replaced, so
                // repeated vehicle loads don't keep adding ghosts.
                if(_ghostCar) {
                    Destroy(_ghostCar.gameObject);
                }
                _ghostCar = ghostObj.GetComponentInChildren<GhostPlayer>();
                // IsLoaded is set and listeners are notified before the ghost data file is read.
                OnGhostLoaded();

                _ghostCar.LoadGhostDataFile();
                if(ghostLevelElement != null && ghostLevelElement.delayStart > 0) {
                    // A positive level delay schedules playback right away; PlayGhost ignores the
                    // request when playOnStart is set, which leaves playback to HandleGameStarted.
                    PlayGhost(ghostLevelElement.delayStart);
                }
            }

        }

        private void HandleGameFinished( ) {

            // Nothing happens unless saving is enabled and a recorder was attached when the
            // vehicle loaded.
            if(saveOnGameFinish && currentGhostRecorder) {
                ParkingGame.Scoring.LevelScoreData levelData = GameManager.Instance.CurrentScoreData;
                if(GameManager.Instance.GameResult == ParkingGame.Scoring.GameResult.Win) {
                    // On a win, the recording is kept if elapsed plus penalty time ties or beats
                    // the stored best, or if no best exists yet (TimeBest <= 0). Example: best 42
                    // against elapsed 40 plus penalty 3 gives 43, so the recording is cancelled.
                    if(levelData.TimeBest >= GameManager.Instance.ElapsedTime + GameManager.Instance.PenaltyTime || levelData.TimeBest <= 0) {
                        currentGhostRecorder.Save();
                    } else {
                        currentGhostRecorder.Cancel();
                    }
                } else {
                    // On a loss, the recording is saved only when no best time exists; otherwise
                    // it is neither saved nor cancelled.
                    if(levelData.TimeBest <= 0) {
                        currentGhostRecorder.Save();
                    }
                }
            }
        }

        private void HandleGameStarted( ) {
            if(currentGhostRecorder && recordOnStart) {
                currentGhostRecorder.Record();
            }

            if(_ghostCar && playOnStart) {
                _ghostCar.Play();
            }
        }

        public void PlayGhost() {
            PlayGhost(0f);
        }

        public void PlayGhost( float delay ) {
            // Playback is scheduled only for a stopped ghost and only while playOnStart is off, so
            // a ghost already started by game start isn't started twice. Invoke calls Play by name
            // after the delay in seconds.
            if(!playOnStart && _ghostCar && _ghostCar.state == GhostPlayer.State.Stopped) {
                _ghostCar.Invoke("Play", delay);
            }
        }

        public event Action GhostSaved;
        private void OnGhostSaved() {
            if(GhostSaved != null) {
                GhostSaved();
            }
        }

        public event Action GhostLoaded;
        private void OnGhostLoaded() {
            IsLoaded = true;
            if(GhostLoaded != null) {
                GhostLoaded();
            }
        }

        #region Save Methods

        /// <summary>
        /// Writes to docsPath + filename + extension, creating the folder first and overwriting any
        /// earlier file. The name is rebuilt from the current level settings, so Save and
        /// LoadFromFile only match under the same settings.
        /// </summary>
        public void Save( byte[] dataToSave , string fileExtension, bool saveOnServer) {
            Debug.Log(docsPath + filename + fileExtension);
            if(!Directory.Exists(docsPath)) {
                Directory.CreateDirectory(docsPath);
            }
            File.WriteAllBytes(docsPath + filename + fileExtension, dataToSave);

            if(saveOnServer) {
                // Removing the handler before adding it keeps exactly one subscription across
                // repeated saves.
                ServerConnect.FailedWhenConnectingWithServer -= HandleFailedWhenConnectingWithServer;
                ServerConnect.FailedWhenConnectingWithServer += HandleFailedWhenConnectingWithServer;
                // The upload reads the file just written. GhostSaved fires once this call returns
                // and is not tied to the failure event.
                ServerConnect.UploadFile(docsPath, filename, fileExtension, "application/bin");
            }

            //Send notification that the ghost is saved
            OnGhostSaved();

            Debug.Log("=-->FILE SAVED<--=");
        }

        private void HandleFailedWhenConnectingWithServer( string error ) {
            Debug.LogWarning("Error while uploading data " + error);
        }


        /// <summary>
        /// loads the ghost data from Resources or from the Documents folder
        /// </summary>
        /// <returns>content of the ghost file, or null if no file exists</returns>
        /// <param name="fileExtension">extension of the ghost file inside Documents directory</param>
        public byte[] LoadFromFile( string fileExtension ) {
            //The ghostToLoad has prirority over all the rest
            GhostLevelElement levelGhost = FindObjectOfType(typeof(GhostLevelElement)) as GhostLevelElement;
            // Resources take priority: when a level element exists or loadGhostAssetOnStart is
            // set, the persistent-data file is never read, and fileExtension is ignored.
            if(levelGhost != null || loadGhostAssetOnStart) {
                //Try to find a text file containing all the ghosts statistics
                TextAsset loadedAsset = (TextAsset)Resources.Load("Ghosts/GhostsFiles/" + filename);
                if(loadedAsset != null) {
                    return loadedAsset.bytes;
                } else {
                    Debug.Log("File: Ghosts/GhostsFiles/" + filename + " not exist!");
                    return null;
                }
            } else if(!File.Exists(docsPath + filename + fileExtension)) {

                Debug.Log("File: " + docsPath + filename + fileExtension + " not exist!");
                return null;
            }

            return File.ReadAllBytes(docsPath + filename + fileExtension);
        }

        #endregion

        #region Load Methods

        public void LoadGhost( VehicleType vehicleType, GhostRecordsTable recordsTable ) {
            // The current ghost is destroyed first, so this call replaces it rather than adding a
            // second one.
            DestroyCurrentGhost();

            string path = ghostPrefabPrefix + vehicleType;

            UnityEngine.Object prefab = Resources.Load(path);
            if(prefab != null) {
                GameObject ghostObject = Instantiate(prefab) as GameObject;
                // Requires a GhostPlayer somewhere under the prefab; if there is none, player is
                // null and the next call throws.
                GhostPlayer player = ghostObject.GetComponentInChildren<GhostPlayer>();

                player.LoadGhostData(recordsTable);
                _ghostCar = player;
            } else {
                Debug.LogWarning("Unable to load ghost for " + vehicleType);
            }
        }

        public void DestroyCurrentGhost() {
            if(_ghostCar != null) {

                GameObject parent;

                // When the player sits under a parent, the whole parent is destroyed, taking the
                // full prefab instance with it.
                if(_ghostCar.transform.parent != null) {
                    parent = _ghostCar.transform.parent.gameObject;
                } else {
                    parent = _ghostCar.gameObject;
                }

                Destroy(parent);
            }
        }
        #endregion

        /// <summary>
        /// Returns the recorded ghost as a GhostRecordsTable
        /// </summary>
        public GhostRecordsTable GetRecordedGhost() {
            // Null when no recorder was attached during vehicle load.
            if(currentGhostRecorder != null) {
                return currentGhostRecorder.GetGhostSavedData();
            }
            return null;
        }
    }

}
