/*
 * Reads commands from standard input, one per line, and applies each to the running game through
 * Commands.Do. Each line is echoed before it runs, and any exception is printed as an error rather
 * than stopping the loop. Play sets Choose as the run's interaction handler before reading
 * anything. That way, a hand selection raised in the middle of a command reads its answer from the
 * same input. Blank lines and lines starting with # are skipped, and after each command Play
 * reports when a battle that was open before it has closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LBoL.Base;
using LBoL.Core;
using LBoL.Core.Battle;
using LBoL.Core.Battle.BattleActions;
using LBoL.Core.Battle.Interactions;
using LBoL.Core.Cards;
using LBoL.Core.StatusEffects;
using LBoL.Core.Units;

namespace Example;

/// <summary>Loads the plug-in, then lets a player drive a game run with one command a line.</summary>
public static class Program {
    public static void Main(string[] args) {
        var host = Host.Start(args.Contains("--watermark"));
        new Commands(host.Run, Console.In, Console.Out).Play();
        // Play catches every command's exception, so this runs once input runs out.
        host.Stop();
    }
}

public sealed class Commands(GameRunController run, TextReader input, TextWriter output) {
    /// <summary>
    /// With no battle open, every battle command fails here and Play prints "not in a battle".
    /// </summary>
    private BattleController Battle => run.Battle ?? throw new InvalidOperationException("not in a battle");

    public void Play() {
        run.InteractionHandler = Choose;
        for (string line; (line = input.ReadLine()) != null;) {
            // A null separator array splits on any whitespace, and RemoveEmptyEntries drops the
            // gaps, so "hit  1   3" gives three words.
            var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith('#')) continue;
            output.WriteLine("> " + line);
            // Sampled before the command, so the message appears only for the command during which
            // run.Battle went from set to null.
            bool inBattle = run.Battle != null;
            try {
                Do(words);
            } catch (Exception e) {
                output.WriteLine("error: " + e.Message);
            }
            if (inBattle && run.Battle == null) output.WriteLine("the battle is over");
        }
    }

    private void Do(string[] words) {
        // A missing word throws IndexOutOfRangeException and a non-number throws FormatException;
        // Play prints either.
        int Number(int index) => int.Parse(words[index]);
        // Enemies are numbered from 1 on the command line, so "2" means Enemies[1]. With no word
        // at that index, the target is the player.
        Unit Target(int index) => words.Length > index ? Battle.Enemies[Number(index) - 1] : Battle.Player;
        switch (words[0]) {
            case "gain": run.GainExhibit(words[1]); break;
            case "lose":
                run.LoseExhibit(run.Player.Exhibits.FirstOrDefault(exhibit => exhibit.Id == words[1]) ?? throw new KeyNotFoundException($"no {words[1]} held"));
                break;
            case "show": Show(); break;
            case "battle":
                if (run.Battle != null) throw new InvalidOperationException("already in a battle");
                // Each remaining word is one enemy's hp: "battle 30 30" opens a fight against two
                // enemies of 30 hp.
                run.EnterBattle(words.Skip(1).Select(int.Parse).ToArray());
                break;
            case "turn": Battle.StartPlayerTurn(); break;
            case "end": Battle.EndPlayerTurn(); break;
            case "block": Battle.GainBlockShield(Battle.Player, Number(1), Number(2)); break;
            // hit E D [H] makes the player deal D to enemy E, H times (1 by default); for example,
            // "hit 1 3 2" deals 3 twice to enemy 1.
            case "hit": Battle.Damage(Battle.Player, [Target(1)], Number(2), words.Length > 3 ? Number(3) : 1); break;
            case "hitall": Battle.Damage(Battle.Player, Battle.AllAliveEnemies, Number(1)); break;
            case "attack": Battle.Damage(Target(1), [Battle.Player], Number(2)); break;
            // Replaces the battle's mana outright rather than adding to it.
            case "mana": Battle.BattleMana = Mana(words[1]); break;
            case "card": Battle.HandZone.Add(new Card(words[1], Enum.Parse<CardType>(words[2]))); break;
            case "pile": Battle.DrawZone.Add(new Card(words[1], Enum.Parse<CardType>(words[2]))); break;
            case "play":
                // Uses the first hand card with that name, paying the mana spelled by the third
                // word, such as "RR" or "-" for none.
                Battle.UseCard(Battle.HandZone.FirstOrDefault(card => card.Name == words[1]) ?? throw new KeyNotFoundException($"no {words[1]} in hand"), Mana(words[2]));
                break;
            case "status":
                // Only Weak and Vulnerable are accepted. Word 2 is passed after a null level, and
                // with no word 3 the player receives the effect.
                Battle.React(words[1] switch {
                    "Weak" => new ApplyStatusEffectAction<Weak>(Target(3), null, Number(2)),
                    "Vulnerable" => new ApplyStatusEffectAction<Vulnerable>(Target(3), null, Number(2)),
                    _ => throw new KeyNotFoundException($"no status effect {words[1]}"),
                });
                break;
            case "remove":
                // The unit is resolved first, so a bad enemy number fails before the effect is
                // looked up.
                var unit = Target(2);
                // Only the first effect on that unit with a matching Id is removed.
                Battle.React(new RemoveStatusEffectAction(unit.StatusEffects.FirstOrDefault(effect => effect.Id == words[1]) ?? throw new KeyNotFoundException($"no {words[1]} there")));
                break;
            case "spawn": Battle.Spawn(Number(1)); break;
            default: throw new KeyNotFoundException($"unknown command {words[0]}");
        }
    }

    /// <summary>Mana from letters W U B R G C P (one a unit); "-" is none.</summary>
    private static ManaGroup Mana(string letters) {
        var mana = ManaGroup.Empty;
        // Leading dashes are stripped, so "-" spells ManaGroup.Empty; letters are case-sensitive,
        // so "r" is rejected.
        foreach (char letter in letters.TrimStart('-')) {
            // The letter's position is cast straight to ManaColor, so this string's order must
            // follow the enum's order.
            int color = "WUBRGCP".IndexOf(letter);
            if (color < 0) throw new FormatException($"unknown colour {letter}");
            // Each letter adds one, so "WWU" gives two of the colour at index 0 and one at index
            // 1.
            mana[(ManaColor)color]++;
        }
        return mana;
    }

    private void Show() {
        foreach (var exhibit in run.Player.Exhibits)
            output.WriteLine($"{exhibit.Id}: {exhibit.Name}. {exhibit.Description} (Active: {exhibit.Active})");
        output.WriteLine($"DrawCardCount: {run.DrawCardCount}");
        // Outside a battle, only the exhibits and the run's draw count are printed.
        if (run.Battle is not { } battle) return;
        output.WriteLine($"battle DrawCardCount: {battle.DrawCardCount}; mana: {battle.BattleMana}; hand: [{string.Join(" ", battle.HandZone.Select(card => card.Name))}]; draw pile: [{string.Join(" ", battle.DrawZone.Select(card => card.Name))}]");
        ShowUnit("player", battle.Player);
        // Numbered from 1 to match the enemy numbers that commands take.
        for (int i = 0; i < battle.Enemies.Count; i++) ShowUnit($"enemy {i + 1}", battle.Enemies[i]);
    }

    private void ShowUnit(string name, Unit unit) {
        var effects = unit.StatusEffects.Select(effect =>
            $" {effect.Id}(level {effect.Level}, duration {effect.Duration}, IsAutoDecreasing {effect.IsAutoDecreasing}, ForceNotShowDownText {effect.ForceNotShowDownText})");
        output.WriteLine($"{name}: hp {unit.Hp}, block {unit.Block}, shield {unit.Shield};{string.Concat(effects)}");
    }

    /// <summary>Asks for a hand selection: the chosen cards' names on the next input line.</summary>
    private void Choose(Interaction interaction) {
        // Only hand selections are handled; any other interaction throws InvalidCastException out
        // of the command that raised it.
        var selection = (SelectHandInteraction)interaction;
        output.WriteLine($"choose {selection.Min} to {selection.Max} of: {string.Join(" ", selection.PendingCards.Select(card => card.Name))}");
        // Repeats until an answer is valid, so each rejected line is reported and the next input
        // line is read as another answer, not as a command.
        while (true) {
            // A fresh copy on each try lets each pending card be picked only once: naming a card
            // twice needs two cards of that name.
            var pool = selection.PendingCards.ToList();
            // End of input throws here, aborting the command through Play's catch.
            var chosen = (input.ReadLine() ?? throw new EndOfStreamException("no choice given")).Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Select(name => pool.Find(card => card.Name == name) is { } card && pool.Remove(card) ? card : null).ToList();
            // With Min 1 and Max 2, "A B" passes when both are pending, while "A A" fails when
            // only one A is pending.
            if (chosen.All(card => card != null) && chosen.Count >= selection.Min && chosen.Count <= selection.Max) {
                selection.SelectedCards = chosen;
                return;
            }
            output.WriteLine($"error: choose {selection.Min} to {selection.Max} cards of the hand");
        }
    }
}
