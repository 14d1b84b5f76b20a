// Stand-in for the game's LBoL.Core: entities, events, exhibits, the game run and the library
// that the sideloader registers entities with. A plain engine: nothing is drawn or animated.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LBoL.Base;
using LBoL.ConfigData;
using LBoL.Core.Battle;
using LBoL.Core.Battle.Interactions;
using LBoL.Core.StatusEffects;
using LBoL.Core.Units;
using UnityEngine;

namespace LBoL.Core {
    public abstract class GameEntity {
        public string Id { get; internal set; }
        internal IReadOnlyDictionary<string, string> Texts { get; set; }

        public string Name => LocalizeProperty("Name", false, true);
        public string Description => GetBaseDescription();

        protected internal virtual string GetBaseDescription() => LocalizeProperty("Description", true, true);

        /// <summary>
        /// The entity's text under key, each {Property} filled from this entity (for example
        /// {Value1}). Decorating adds colours in the game; nothing is drawn here.
        /// </summary>
        protected string LocalizeProperty(string key, bool decorated = false, bool required = false) {
            if (Texts == null || !Texts.TryGetValue(key, out var text))
                return required ? throw new KeyNotFoundException($"{Id} has no text {key}") : null;
            return Regex.Replace(text, @"\{(\w+)\}", match => GetType().GetProperty(match.Groups[1].Value)?.GetValue(this)?.ToString() ?? match.Value);
        }
    }

    public class GameEventArgs {
        public bool CanCancel { get; set; }
        public bool IsCanceled { get; private set; }

        public void CancelBy(GameEntity source) => IsCanceled = CanCancel;
    }

    public class UnitEventArgs : GameEventArgs {
        public Unit Unit { get; internal set; }
    }

    public sealed class BlockShieldEventArgs : UnitEventArgs {
        public int Block { get; internal set; }
        public int Shield { get; internal set; }
    }

    public class StatusEffectEventArgs : UnitEventArgs {
        public StatusEffect Effect { get; internal set; }
    }

    public sealed class StatusEffectApplyEventArgs : StatusEffectEventArgs { }

    public sealed class CardUsingEventArgs : GameEventArgs {
        public Cards.Card Card { get; internal set; }
        public ManaGroup ConsumingMana { get; internal set; }
    }

    public sealed class DamageEventArgs : GameEventArgs {
        public Unit Source { get; internal set; }
        public Unit Target { get; internal set; }
        public DamageInfo DamageInfo { get; set; }
        public List<GameEntity> Modifiers { get; } = [];

        public void AddModifier(GameEntity modifier) => Modifiers.Add(modifier);
    }

    public sealed class StatisticalDamageEventArgs : GameEventArgs {
        /// <summary>Each target of one attack with its hits.</summary>
        public Dictionary<Unit, IReadOnlyList<DamageEventArgs>> ArgsTable { get; } = [];
    }

    public enum DamageType { HpLose, Reaction, Attack }

    public readonly struct DamageInfo(int amount, DamageType damageType) {
        public int Amount { get; } = amount;
        public DamageType DamageType { get; } = damageType;

        public DamageInfo ReduceBy(int value) => new(Math.Max(0, Amount - value), DamageType);
        public DamageInfo IncreaseBy(int value) => new(Amount + value, DamageType);
    }

    public delegate void GameEventHandler<in T>(T args) where T : GameEventArgs;

    /// <summary>A reaction to an event: the battle actions it yields are done one at a time.</summary>
    public delegate IEnumerable<BattleAction> EventSequencedReactor<in T>(T args) where T : GameEventArgs;

    public sealed class GameEvent<T> where T : GameEventArgs {
        private readonly List<Action<T>> subscribers = [];

        /// <summary>Adds the subscriber and returns what takes it away again.</summary>
        internal Action Subscribe(Action<T> subscriber) {
            subscribers.Add(subscriber);
            return () => subscribers.Remove(subscriber);
        }

        /// <summary>Runs each subscriber that is still subscribed when its turn comes.</summary>
        internal T Execute(T args) {
            foreach (var subscriber in subscribers.ToList())
                if (subscribers.Contains(subscriber)) subscriber(args);
            return args;
        }
    }

    public abstract class Exhibit : GameEntity {
        private readonly List<Action> battleSubscriptions = [];

        public ExhibitConfig Config { get; internal set; }
        public int Value1 => Config.Value1 ?? 0;
        public int Value2 => Config.Value2 ?? 0;
        public int Value3 => Config.Value3 ?? 0;
        public GameRunController GameRun { get; internal set; }
        public PlayerUnit Owner => GameRun?.Player;
        public BattleController Battle => GameRun?.Battle;
        public bool Active { get; set; }

        /// <summary>The game flashes the exhibit's icon; here it is logged.</summary>
        protected void NotifyActivating() => Debug.Log($"{Name} activates");

