namespace ParkingGame.Scoring {
    public enum GameResult { None, Win, Lose }

    /// <summary>
    /// The player's scores on a level; TimeBest is 0 until the level is first won.
    /// </summary>
    [System.Serializable]
    public class LevelScoreData {
        public float TimeBest;
    }
}
