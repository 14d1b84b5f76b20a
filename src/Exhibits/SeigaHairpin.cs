/*
 * Mirrors the owner's Weak and Vulnerable onto enemies. When the owner gains either one, each
 * alive enemy lacking it receives a copy flagged as non-auto-decreasing with hidden down text, and
 * enemies that spawn later get copies of whatever the owner holds. While the owner keeps an
 * effect, enemies' removals of that effect are cancelled and the effect is frozen. Once the owner
 * loses it, the frozen copies are removed. Two Harmony patches keep this consistent: one for stack
 * merging and one for the round-end duration pass. Active only tracks whether the activation flash
 * was already shown.
 */
using System.Collections.Generic;
using System.Linq;

using HarmonyLib;

using LBoL.ConfigData;
using LBoL.Core;
using LBoL.Core.Battle;
using LBoL.Core.Battle.BattleActions;
using LBoL.Core.StatusEffects;
using LBoL.Core.Units;
using LBoL.EntityLib.Exhibits;
using LBoL.Presentation.Units;
using LBoLEntitySideloader.Attributes;
using LBoLEntitySideloader.BattleModifiers.Actions;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Resource;

namespace ShiningExhibitsPlus.Exhibits;

public sealed class SeigaHairpinDef : ExhibitTemplate {
    public override IdContainer GetId() => nameof(SeigaHairpin);
    public override ExhibitConfig MakeConfig() => new(
        Index: 0,
        Id: "",
        Order: 1,
        IsDebug: false,
        IsPooled: false,
        IsSentinel: false,
        Revealable: true,
        Appearance: LBoL.Base.AppearanceType.Anywhere,
        Owner: "",
        LosableType: LBoL.Base.ExhibitLosableType.CantLose,
        Rarity: LBoL.Base.Rarity.Shining,
        Value1: 1, Value2: null, Value3: null, Mana: null,
        BaseManaRequirement: null,
        BaseManaColor: LBoL.Base.ManaColor.Black,
        BaseManaAmount: 1,
        HasCounter: false,
        InitialCounter: null,
        Keywords: LBoL.Base.Keyword.None,
        RelativeEffects: ["Weak", "Vulnerable"],
        RelativeCards: []
    );

    public override ExhibitSprites LoadSprite() => new() {
        main = ResourceLoader.LoadSprite($"{GetId()}.png", BepinexPlugin.directorySource)
    };
    public override LocalizationOption LoadLocalization() => BepinexPlugin.exhibitLoc.AddEntity(this);
}

[EntityLogic(typeof(SeigaHairpinDef))]
public sealed class SeigaHairpin : ShiningExhibit {
    /// <summary>
    /// Only enemies alive at battle start are hooked here; OnEnemySpawned hooks later arrivals.
    /// </summary>
    protected override void OnEnterBattle() {
        ReactBattleEvent(Owner.StatusEffectAdded, OnStatusEffectAdded);
        ReactBattleEvent(Owner.StatusEffectRemoved, OnStatusEffectRemoved);
        ReactBattleEvent(Battle.EnemySpawned, OnEnemySpawned);

        foreach (var enemy in Battle.AllAliveEnemies)
            HandleBattleEvent(enemy.StatusEffectRemoving, OnEnemyStatusEffectRemoving);
    }
    /// <summary>
    /// Reset so the first activation in the next battle flashes again.
    /// </summary>
    protected override void OnLeaveBattle() => Active = false;

    /// <summary>
    /// IsAutoDecreasing false is what marks a copy as this exhibit's own, so OnStatusEffectRemoved
    /// can tell it apart when cleaning up.
    /// </summary>
    private BattleAction ApplyPhantomSE<T>(Unit target) where T : StatusEffect {
        var action = new ApplySEnoTriggers(typeof(T), target, null, 0);
        action.Args.Effect.ForceNotShowDownText = true;
        action.Args.Effect.IsAutoDecreasing = false;
        return action;
    }

    private IEnumerable<BattleAction> OnEnemySpawned(UnitEventArgs args) {
        if (Owner.HasStatusEffect<Weak>()) {
            NotifyActivating();
            yield return ApplyPhantomSE<Weak>(args.Unit);
        }
        if (Owner.HasStatusEffect<Vulnerable>()) {
            NotifyActivating();
            yield return ApplyPhantomSE<Vulnerable>(args.Unit);
        }
        
        // Hooked after the copies are applied, so the new enemy's copies are protected from
        // removal as well.
        HandleBattleEvent(args.Unit.StatusEffectRemoving, OnEnemyStatusEffectRemoving);
    }

