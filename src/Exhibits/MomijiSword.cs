/*
 * Marks an enemy with a focus status when a single-target attack lands on it, and removes that
 * status from every alive enemy at the end of the owner's turn. The damage handler skips the hit
 * if another alive enemy already holds the focus. So within a turn, the first enemy marked keeps
 * collecting stacks, and other targets are ignored until the turn-end cleanup clears the mark.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LBoL.Core;
using LBoL.Core.Battle;
using LBoL.Core.Battle.BattleActions;
using LBoL.Core.StatusEffects;
using LBoL.Core.Units;
using LBoL.EntityLib.Exhibits;
using LBoLEntitySideloader.Attributes;

using ShiningExhibitsPlus.StatusEffects;
using ShiningExhibitsPlus.Utils;

namespace ShiningExhibitsPlus.Exhibits;

[EntityLogic(typeof(MomijiSwordDef))]
public sealed class MomijiSword : ShiningExhibit {
    protected override void OnEnterBattle() {
        ReactBattleEvent(Owner.TurnEnded, OnTurnEnded);
        ReactBattleEvent(Owner.StatisticalTotalDamageDealt, OnStatisticalDamageDealt);
    }

    private IEnumerable<BattleAction> OnTurnEnded(UnitEventArgs args) {
        if (Battle.BattleShouldEnd) yield break;

        // Each focused enemy's whole status is removed, not reduced by one, so every turn starts
        // with no enemy marked.
        foreach (var enemy in Battle.AllAliveEnemies)
            if (enemy.GetStatusEffect<MomijiSwordFocus>() is { } focus)
                yield return new RemoveStatusEffectAction(focus, true);
    }
    /// <summary>
    /// The stack amount is the number of attack-type entries with a positive amount, multiplied by
    /// Value1. For example, a two-hit attack where both hits deal damage, with Value1 of 1, applies
    /// 2 stacks; a hit of 0 does not count.
    /// </summary>
    private IEnumerable<BattleAction> OnStatisticalDamageDealt(StatisticalDamageEventArgs args) {
        if (Battle.BattleShouldEnd) yield break;

        // 只处理单体伤害
        if (1 != args.ArgsTable.Count) yield break;

        (var target, var argsList) = args.ArgsTable.First();

        // 除非傻瓜，不然基本上都不会主动成为目标
        if (Battle.AllAliveEnemies.Where(tgt => tgt != target).Any(e => e.HasStatusEffect<MomijiSwordFocus>())) yield break;

        // 生灵检查，来自姬海棠果的技能的判定
        if (!target.IsAlive) yield break;

        // 计数
        var count = argsList.Count(dmg => DamageType.Attack == dmg.DamageInfo.DamageType && dmg.DamageInfo.Amount > 0);
        // Zero means only non-attack or zero-amount damage reached the target, so the exhibit
        // neither flashes nor applies anything.
        if (0 >= count) yield break;

        // 触发遗物！
        NotifyActivating();
        yield return new ApplyStatusEffectAction<MomijiSwordFocus>(target, count * Value1);
    }
}
