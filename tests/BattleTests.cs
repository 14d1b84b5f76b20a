/*
 * xUnit checks of two exhibits, using the run that PluginTest provides. AliceShield turns block
 * and shield gained in the player's own turn into AliceShieldProtection, which cuts attack damage
 * until the next player turn starts. MomijiSword marks the enemy hit by a lone single-target
 * attack with MomijiSwordFocus, which adds damage until the turn ends. Each test gains the
 * exhibit, opens a battle with enemies of the given hp against the 50-hp player, then asserts on
 * hp and status effects.
 */
using LBoL.Core;
using LBoL.Core.Battle;
using ShiningExhibitsPlus.StatusEffects;
using Xunit;

namespace ShiningExhibitsPlus.Tests;

public class AliceShieldTests : PluginTest {
    [Fact]
    public void Block_and_shield_gained_in_own_turn_give_protection_until_the_next_turn() {
        var exhibit = Run.GainExhibit("AliceShield");
        var battle = Run.EnterBattle(30);
        battle.StartPlayerTurn();
        battle.GainBlockShield(battle.Player, 1, 0);
        // The description already changes after the block gain alone, before any protection
        // exists.
        Assert.Contains("[Block gained]", exhibit.Description);
        Assert.False(battle.Player.HasStatusEffect<AliceShieldProtection>());

        battle.GainBlockShield(battle.Player, 0, 1);
        // One block gain and one shield gain in the same turn give level 2.
        Assert.Equal(2, battle.Player.GetStatusEffect<AliceShieldProtection>().Level);
        battle.EndPlayerTurn();
        battle.Damage(battle.Enemies[0], [battle.Player], 7);
        // In the last test, a Reaction hit of 7 against 1 block and 1 shield leaves 45; this
        // attack leaves 47, so 2 less reached hp.
        Assert.Equal(47, battle.Player.Hp);

        battle.StartPlayerTurn();
        Assert.False(battle.Player.HasStatusEffect<AliceShieldProtection>());
        battle.Damage(battle.Enemies[0], [battle.Player], 7);
        // Protection, block and shield are all gone at the new turn, so all 7 reach hp: 47 - 7 =
        // 40.
        Assert.Equal(40, battle.Player.Hp);
    }

    [Fact]
    public void Gains_outside_own_turn_count_for_nothing() {
        Run.GainExhibit("AliceShield");
        var battle = Run.EnterBattle(30);
        // This gain comes before any player turn starts, so it is outside the player's turn.
        battle.GainBlockShield(battle.Player, 1, 1);
        battle.StartPlayerTurn();
        battle.EndPlayerTurn();
        battle.GainBlockShield(battle.Player, 1, 1);
        Assert.False(battle.Player.HasStatusEffect<AliceShieldProtection>());

        battle.StartPlayerTurn();
        // Killing the lone 30-hp enemy ends the battle, and in the fresh one the first gain again
        // comes before any turn.
        battle.Damage(battle.Player, battle.AllAliveEnemies, 30);
        battle = Run.EnterBattle(30);
        battle.GainBlockShield(battle.Player, 1, 1);
        Assert.False(battle.Player.HasStatusEffect<AliceShieldProtection>());
    }

    [Fact]
    public void One_gain_of_both_activates_and_non_attack_damage_is_not_reduced() {
        Run.GainExhibit("AliceShield");
        var battle = Run.EnterBattle(30);
        battle.StartPlayerTurn();
        battle.GainBlockShield(battle.Player, 1, 1);
        Assert.True(battle.Player.HasStatusEffect<AliceShieldProtection>());
        // A Reaction hit meets only block and shield: 7 - 1 - 1 = 5, and 50 - 5 = 45.
        battle.Damage(battle.Enemies[0], [battle.Player], 7, type: DamageType.Reaction);
        Assert.Equal(45, battle.Player.Hp);
    }
}

public class MomijiSwordTests : PluginTest {
    [Fact]
    public void Single_target_attack_focuses_one_enemy_until_the_turn_ends() {
        Run.GainExhibit("MomijiSword");
        var battle = Run.EnterBattle(30, 30);
        var (first, second) = (battle.Enemies[0], battle.Enemies[1]);
        battle.StartPlayerTurn();
        // Two hits of 3 give focus level 2 and leave the enemy at 24.
        battle.Damage(battle.Player, [first], 3, 2);
        Assert.Equal(2, first.GetStatusEffect<MomijiSwordFocus>().Level);
        battle.Damage(battle.Player, [first], 3);
        // 24 - 19 = 5, so the next 3-damage hit gained the focus level of 2.
        Assert.Equal(19, first.Hp);

        battle.Damage(battle.Player, [second], 3);
        battle.Damage(battle.Player, battle.AllAliveEnemies, 3);
        // Hitting the second enemy alone, or hitting all enemies, puts no focus on the second.
        Assert.False(second.HasStatusEffect<MomijiSwordFocus>());

        battle.EndPlayerTurn();
        Assert.False(first.HasStatusEffect<MomijiSwordFocus>());
    }

    [Fact]
    public void Killing_zero_and_non_attack_hits_give_no_focus() {
        Run.GainExhibit("MomijiSword");
        var battle = Run.EnterBattle(30, 30, 30);
        battle.StartPlayerTurn();
        // The first enemy dies to this hit, the second takes 0 and the third a Reaction hit; none
        // of the three gets focus.
        battle.Damage(battle.Player, [battle.Enemies[0]], 30);
        battle.Damage(battle.Player, [battle.Enemies[1]], 0);
        battle.Damage(battle.Player, [battle.Enemies[2]], 3, type: DamageType.Reaction);
        Assert.All(battle.Enemies, enemy => Assert.False(enemy.HasStatusEffect<MomijiSwordFocus>()));
    }
}
