using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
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

        private static Dictionary<FieldInfo, object> initialStatics;

        // Static fields go back to the values their initializers gave them (a fresh empty collection or document
        // where the initializer created one).
        private static void ResetStatics(Assembly assembly)
        {
            if (initialStatics == null)
            {
                initialStatics = new Dictionary<FieldInfo, object>();
                foreach (Type type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                {
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = f.GetValue(null);
                    }
                }
            }
            foreach (KeyValuePair<FieldInfo, object> field in initialStatics)
            {
                object value = field.Value;
                if (value != null && !(value is string) && !(value is Delegate) && !value.GetType().IsValueType)
                {
                    value = Activator.CreateInstance(value.GetType(), true);
                }
                field.Key.SetValue(null, value);
            }
        }
    }
}
