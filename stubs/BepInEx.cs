// Stand-in for the BepInEx mod loader: the plug-in base class, its attributes and the table of
// loaded plug-ins that the host (example/ or a test) fills.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BepInEx {
    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour {
        protected BaseUnityPlugin() => Logger = new Logging.ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>()?.Name);

        public Logging.ManualLogSource Logger { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin(string GUID, string Name, string Version) : Attribute {
        public string Name { get; } = Name;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency(string DependencyGUID, BepInDependency.DependencyFlags Flags = BepInDependency.DependencyFlags.HardDependency) : Attribute {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInProcess(string ProcessName) : Attribute { }

    /// <summary>A loaded plug-in: where its DLL is.</summary>
    public sealed class PluginInfo {
        public string Location { get; set; }
    }

    namespace Bootstrap {
        public static class Chainloader {
            public static Dictionary<string, PluginInfo> PluginInfos { get; } = [];
        }
    }

    namespace Logging {
        public sealed class ManualLogSource(string sourceName) { }
    }
}
