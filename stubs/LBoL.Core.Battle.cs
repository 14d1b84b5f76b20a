// Stand-in for the game's battle (LBoL.Core.Battle and its actions and interactions): turns,
// damage, block and shield, status effects, mana and cards. No enemy AI: the host drives enemies.
using System;
using System.Collections.Generic;
using System.Linq;
using LBoL.Base;
using LBoL.Core.Battle.BattleActions;
using LBoL.Core.Battle.Interactions;
using LBoL.Core.Cards;
using LBoL.Core.StatusEffects;
using LBoL.Core.Units;

namespace LBoL.Core.Battle {
    public sealed class BattleController {
        private readonly List<EnemyUnit> enemies = [];

        internal BattleController(GameRunController gameRun, IEnumerable<int> enemyHps) {
            GameRun = gameRun;
            Player = gameRun.Player;
            Player.Battle = this;
            DrawCardCount = gameRun.DrawCardCount;
            foreach (var hp in enemyHps) AddEnemy(hp);
        }

        public GameRunController GameRun { get; }
        public PlayerUnit Player { get; }
        public IReadOnlyList<EnemyUnit> Enemies => enemies;
        public IEnumerable<EnemyUnit> AllAliveEnemies => enemies.Where(enemy => enemy.IsAlive).ToList();
        public int DrawCardCount { get; set; }
        public ManaGroup BattleMana { get; set; }
        public List<Card> HandZone { get; } = [];
        public List<Card> DrawZone { get; } = [];
        public bool BattleShouldEnd => !Player.IsAlive || enemies.All(enemy => !enemy.IsAlive);

        public GameEvent<CardUsingEventArgs> CardUsed { get; } = new();
        public GameEvent<UnitEventArgs> EnemySpawned { get; } = new();

        /// <summary>Does the action, with the events it raises and the reactions they trigger.</summary>
        public void React(BattleAction action) => action.Execute(this);

        /// <summary>Does each action before the next one is asked for.</summary>
        internal void React(IEnumerable<BattleAction> actions) {
            foreach (var action in actions) React(action);
        }

        private EnemyUnit AddEnemy(int hp) {
            var enemy = new EnemyUnit(hp) { Battle = this };
            enemies.Add(enemy);
            return enemy;
        }

        /// <summary>An enemy joins the battle.</summary>
        public EnemyUnit Spawn(int hp) {
            var enemy = AddEnemy(hp);
            EnemySpawned.Execute(new() { Unit = enemy });
            return enemy;
        }

        private static void Raise(GameEvent<UnitEventArgs> gameEvent, Unit unit) => gameEvent.Execute(new() { Unit = unit });

        public void StartPlayerTurn() {
            Raise(Player.TurnStarting, Player);
            var drawn = DrawZone.Take(DrawCardCount).ToList();
            DrawZone.RemoveRange(0, drawn.Count);
            HandZone.AddRange(drawn);
            Raise(Player.TurnStarted, Player);
        }

        /// <summary>Ends the player's turn, then each enemy's, then the round.</summary>
        public void EndPlayerTurn() {
            Raise(Player.TurnEnded, Player);
            foreach (var enemy in AllAliveEnemies) {
                Raise(enemy.TurnStarting, enemy);
                Raise(enemy.TurnStarted, enemy);
                Raise(enemy.TurnEnded, enemy);
            }
            RoundEndDecreaseDurations();
        }

        /// <summary>
        /// Each round-end effect of a living unit that is auto-decreasing loses 1 duration and is
        /// removed at 0; one that is not becomes auto-decreasing. The effect stays in local 2.
        /// </summary>
        public void RoundEndDecreaseDurations() {
            foreach (var effect in new Unit[] { Player }.Concat(AllAliveEnemies)
                         .SelectMany(unit => unit.StatusEffects)
                         .Where(effect => effect.Config.DurationDecreaseTiming == DurationDecreaseTiming.RoundEnd).ToArray()) {
                if (!effect.IsAutoDecreasing) {
                    effect.IsAutoDecreasing = true;
                } else {
                    effect.Duration--;
                    if (effect.Duration <= 0) React(new RemoveStatusEffectAction(effect, true));
                }
            }
        }

