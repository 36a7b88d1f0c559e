using System;
using System.Linq;
using System.Reflection;
using UnityHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts each test on a fresh scene, as a new run of the game: the host is reset and the game's static
    /// state goes back to its initial values.
    /// </summary>
    public abstract class TestScene
    {
        protected TestScene()
        {
            Host.EchoLogs(false);
            ResetStatics(typeof(PluginManager).Assembly);
            Host.Reset();
        }

        /// <summary>The game quits and starts again on the same device (prefs and files are kept).</summary>
        protected static void RestartGame()
        {
            ResetStatics(typeof(PluginManager).Assembly);
            Host.Restart();
        }

        private static void ResetStatics(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsLiteral).ToArray();
                if (fields.Length == 0) continue;
                foreach (FieldInfo f in fields.Where(f => !f.IsInitOnly))
                {
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                }
                if (type.TypeInitializer != null && !fields.Any(f => f.IsInitOnly)) type.TypeInitializer.Invoke(null, null);
            }
        }
    }
}
