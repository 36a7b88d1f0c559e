using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Levels {
    /// <summary>
    /// An element of a level: the level loader hands it its saved parameters (LoadParameters) and collects
    /// them when the level is saved (SaveParameters). The base keeps the element's position.
    /// </summary>
    public class LevelElement : MonoBehaviour {

        protected Dictionary<object, object> elementParameters;

        public void LoadParameters( Dictionary<object, object> parameters ) {
            elementParameters = parameters;
            ElementParametersLoaded();
        }

        public Dictionary<object, object> SaveParameters() {
            ElementParametersSaving();
            return elementParameters;
        }

        protected virtual void ElementParametersLoaded() {
            if(elementParameters.ContainsKey("position")) {
                float[] position = (float[])elementParameters["position"];
                transform.position = new Vector3(position[0], position[1], position[2]);
            }
        }

        protected virtual void ElementParametersSaving() {
            if(elementParameters == null) {
                elementParameters = new Dictionary<object, object>();
            }
            Vector3 position = transform.position;
            elementParameters["position"] = new float[] { position.x, position.y, position.z };
        }
    }
}
