using DataManagement;
using CyroRex;

namespace Settings {
    /// <summary>
    /// The level being played: game mode, vehicle and level name.
    /// </summary>
    [System.Serializable]
    public class LevelSettings {
        public GameMode GameMode = GameMode.Career;
        public VehicleType VehicleType = VehicleType.Sedan;
        public string LevelName = "Level1";
    }

    /// <summary>
    /// The game's settings asset (Resources/Configuration/GameSettings); defaults when the game has none.
    /// </summary>
    public class GameSettings : ScriptableObjectSettings {

        private const string fileName = "GameSettings";

        private static GameSettings instance;

        public static GameSettings Instance {
            get {
                if(instance == null) {
                    instance = LoadSettingsResource<GameSettings>(fileName);
                    if(instance == null) {
                        instance = CreateInstance<GameSettings>();
                    }
                }
                return instance;
            }
        }

        public LevelSettings levelSettings = new LevelSettings();

        /// <summary>
        /// The game server's upload endpoint; a file's name is appended.
        /// </summary>
        public string uploadUrl = "https://game-server.example/ghosts/";
    }
}
