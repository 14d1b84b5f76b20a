// Stand-in for the game's LBoL.ConfigData: the config rows of exhibits and status effects, with
// the members the game reads.
using System.Collections.Generic;
using LBoL.Base;

namespace LBoL.ConfigData {
    /// <summary>
    /// This stub keeps only Id and the three values here, and only five members of
    /// StatusEffectConfig below; the game's configs expose every argument as a property.
    /// </summary>
    public sealed class ExhibitConfig(
        int Index, string Id, int Order, bool IsDebug, bool IsPooled, bool IsSentinel, bool Revealable,
        AppearanceType Appearance, string Owner, ExhibitLosableType LosableType, Rarity Rarity,
        int? Value1, int? Value2, int? Value3, ManaGroup? Mana, ManaColor? BaseManaRequirement,
        ManaColor BaseManaColor, int BaseManaAmount, bool HasCounter, int? InitialCounter,
        Keyword Keywords, IReadOnlyList<string> RelativeEffects, IReadOnlyList<string> RelativeCards) {
        public string Id { get; set; } = Id;
        public int? Value1 { get; } = Value1;
        public int? Value2 { get; } = Value2;
        public int? Value3 { get; } = Value3;
    }

    public sealed class StatusEffectConfig(
        int Index, string Id, int Order, StatusEffectType Type, bool IsVerbose, bool IsStackable,
        int? StackActionTriggerLevel, bool HasLevel, StackType LevelStackType, bool HasDuration,
        StackType DurationStackType, DurationDecreaseTiming DurationDecreaseTiming, bool HasCount,
        StackType CountStackType, StackType LimitStackType, bool ShowPlusByLimit, Keyword Keywords,
        IReadOnlyList<string> RelativeEffects, IReadOnlyList<string> RelativeCards, string VFX, string VFXloop, string SFX) {
        public string Id { get; set; } = Id;
        public bool IsStackable { get; } = IsStackable;
        public StackType LevelStackType { get; } = LevelStackType;
        public StackType DurationStackType { get; } = DurationStackType;
        public DurationDecreaseTiming DurationDecreaseTiming { get; } = DurationDecreaseTiming;
    }
}
