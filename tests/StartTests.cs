/*
 * Starts and stops the plugin host directly to check entity registration, Harmony patching and the
 * optional watermark. It then checks that localized names and descriptions come with their values
 * filled in.
 */
using AddWatermark;
using Example;
using HarmonyLib;
using LBoL.ConfigData;
using LBoL.Core;
using LBoL.Core.Battle;
using LBoL.Core.StatusEffects;
using Xunit;

namespace ShiningExhibitsPlus.Tests;

public class StartTests {
    [Fact]
    public void Awake_registers_the_entities_patches_and_activates_the_watermark_only_when_present() {
        var patched = new[] {
            AccessTools.Method(typeof(StatusEffect), nameof(StatusEffect.Stack)),
            AccessTools.Method(typeof(BattleController), nameof(BattleController.RoundEndDecreaseDurations)),
        };
        var host = Host.Start(watermark: false);
        Assert.False(API.IsActive);
        // Each id must match its logic type name and config Id, have a non-empty sprite named
        // after it with .png, and have a Description text.
        foreach (var id in new[] { "AliceShield", "BrickManual", "KanakoOnbashira", "KeikiTools", "MomijiSword", "SeigaHairpin", "AliceShieldProtection", "MomijiSwordFocus" }) {
            var entry = Library.Entries[id];
            Assert.Equal(id, entry.Logic.Name);
            Assert.Equal(id, entry.Config is ExhibitConfig exhibit ? exhibit.Id : ((StatusEffectConfig)entry.Config).Id);
            Assert.Equal(id + ".png", entry.Sprite.name);
            Assert.NotEmpty(entry.Sprite.Bytes);
            Assert.NotEmpty(entry.Texts["Description"]);
        }
        foreach (var method in patched) Assert.Contains(PluginInfo.GUID, Harmony.GetPatchInfo(method).Owners);

        host.Stop();
        // GetPatchInfo can return null once a method has no patches left, so an empty owner list
        // is used instead.
        foreach (var method in patched) Assert.DoesNotContain(PluginInfo.GUID, Harmony.GetPatchInfo(method)?.Owners ?? []);

        // Starting with the watermark flag activates it, and it stays active after Stop.
        Host.Start(watermark: true).Stop();
        Assert.True(API.IsActive);
    }
}

public class TextTests : PluginTest {
    [Fact]
    public void Names_and_descriptions_come_from_the_yaml_with_values_filled() {
        var exhibit = Run.GainExhibit("KanakoOnbashira");
        Assert.Equal("Kanako's Onbashira", exhibit.Name);
        Assert.Contains("mana of 2 or more colours, gain 1 mana", exhibit.Description);

        var focus = Library.Create<StatusEffect>("MomijiSwordFocus");
        // Setting Level to 3 is what puts the number 3 into the Focus description.
        focus.Level = 3;
        Assert.Equal("Focus", focus.Name);
        Assert.Contains("is 3 higher", focus.Description);
    }
}
