/*
 * Holds inspector fields that pair a ghost text asset and a records table with a level, vehicle
 * and game mode; it has no behaviour of its own.
 */
using UnityEngine;

namespace CyroRex {
    [ExecuteInEditMode]
    public class GhostDataHelper : MonoBehaviour {
        public bool save = false;
        public TextAsset asset;
        public GhostRecordsTable container;
        public int level;
        public VehicleType vehicle;
        public GameMode gameMode;
    }

}
