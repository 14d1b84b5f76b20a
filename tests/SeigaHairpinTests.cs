/*
 * Checks that SeigaHairpin gives every enemy a lasting copy of the player's Vulnerable or Weak,
 * kept only while the player's own effect lasts. The generic base runs its test once per effect
 * type through the two subclasses, and the Weak subclass adds cases for enemy-owned effects,
 * stacking, round-end decrease and removal.
 */
using LBoL.Core.Battle;
using LBoL.Core.Battle.BattleActions;
using LBoL.Core.StatusEffects;
using LBoL.Core.Units;
using Xunit;

namespace ShiningExhibitsPlus.Tests;

public abstract class SeigaHairpinTests<T> : PluginTest where T : StatusEffect {
    protected BattleController StartBattle(bool withHairpin = true) {
        if (withHairpin) Run.GainExhibit("SeigaHairpin");
        var battle = Run.EnterBattle(30, 30);
        battle.StartPlayerTurn();
        return battle;
    }

    /// <summary>
    /// Applies through battle.React with no source unit; passing false starts the effect with
    /// auto-decrease off.
    /// </summary>
    protected static void Apply(Unit unit, int duration, bool autoDecreasing = true) =>
        unit.Battle.React(new ApplyStatusEffectAction<T>(unit, null, duration, startAutoDecreasing: autoDecreasing));

    /// <summary>
    /// A copy has zero duration, does not count down and hides its down text.
    /// </summary>
    protected static void AssertCopy(Unit enemy) {
        var copy = enemy.GetStatusEffect<T>();
        Assert.Equal((0, false, true), (copy.Duration, copy.IsAutoDecreasing, copy.ForceNotShowDownText));
    }

    [Fact]
    public void Every_enemy_gets_a_lasting_copy_until_the_players_effect_runs_out() {
        var battle = StartBattle();
        Apply(battle.Player, 2);
        // An enemy spawned after the player's effect was applied still gets a copy.
        battle.Spawn(20);
        Assert.All(battle.Enemies, AssertCopy);
        battle.EndPlayerTurn();
        Assert.All(battle.Enemies, AssertCopy);
        // The player's duration of two runs out at the second round end, and every copy goes with
        // it.
        battle.EndPlayerTurn();
        Assert.False(battle.Player.HasStatusEffect<T>());
        Assert.All(battle.Enemies, enemy => Assert.False(enemy.HasStatusEffect<T>()));
    }
}

public class SeigaHairpinVulnerableTests : SeigaHairpinTests<Vulnerable> { }

public class SeigaHairpinWeakTests : SeigaHairpinTests<Weak> {
    [Fact]
    public void An_enemys_own_effect_running_out_or_removed_becomes_a_copy_while_the_player_has_one() {
        var battle = StartBattle();
        var enemy = battle.Enemies[0];
        // The enemy's own one-round Weak expires at the first round end while the player still has
        // three, so a copy replaces it; an explicit removal likewise leaves a copy.
        Apply(enemy, 1);
        Apply(battle.Player, 3);
        battle.EndPlayerTurn();
        AssertCopy(enemy);
        battle.React(new RemoveStatusEffectAction(enemy.GetStatusEffect<Weak>()));
        AssertCopy(enemy);
    }

    [Fact]
    public void A_copy_stacked_with_a_normal_effect_shows_its_down_text_and_decreases_again() {
        var battle = StartBattle();
        var enemy = battle.Enemies[0];
        Apply(battle.Player, 3);
        // Stacking two onto the copy makes it a normal two-round effect that counts down and shows
        // its down text.
        Apply(enemy, 2);
        var weak = enemy.GetStatusEffect<Weak>();
        Assert.Equal((2, true, false), (weak.Duration, weak.IsAutoDecreasing, weak.ForceNotShowDownText));
        battle.EndPlayerTurn();
        Assert.Equal(1, weak.Duration);
    }

    [Fact]
    public void Round_end_starts_enemy_effects_decreasing_when_the_player_lacks_the_effect_or_the_hairpin() {
        // In both runs the player has no Weak, so a non-decreasing enemy Weak starts decreasing at
        // round end and expires one round later; LeaveBattle resets between runs.
        foreach (bool withHairpin in new[] { false, true }) {
            var battle = StartBattle(withHairpin);
            Apply(battle.Enemies[0], 1, autoDecreasing: false);
            battle.EndPlayerTurn();
            Assert.True(battle.Enemies[0].GetStatusEffect<Weak>().IsAutoDecreasing);
            battle.EndPlayerTurn();
            Assert.False(battle.Enemies[0].HasStatusEffect<Weak>());
            Run.LeaveBattle();
        }
    }

    [Fact]
    public void Without_the_hairpin_enemies_get_nothing_and_removing_the_players_effect_removes_only_copies() {
        var battle = StartBattle(withHairpin: false);
        Apply(battle.Player, 2);
        Assert.All(battle.Enemies, enemy => Assert.False(enemy.HasStatusEffect<Weak>()));
        Run.LeaveBattle();

        battle = StartBattle();
        // Enemy 0 keeps its own Weak after the player's is removed, while enemy 1, which held only
        // a copy, loses it.
        Apply(battle.Enemies[0], 2);
        Apply(battle.Player, 2);
        battle.React(new RemoveStatusEffectAction(battle.Player.GetStatusEffect<Weak>()));
        Assert.True(battle.Enemies[0].HasStatusEffect<Weak>());
        Assert.False(battle.Enemies[1].HasStatusEffect<Weak>());
    }
}
