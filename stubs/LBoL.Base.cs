// Stand-in for the game's LBoL.Base assembly: enums, mana and the seeded random stream.
using System;
using System.Collections.Generic;
using System.Linq;

namespace LBoL.Base {
    public enum ManaColor { White, Blue, Black, Red, Green, Colorless, Philosophy }

    public enum AppearanceType { Anywhere }
    public enum ExhibitLosableType { CantLose }
    public enum Rarity { Shining }
    public enum CardType { Attack, Defense, Skill, Ability }
    public enum StatusEffectType { Positive, Negative, Special }
    public enum StackType { Add, Max, Keep }
    public enum DurationDecreaseTiming { Custom, RoundEnd }

    [Flags]
    public enum Keyword { None = 0, Block = 1, Shield = 2, Ability = 4, Tool = 8 }

    /// <summary>An amount of mana of each colour.</summary>
    public struct ManaGroup {
        private int[] amounts;

        /// <summary>Setting copies the amounts first, so copies of a group never share them.</summary>
        public int this[ManaColor color] {
            readonly get => amounts?[(int)color] ?? 0;
            set {
                var copy = amounts == null ? new int[7] : (int[])amounts.Clone();
                copy[(int)color] = value;
                amounts = copy;
            }
        }

        public readonly int Amount => amounts?.Sum() ?? 0;

        /// <summary>How many colours are present.</summary>
        public readonly int ColorCount => EnumerateColors().Count();

        public readonly IEnumerable<ManaColor> EnumerateColors() {
            var group = this;
            return Colors.Where(color => group[color] > 0);
        }

        /// <summary>The largest of the five basic colours (the first of them on a tie).</summary>
        public readonly ManaColor MaxTrivialColor {
            get {
                var group = this;
                return Colors.Take(5).Aggregate((best, color) => group[color] > group[best] ? color : best);
            }
        }

        public static ManaGroup Empty => default;

        public static ManaGroup Single(ManaColor color) => FromColor(color, 1);

        public static ManaGroup FromColor(ManaColor color, int amount) {
            var group = new ManaGroup();
            group[color] = amount;
            return group;
        }

        public static ManaGroup Philosophies(int amount) => FromColor(ManaColor.Philosophy, amount);

        public static ManaGroup operator +(ManaGroup a, ManaGroup b) => Combine(a, b, 1);

        /// <summary>Takes b out of a; throws when a does not hold it.</summary>
        public static ManaGroup operator -(ManaGroup a, ManaGroup b) => Combine(a, b, -1);

        public static bool operator ==(ManaGroup a, ManaGroup b) => Colors.All(color => a[color] == b[color]);
        public static bool operator !=(ManaGroup a, ManaGroup b) => !(a == b);
        public override readonly bool Equals(object obj) => obj is ManaGroup other && this == other;
        public override readonly int GetHashCode() => Amount;

        public override readonly string ToString() {
            var group = this;
            return group.Amount == 0 ? "-" : string.Concat(Colors.Select(color => new string("WUBRGCP"[(int)color], group[color])));
        }

        private static ManaGroup Combine(ManaGroup a, ManaGroup b, int sign) {
            var result = new ManaGroup();
            foreach (var color in Colors) {
                result[color] = a[color] + sign * b[color];
                if (result[color] < 0) throw new InvalidOperationException($"not enough {color} mana");
            }
            return result;
        }

        private static readonly ManaColor[] Colors = (ManaColor[])Enum.GetValues(typeof(ManaColor));
    }

    /// <summary>A seeded random stream.</summary>
    public sealed class RandomGen(int seed) {
        private readonly Random random = new(seed);

        /// <summary>A number from min to max, both included.</summary>
        public int NextInt(int min, int max) => random.Next(min, max + 1);
    }

    namespace Extensions {
        public static class CollectionsExtensions {
            public static T Sample<T>(this IEnumerable<T> source, RandomGen rng) {
                var list = source.ToList();
                return list[rng.NextInt(0, list.Count - 1)];
            }
        }
    }
}
