using System.Collections.Generic;
using UnityEngine;

namespace PM.Utils {
    public enum PMLogLevel { LOW, NORMAL, HIGH }

    /// <summary>
    /// Plugin Manager logging: Log and LogWarning go to the Unity log with the caller's name;
    /// the recent lines are kept for the debug Console.
    /// </summary>
    public static class PMLogger {
        public static bool DEBUG = false;

        public const int RecentLinesLimit = 100;
        public static readonly Queue<string> RecentLines = new Queue<string>();

        public static void Log(string message) {
            Log(message, PMLogLevel.NORMAL, null);
        }

        public static void Log(string message, Object context) {
            Log(message, PMLogLevel.NORMAL, context);
        }

        public static void Log(string message, PMLogLevel level, Object context) {
            string line = Format(message, level, context);
            Keep(line);
            Debug.Log(line);
        }

        public static void LogWarning(string message) {
            LogWarning(message, null);
        }

        public static void LogWarning(string message, Object context) {
            string line = Format(message, PMLogLevel.HIGH, context);
            Keep("WARNING " + line);
            Debug.LogWarning(line);
        }

        private static string Format(string message, PMLogLevel level, Object context) {
            string source = context != null ? context.GetType().Name : "PM";
            return "[" + source + "][" + level + "] " + message;
        }

        private static void Keep(string line) {
            RecentLines.Enqueue(line);
            while (RecentLines.Count > RecentLinesLimit) {
                RecentLines.Dequeue();
            }
        }
    }
}
