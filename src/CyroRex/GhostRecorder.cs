using UnityEngine;
using DataManagement;

namespace CyroRex {
    /// <summary>
    /// Records the vehicle's position and rotation each frame; Save hands the serialized run to the GhostManager.
    /// </summary>
    public class GhostRecorder : MonoBehaviour {

        public const string FileExtension = ".ghost";

        public bool uploadOnSave = false;

        private GhostRecordsTable table;
        private bool recording;
        private float startTime;

        public void Record() {
            table = new GhostRecordsTable();
            table.vehicleType = Settings.GameSettings.Instance.levelSettings.VehicleType;
            startTime = Time.time;
            recording = true;
            Sample();
        }

        void Update() {
            if(recording) {
                Sample();
            }
        }

        private void Sample() {
            Vector3 position = transform.position;
            Quaternion rotation = transform.rotation;
            GhostRecord record = new GhostRecord();
            record.time = Time.time - startTime;
            record.position = new float[] { position.x, position.y, position.z };
            record.rotation = new float[] { rotation.x, rotation.y, rotation.z, rotation.w };
            table.records.Add(record);
        }

        public void Save() {
            if(table == null) {
                Debug.LogWarning("Nothing recorded, ghost not saved");
                return;
            }
            recording = false;
            GhostManager.Instance.Save(Serializer.Serialize(table), FileExtension, uploadOnSave);
        }

        public void Cancel() {
            recording = false;
            table = null;
        }

        public GhostRecordsTable GetGhostSavedData() {
            return table;
        }
    }
}
