/*
 * Marks a level as containing a ghost and stores its ghost settings in the element parameter
 * dictionary. Loading reads four keys back into the public fields. Saving creates the dictionary
 * when it is missing and writes the same four keys, so both methods must use identical key names.
 */
using System.Collections.Generic;
using UnityEngine;
using ParkingGame.Levels;

namespace CyroRex {
    public class GhostLevelElement : LevelElement {

        public string ghostAssetToLoad;
        public bool loadGhostFileFromResources;
        public bool recordGhostData;
        public float delayStart;

        protected override void ElementParametersLoaded() {
            base.ElementParametersLoaded();

            // The unboxing casts need the stored values to be exactly string, bool, bool and
            // float; for example, a boxed double stored under delayStart would throw here.
            ghostAssetToLoad = (string)elementParameters["ghostAssetToLoad"];
            recordGhostData = (bool)elementParameters["recordGhostData"];
            loadGhostFileFromResources = (bool)elementParameters["loadGhostFileFromResources"];
            delayStart = (float)elementParameters["delayStart"];
        }

        protected override void ElementParametersSaving() {
            base.ElementParametersSaving();

            if(elementParameters == null) {
                elementParameters = new Dictionary<object, object>();
            }

            elementParameters["ghostAssetToLoad"] = ghostAssetToLoad;
            elementParameters["recordGhostData"] = recordGhostData;
            elementParameters["loadGhostFileFromResources"] = loadGhostFileFromResources;
            elementParameters["delayStart"] = delayStart;
        }
    }
}
