using UnityEngine;
using DataManagement;

namespace CyroRex {
    /// <summary>
    /// Plays a recorded ghost run: moves its transform through the records by time, then stops.
    /// </summary>
    public class GhostPlayer : MonoBehaviour {

        public enum State { Stopped, Playing }

        public State state = State.Stopped;

        private GhostRecordsTable table;
        private float playTime;
        private int recordIndex;

        public GhostRecordsTable Table {
            get { return table; }
        }

        public void LoadGhostDataFile() {
            byte[] data = GhostManager.Instance.LoadFromFile(GhostRecorder.FileExtension);
            if(data != null) {
                LoadGhostData(Serializer.Deserialize<GhostRecordsTable>(data));
            }
        }

        public void LoadGhostData( GhostRecordsTable recordsTable ) {
            table = recordsTable;
            state = State.Stopped;
            if(table != null && table.records.Count > 0) {
                Apply(table.records[0], table.records[0], 0f);
            }
        }

        public void Play() {
            if(table == null || table.records.Count == 0) {
                Debug.LogWarning("No ghost data to play");
                return;
            }
            playTime = 0f;
            recordIndex = 0;
            state = State.Playing;
        }

        void Update() {
            if(state != State.Playing) {
                return;
            }
            playTime += Time.deltaTime * GhostManager.Instance.ghostSpeed;
            while(recordIndex < table.records.Count - 1 && table.records[recordIndex + 1].time <= playTime) {
                recordIndex++;
            }
            if(recordIndex >= table.records.Count - 1) {
                GhostRecord last = table.records[table.records.Count - 1];
                Apply(last, last, 0f);
                state = State.Stopped;
                return;
            }
            GhostRecord from = table.records[recordIndex];
            GhostRecord to = table.records[recordIndex + 1];
            Apply(from, to, (playTime - from.time) / (to.time - from.time));
        }

        private void Apply( GhostRecord from, GhostRecord to, float t ) {
            transform.position = Vector3.Lerp(ToVector(from.position), ToVector(to.position), t);
            transform.rotation = Quaternion.Lerp(ToQuaternion(from.rotation), ToQuaternion(to.rotation), t);
        }

        private static Vector3 ToVector( float[] v ) {
            return new Vector3(v[0], v[1], v[2]);
        }

        private static Quaternion ToQuaternion( float[] q ) {
            return new Quaternion(q[0], q[1], q[2], q[3]);
        }
    }
}
