/*
 * The BepInEx entry point for the mod. Awake stores the logger and keeps the plugin's game object
 * alive and hidden across scene loads. It then registers the mod's entities with the sideloader,
 * applies every Harmony patch in the assembly, and turns on the watermark only when that optional
 * plugin is loaded. Static resource sources and localization batches are shared by all entity
 * templates for sprites and text. OnDestroy removes the Harmony patches.
 */
using ShiningExhibitsPlus.Exhibits;
using HarmonyLib;
using UnityEngine;
using BepInEx;
using BepInEx.Bootstrap;
using LBoL.Base;
using LBoL.ConfigData;
using LBoL.Core;
using LBoL.Core.Battle;
using LBoL.Core.Battle.BattleActions;
using LBoL.Core.Cards;
using LBoL.Core.StatusEffects;
using LBoL.Core.Units;
using LBoLEntitySideloader;
using LBoLEntitySideloader.Attributes;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Resource;


namespace ShiningExhibitsPlus {
    [BepInPlugin(PluginInfo.GUID, PluginInfo.Name, PluginInfo.version)]
    [BepInDependency(EntityManager.MikoGUID)]
    [BepInDependency(AddWatermark.Plugin.GUID, BepInDependency.DependencyFlags.SoftDependency)]
    [BepInProcess("LBoL.exe")]
    public class BepinexPlugin : BaseUnityPlugin {
        internal static BepInEx.Logging.ManualLogSource log;

        private static readonly Harmony harmony = PluginInfo.harmony;

        internal static TemplateSequenceTable sequenceTable = new TemplateSequenceTable();

        internal static IResourceSource embeddedSource = new EmbeddedSource(System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Every template's LoadSprite reads image files through this source.
        /// </summary>
        internal static DirectorySource directorySource = new DirectorySource(PluginInfo.GUID, "");

        /// <summary>
        /// Each batch gathers localization for one template type, using the given file prefix.
        /// </summary>
        internal static BatchLocalization exhibitLoc = new(directorySource, typeof(ExhibitTemplate), "Exhibits_");

        internal static BatchLocalization statusLoc = new(directorySource, typeof(StatusEffectTemplate), "StatusEffects_");

        private void Awake() {
            log = this.Logger;

            DontDestroyOnLoad(gameObject);
            this.gameObject.hideFlags = HideFlags.HideAndDontSave;

            EntityManager.RegisterSelf();

            harmony.PatchAll();

            // The watermark API is called only after confirming that its plugin is present.
            if (Chainloader.PluginInfos.ContainsKey(AddWatermark.Plugin.GUID)) {
                WatermarkWrapper.ActivateWatermark();
            }
        }

        private void OnDestroy() {
            if (harmony != null) {
                harmony.UnpatchSelf();
            }
        }
    }

    public static class PluginInfo {
        public const string GUID = "nornenor.lbol.mods.shiningexhibitsplus";
        public const string Name = "ShiningExhibitsPlus";
        public const string version = "0.3.6";

        public static readonly Harmony harmony = new Harmony(GUID);
    }

    class WatermarkWrapper {
        /// <summary>
        /// NoInlining keeps the reference to AddWatermark.API inside this method. The JIT therefore
        /// resolves that type only when this method runs, which Awake allows only when the plugin
        /// exists.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ActivateWatermark() => AddWatermark.API.ActivateWatermark();
    }
}
