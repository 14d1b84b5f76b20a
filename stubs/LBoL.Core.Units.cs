// Stand-in for the game's units, status effects and cards (LBoL.Core.Units, .StatusEffects, .Cards).
using System;
using System.Collections.Generic;
using System.Linq;
using LBoL.Base;
using LBoL.ConfigData;
using LBoL.Core.Battle;
using LBoL.Core.StatusEffects;

namespace LBoL.Core.Units {
    public abstract class Unit(int hp) {
        private readonly List<StatusEffect> statusEffects = [];

        /// <summary>
        /// Units here have no MaxHp, unlike the game's units, so nothing caps Hp from above.
        /// </summary>
        public int Hp { get; internal set; } = hp;
        public int Block { get; internal set; }
        public int Shield { get; internal set; }
        public bool IsAlive => Hp > 0;
        public BattleController Battle { get; internal set; }
        public IReadOnlyList<StatusEffect> StatusEffects => statusEffects;

        public GameEvent<UnitEventArgs> TurnStarting { get; } = new();
        public GameEvent<UnitEventArgs> TurnStarted { get; } = new();
        public GameEvent<UnitEventArgs> TurnEnded { get; } = new();
        public GameEvent<BlockShieldEventArgs> BlockShieldGained { get; } = new();
        public GameEvent<DamageEventArgs> DamageReceiving { get; } = new();
        public GameEvent<StatisticalDamageEventArgs> StatisticalTotalDamageDealt { get; } = new();
        public GameEvent<StatusEffectApplyEventArgs> StatusEffectAdded { get; } = new();
        public GameEvent<StatusEffectEventArgs> StatusEffectRemoving { get; } = new();
        public GameEvent<StatusEffectEventArgs> StatusEffectRemoved { get; } = new();

        public T GetStatusEffect<T>() where T : StatusEffect => statusEffects.OfType<T>().FirstOrDefault();
        public bool HasStatusEffect<T>() where T : StatusEffect => GetStatusEffect<T>() != null;

        /// <summary>The unit's view; nothing draws units here, so there is none.</summary>
        public T GetView<T>() where T : class => null;

        /// <summary>Stacks the effect into the unit's own one of its kind, or adds it.</summary>
        internal void AddStatusEffect(StatusEffect effect) {
            if (statusEffects.FirstOrDefault(own => own.GetType() == effect.GetType()) is { } own) {
                if (own.Config.IsStackable) own.Stack(effect);
                return;
            }
            effect.Owner = this;
            statusEffects.Add(effect);
            effect.OnAdded(this);
        }

        internal void RemoveStatusEffect(StatusEffect effect) {
            statusEffects.Remove(effect);
            effect.Detach();
        }

        internal void LeaveBattle() {
            statusEffects.ToList().ForEach(RemoveStatusEffect);
            Block = Shield = 0;
            Battle = null;
        }

        /// <summary>Block, then shield, then hp take the amount.</summary>
        internal void TakeDamage(int amount) {
            int blocked = Math.Min(Block, amount);
            Block -= blocked;
            int shielded = Math.Min(Shield, amount - blocked);
            Shield -= shielded;
            Hp = Math.Max(0, Hp - (amount - blocked - shielded));
        }
    }

    public sealed class PlayerUnit(int hp) : Unit(hp) {
        internal readonly List<Exhibit> exhibits = [];

        public IReadOnlyList<Exhibit> Exhibits => exhibits;

        public bool HasExhibit<T>() where T : Exhibit => exhibits.OfType<T>().Any();
    }

    public sealed class EnemyUnit(int hp) : Unit(hp) { }
}

namespace LBoL.Core.StatusEffects {
    public abstract class StatusEffect : GameEntity {
        private readonly List<Action> ownerSubscriptions = [];

        public StatusEffectConfig Config { get; internal set; }
        public Units.Unit Owner { get; internal set; }
        public BattleController Battle => Owner?.Battle;
        public int Level { get; set; }
        public int Duration { get; set; }
        public bool IsAutoDecreasing { get; set; } = true;
        public bool ForceNotShowDownText { get; set; }

        protected internal virtual void OnAdded(Units.Unit unit) { }

        /// <summary>Merges another effect of this kind into this one, by the config's stack types.</summary>
        public void Stack(StatusEffect other) {
            Level = Stacked(Config.LevelStackType, Level, other.Level);
            Duration = Stacked(Config.DurationStackType, Duration, other.Duration);
        }

        private static int Stacked(StackType type, int own, int other) =>
            type switch { StackType.Add => own + other, StackType.Max => Math.Max(own, other), _ => own };

        /// <summary>The handler runs at once on each event until this effect is removed.</summary>
        protected void HandleOwnerEvent<T>(GameEvent<T> gameEvent, GameEventHandler<T> handler) where T : GameEventArgs =>
            ownerSubscriptions.Add(gameEvent.Subscribe(args => handler(args)));

        /// <summary>Hands the action to the battle.</summary>
        protected void React(BattleAction action) => Battle.React(action);

        internal void Detach() {
            ownerSubscriptions.ForEach(unsubscribe => unsubscribe());
            ownerSubscriptions.Clear();
            Owner = null;
        }
    }

    /// <summary>A debuff whose duration decreases at the round's end.</summary>
    public sealed class Weak : StatusEffect { }

    /// <summary>A debuff whose duration decreases at the round's end.</summary>
    public sealed class Vulnerable : StatusEffect { }
}

namespace LBoL.Core.Cards {
    /// <summary>
    /// Here any name and type make a card with new; the game's Card is abstract and carries much
    /// more.
    /// </summary>
    public sealed class Card(string name, CardType cardType) {
        public string Name => name;
        public CardType CardType => cardType;
    }
}