        /// <summary>
        /// One attack (or other damage) of the given hits on each target: every hit raises the
        /// target's DamageReceiving, then block, shield and hp take it; then the source's
        /// StatisticalTotalDamageDealt carries each target's hits. The battle ends when it is decided.
        /// </summary>
        public void Damage(Unit source, IEnumerable<Unit> targets, int amount, int hits = 1, DamageType type = DamageType.Attack) {
            var statistics = new StatisticalDamageEventArgs();
            foreach (var target in targets) {
                var targetHits = new List<DamageEventArgs>();
                for (int i = 0; i < hits; i++) {
                    var args = target.DamageReceiving.Execute(new() { Source = source, Target = target, DamageInfo = new(amount, type) });
                    target.TakeDamage(args.DamageInfo.Amount);
                    targetHits.Add(args);
                }
                statistics.ArgsTable[target] = targetHits;
            }
            source.StatisticalTotalDamageDealt.Execute(statistics);
            if (BattleShouldEnd) GameRun.LeaveBattle();
        }

        public void GainBlockShield(Unit unit, int block, int shield) {
            unit.Block += block;
            unit.Shield += shield;
            unit.BlockShieldGained.Execute(new() { Unit = unit, Block = block, Shield = shield });
        }

        /// <summary>Uses a hand card, paying the mana out of BattleMana.</summary>
        public void UseCard(Card card, ManaGroup mana) {
            BattleMana -= mana;
            HandZone.Remove(card);
            CardUsed.Execute(new() { Card = card, ConsumingMana = mana });
        }
    }

    public abstract class BattleAction {
        internal abstract void Execute(BattleController battle);
    }
}

namespace LBoL.Core.Battle.BattleActions {
    public sealed class ApplyStatusEffectAction<T>(Unit target, int? level = null, int? duration = null, int? count = null,
        int? limit = null, float occupationTime = 0f, bool startAutoDecreasing = true) : BattleAction where T : StatusEffect {
        internal override void Execute(BattleController battle) {
            if (!target.IsAlive) return;
            var effect = Library.CreateStatusEffect(typeof(T), level, duration);
            effect.IsAutoDecreasing = startAutoDecreasing;
            target.AddStatusEffect(effect);
            target.StatusEffectAdded.Execute(new() { Unit = target, Effect = effect });
        }
    }

    /// <summary>Removes the effect unless a StatusEffectRemoving handler cancels it.</summary>
    public sealed class RemoveStatusEffectAction(StatusEffect effect, bool isVisible = true, float occupationTime = 0f) : BattleAction {
        internal override void Execute(BattleController battle) {
            var unit = effect.Owner;
            if (unit == null || unit.StatusEffectRemoving.Execute(new() { Unit = unit, Effect = effect }).IsCanceled) return;
            unit.RemoveStatusEffect(effect);
            unit.StatusEffectRemoved.Execute(new() { Unit = unit, Effect = effect });
        }
    }

    public sealed class GainManaAction(ManaGroup group) : BattleAction {
        internal override void Execute(BattleController battle) => battle.BattleMana += group;
    }

    /// <summary>Takes input out of the battle's mana and puts output in.</summary>
    public sealed class ConvertManaAction(ManaGroup input, ManaGroup output, bool animated = false) : BattleAction {
        internal override void Execute(BattleController battle) => battle.BattleMana = battle.BattleMana - input + output;
    }

    public enum DrawZoneTarget { Top, Bottom, Random }

    public sealed class MoveCardToDrawZoneAction(Card card, DrawZoneTarget target) : BattleAction {
        internal override void Execute(BattleController battle) {
            battle.HandZone.Remove(card);
            int count = battle.DrawZone.Count;
            battle.DrawZone.Insert(target switch {
                DrawZoneTarget.Top => 0,
                DrawZoneTarget.Bottom => count,
                _ => battle.GameRun.BattleRng.NextInt(0, count),
            }, card);
        }
    }

    /// <summary>Asks the player through the game run's interaction handler.</summary>
    public sealed class InteractionAction(Interaction interaction) : BattleAction {
        internal override void Execute(BattleController battle) =>
            (battle.GameRun.InteractionHandler ?? throw new InvalidOperationException("no interaction handler"))(interaction);
    }

    /// <summary>Sounds and animations: nothing plays here.</summary>
    public sealed class PerformAction : BattleAction {
        public static PerformAction Sfx(string name) => new();

        internal override void Execute(BattleController battle) { }
    }
}

namespace LBoL.Core.Battle.Interactions {
    public abstract class Interaction {
        public GameEntity Source { get; set; }
    }

    /// <summary>The player picks from min to max of the given hand cards into SelectedCards.</summary>
    public sealed class SelectHandInteraction(int min, int max, IEnumerable<Card> cards) : Interaction {
        public int Min => min;
        public int Max => max;
        public IReadOnlyList<Card> PendingCards { get; } = cards.ToList();
        public IReadOnlyList<Card> SelectedCards { get; set; } = [];
    }
}
