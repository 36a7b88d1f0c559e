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
        private static WebServer server;

        /// <summary>The studio's servers, on this machine; every http(s) URL of the game goes to it.</summary>
        protected static WebServer Server
        {
            get
            {
                if (server == null)
                {
                    server = new WebServer(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-host-www-" + Guid.NewGuid().ToString("N")));
                    Environment.SetEnvironmentVariable("UNITY_WWW_REDIRECT", server.Url);
                }
                return server;
            }
        }

        protected static void Serve(string path, string content)
        {
            string file = System.IO.Path.Combine(Server.Folder, path);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            System.IO.File.WriteAllText(file, content);
        }

        protected const string ConfigPath = "configs/parking_driver.xml";

        /// <summary>Serves the remote config with these elements and starts the Plugin Manager as the game does.</summary>
        protected static void StartPluginManager(UnityEngine.RuntimePlatform platform, string configElements)
        {
            Host.SetPlatform(platform);
            if (configElements != null) Serve(ConfigPath, "<appstore>" + configElements + "</appstore>");
            PluginManager.StartPluginManager();
            Assert.True(Host.RunUntil(() => PluginManager.IsPluginManagerReady, 10));
        }

        protected TestScene()
        {
            if (System.IO.Directory.Exists(Server.Folder)) System.IO.Directory.Delete(Server.Folder, true);
            System.IO.Directory.CreateDirectory(Server.Folder);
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