    private IEnumerable<BattleAction> OnStatusEffectAdded(StatusEffectApplyEventArgs args) {
        if (args.Effect is Weak) {
            // The flash fires once until OnStatusEffectRemoved or OnLeaveBattle clears Active.
            if (!Active) { NotifyActivating(); Active = true; }
            // Enemies already holding Weak keep their own stack; while the owner has Weak, its
            // removal is still blocked by OnEnemyStatusEffectRemoving.
            foreach(var enemy in Battle.AllAliveEnemies.Where(enemy => !enemy.HasStatusEffect<Weak>()))
                yield return ApplyPhantomSE<Weak>(enemy);
        }

        if (args.Effect is Vulnerable) {
            if (!Active) { NotifyActivating(); Active = true; }
            foreach(var enemy in Battle.AllAliveEnemies.Where(enemy => !enemy.HasStatusEffect<Vulnerable>()))
                yield return ApplyPhantomSE<Vulnerable>(enemy);
        }
    }
    /// <summary>
    /// Only non-decreasing copies are removed. An enemy stack that merged with an ordinary
    /// auto-decreasing one keeps ticking down on its own.
    /// </summary>
    private IEnumerable<BattleAction> OnStatusEffectRemoved(StatusEffectEventArgs args) {
        if(args.Effect is Weak)
            foreach (var enemy in Battle.AllAliveEnemies) {
                var pSe = enemy.GetStatusEffect<Weak>();
                // The owner has already lost the effect at this point, so
                // OnEnemyStatusEffectRemoving lets this removal through.
                if (null != pSe && !pSe.IsAutoDecreasing) yield return new RemoveStatusEffectAction(pSe, true, 0f);
            }
        else if (args.Effect is Vulnerable)
            foreach (var enemy in Battle.AllAliveEnemies) {
                var pSe = enemy.GetStatusEffect<Vulnerable>();
                if (null != pSe && !pSe.IsAutoDecreasing) yield return new RemoveStatusEffectAction(pSe, true, 0f);
            }
        
        // Recomputed from both effects, so losing Weak while still Vulnerable keeps Active set.
        Active = Owner.HasStatusEffect<Weak>() || Owner.HasStatusEffect<Vulnerable>();
    }
    /// <summary>
    /// Runs synchronously before an enemy's effect is removed. A matching effect is frozen and its
    /// removal is cancelled instead of going through.
    /// </summary>
    private void OnEnemyStatusEffectRemoving(StatusEffectEventArgs args) {
        if (args.Effect is Weak && Owner.HasStatusEffect<Weak>()
            || args.Effect is Vulnerable && Owner.HasStatusEffect<Vulnerable>()) {
            args.Effect.ForceNotShowDownText = true;
            args.Effect.IsAutoDecreasing = false;
            // The widget text is refreshed only when the enemy has a view, so the hidden down text
            // shows at once.
            if (args.Unit.GetView<UnitView>() is var uv && uv != null)
                uv._statusWidget.FindStatusEffect(args.Effect)?.TextRefresh();
            args.CanCancel = true;
            args.CancelBy(this);
        }
    }
}

[HarmonyPatch(typeof(StatusEffect))]
internal class StatusEffect_Stack_Patch {
    [HarmonyPatch(nameof(StatusEffect.Stack), typeof(StatusEffect))]
    static void Postfix(StatusEffect __instance, StatusEffect other) {
        if (__instance is Weak || __instance is Vulnerable) {
            __instance.ForceNotShowDownText &= other.ForceNotShowDownText;
            __instance.IsAutoDecreasing |= other.IsAutoDecreasing;
        }
    }
}

[HarmonyPatch(typeof(BattleController))]
internal class BattleController_WeakVulnAutoDecrease_Patch {
    /// <summary>
    /// Returns true only for a non-player unit's effect in battle whose type the player currently
    /// holds, while the player owns this exhibit.
    /// </summary>
    static bool IsExhibitGated(StatusEffect se) {
        if (null == se.Battle || se.Owner is PlayerUnit)
            return false;

        var player = se.Battle.Player;
        if (null == player)
            return false;

        return player.HasExhibit<SeigaHairpin>() && (se is Weak && player.HasStatusEffect<Weak>() || se is Vulnerable && player.HasStatusEffect<Vulnerable>());
    }

    [HarmonyPatch(nameof(BattleController.RoundEndDecreaseDurations))]
    static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, System.Reflection.Emit.ILGenerator gen) {
        // The code is inserted right after this branch, on its fall-through path where
        // IsAutoDecreasing was false. Only non-decreasing effects are tested, and a gated one is
        // sent to the label after the setter matched below, so it is never switched to
        // auto-decreasing.
        var autoDecreasingCheck = new CodeMatch[] {
            new(System.Reflection.Emit.OpCodes.Callvirt, AccessTools.PropertyGetter(typeof(StatusEffect), nameof(StatusEffect.IsAutoDecreasing))),
            new(System.Reflection.Emit.OpCodes.Brtrue),
        };
        var autoDecreasingSet = new CodeMatch[] {
            new(System.Reflection.Emit.OpCodes.Ldloc_2),
            new(System.Reflection.Emit.OpCodes.Ldc_I4_1),
            new(System.Reflection.Emit.OpCodes.Callvirt, AccessTools.PropertySetter(typeof(StatusEffect), nameof(StatusEffect.IsAutoDecreasing))),
            new(System.Reflection.Emit.OpCodes.Br),
        };

        // The Br matched by autoDecreasingSet supplies the label that the inserted branch jumps to.
        var m = new CodeMatcher(instructions, gen)
            .MatchForward(true, autoDecreasingSet);
        var skipLabel = m.Operand;
        // This assumes local 2 holds the effect being processed, as autoDecreasingSet's setter call
        // on it shows. A gated effect then jumps past its round-end decrease.
        m.Start().MatchForward(false, autoDecreasingCheck).Advance(autoDecreasingCheck.Length)
            .Insert(
                new CodeInstruction(System.Reflection.Emit.OpCodes.Ldloc_2),
                new CodeInstruction(System.Reflection.Emit.OpCodes.Call, AccessTools.Method(typeof(BattleController_WeakVulnAutoDecrease_Patch), nameof(IsExhibitGated))),
                new CodeInstruction(System.Reflection.Emit.OpCodes.Brtrue, skipLabel));
        // If either match fails, the matcher's position and operand are invalid, and the insert
        // depends on both.
        return m.InstructionEnumeration();
    }
}