        protected internal virtual void OnAdded(PlayerUnit player) { }
        protected internal virtual void OnRemoved(PlayerUnit player) { }
        protected internal virtual void OnEnterBattle() { }
        protected internal virtual void OnLeaveBattle() { }

        /// <summary>The handler runs at once on each event until this battle ends.</summary>
        protected void HandleBattleEvent<T>(GameEvent<T> gameEvent, GameEventHandler<T> handler) where T : GameEventArgs =>
            battleSubscriptions.Add(gameEvent.Subscribe(args => handler(args)));

        /// <summary>The reactor's actions are done on each event until this battle ends.</summary>
        protected void ReactBattleEvent<T>(GameEvent<T> gameEvent, EventSequencedReactor<T> reactor) where T : GameEventArgs =>
            battleSubscriptions.Add(gameEvent.Subscribe(args => Battle.React(reactor(args))));

        internal void LeaveBattle() {
            OnLeaveBattle();
            battleSubscriptions.ForEach(unsubscribe => unsubscribe());
            battleSubscriptions.Clear();
        }
    }

    public sealed class GameRunController(int seed) {
        /// <summary>
        /// Player hp is fixed at 50 here; in the game it comes from the chosen character.
        /// </summary>
        public PlayerUnit Player { get; } = new(50);
        public int DrawCardCount { get; set; } = 5;
        public RandomGen BattleRng { get; } = new(seed);
        public BattleController Battle { get; private set; }

        /// <summary>The player's side of an interaction, which the host answers.</summary>
        public Action<Interaction> InteractionHandler { get; set; }

        public Exhibit GainExhibit(string id) {
            var exhibit = Library.Create<Exhibit>(id);
            exhibit.GameRun = this;
            Player.exhibits.Add(exhibit);
            exhibit.OnAdded(Player);
            if (Battle != null) exhibit.OnEnterBattle();
            return exhibit;
        }

        public void LoseExhibit(Exhibit exhibit) {
            if (Battle != null) exhibit.LeaveBattle();
            exhibit.OnRemoved(Player);
            Player.exhibits.Remove(exhibit);
            exhibit.GameRun = null;
        }

        /// <summary>
        /// Enemies are bare hp values here; the game builds battles from enemy groups.
        /// </summary>
        public BattleController EnterBattle(params int[] enemyHps) {
            Battle = new BattleController(this, enemyHps);
            Player.exhibits.ForEach(exhibit => exhibit.OnEnterBattle());
            return Battle;
        }

        public void LeaveBattle() {
            Player.exhibits.ForEach(exhibit => exhibit.LeaveBattle());
            Player.LeaveBattle();
            Battle = null;
        }
    }

    /// <summary>Every entity the game knows: the built-in ones and those the sideloader registers.</summary>
    public static class Library {
        public sealed class Entry(string id, Type logic, object config, Sprite sprite, IReadOnlyDictionary<string, string> texts) {
            public string Id => id;
            public Type Logic => logic;
            public object Config => config;
            public Sprite Sprite => sprite;
            public IReadOnlyDictionary<string, string> Texts => texts;
        }

        /// <summary>
        /// Only Weak and Vulnerable are built in here, while the game's library holds all of its
        /// cards, exhibits, status effects and other entities.
        /// </summary>
        public static Dictionary<string, Entry> Entries { get; } = new() {
            ["Weak"] = new("Weak", typeof(Weak), RoundEndDebuff("Weak"), null, null),
            ["Vulnerable"] = new("Vulnerable", typeof(Vulnerable), RoundEndDebuff("Vulnerable"), null, null),
        };

        public static void Register(Entry entry) => Entries[entry.Id] = entry;

        /// <summary>A new entity of the registered id, with its config and texts.</summary>
        public static T Create<T>(string id) where T : GameEntity {
            var entry = Entries.TryGetValue(id, out var found) && typeof(T).IsAssignableFrom(found.Logic) ? found
                : throw new KeyNotFoundException($"no {typeof(T).Name} {id}");
            var entity = (T)Activator.CreateInstance(entry.Logic);
            entity.Id = id;
            entity.Texts = entry.Texts;
            switch (entity) {
                case Exhibit exhibit: exhibit.Config = (ExhibitConfig)entry.Config; break;
                case StatusEffect effect: effect.Config = (StatusEffectConfig)entry.Config; break;
            }
            return entity;
        }

        internal static StatusEffect CreateStatusEffect(Type type, int? level, int? duration) {
            var effect = Create<StatusEffect>(Entries.Values.Single(entry => entry.Logic == type).Id);
            effect.Level = level ?? 0;
            effect.Duration = duration ?? 0;
            return effect;
        }

        private static StatusEffectConfig RoundEndDebuff(string id) => new(
            0, id, 0, StatusEffectType.Negative, false, true, null, false, StackType.Keep, true,
            StackType.Add, DurationDecreaseTiming.RoundEnd, false, StackType.Keep,
            StackType.Keep, false, Keyword.None, [], [], "", "", "");
    }
}
