using System;
using System.Collections.Generic;

namespace CyroRex {
    public enum VehicleType { Sedan, SUV, Truck }

    public enum GameMode { Career, FreeRide }

    public enum GameDifficulty { Easy, Normal, Hard }

    /// <summary>
    /// One sample of a ghost: time since the recording started, position and rotation.
    /// </summary>
    [Serializable]
    public class GhostRecord {
        public float time;
        public float[] position;
        public float[] rotation;
    }

    /// <summary>
    /// A recorded ghost run.
    /// </summary>
    [Serializable]
    public class GhostRecordsTable {
        public VehicleType vehicleType;
        public List<GhostRecord> records = new List<GhostRecord>();

        public float Duration {
            get { return records.Count > 0 ? records[records.Count - 1].time : 0f; }
        }
    }
}
