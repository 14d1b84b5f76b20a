using BepInEx.Bootstrap;
using LBoL.Core;
using LBoLEntitySideloader;
using ShiningExhibitsPlus;
using UnityEngine;

namespace Example;

/// <summary>
/// The host's part, and no more: the loader's table of plug-ins, the plug-in's object (Unity runs
/// its Awake and, when destroyed, its OnDestroy) and a seeded game run.
/// </summary>
public sealed class Host {
    public GameObject PluginObject { get; }
    public GameRunController Run { get; }

    private Host(GameObject pluginObject, GameRunController run) => (PluginObject, Run) = (pluginObject, run);

    public static Host Start(bool watermark, int seed = 1) {
        Chainloader.PluginInfos.Clear();
        Chainloader.PluginInfos[EntityManager.MikoGUID] = new() { Location = typeof(EntityManager).Assembly.Location };
        if (watermark)
            Chainloader.PluginInfos[AddWatermark.Plugin.GUID] = new() { Location = typeof(AddWatermark.API).Assembly.Location };
        Chainloader.PluginInfos[PluginInfo.GUID] = new() { Location = typeof(BepinexPlugin).Assembly.Location };
        var pluginObject = new GameObject(PluginInfo.Name);
        pluginObject.AddComponent<BepinexPlugin>();
        return new Host(pluginObject, new GameRunController(seed));
    }

    /// <summary>Ends the run (and its battle) and destroys the plug-in's object.</summary>
    public void Stop() {
        if (Run.Battle != null) Run.LeaveBattle();
        Object.Destroy(PluginObject);
    }
}
