/*
 * Tests three mana and card exhibits in a battle entered through the PluginTest run:
 * KanakoOnbashira refunds mana after multicolour abilities, KeikiTools converts mana at turn
 * start, and BrickManual changes the draw count and returns a hand card to the draw pile. The Mana
 * and Play helpers build a payment and spend it so each assertion only sees what an exhibit adds
 * or converts.
 */
using System.Linq;
using LBoL.Base;
using LBoL.Core.Battle;
using LBoL.Core.Battle.Interactions;
using LBoL.Core.Cards;
using Xunit;

namespace ShiningExhibitsPlus.Tests;

public class ManaCardTests : PluginTest {
    /// <summary>
    /// Counts a colour once for each time it is listed, so Mana(Red, Red, Colorless) holds two red
    /// and one colorless; no arguments gives an empty group.
    /// </summary>
    private static ManaGroup Mana(params ManaColor[] colors) {
        var mana = ManaGroup.Empty;
        foreach (var color in colors) mana[color]++;
        return mana;
    }

    /// <summary>
    /// The payment is added to the pool before the card is used, so the pool ends where it started
    /// and any change comes from an exhibit.
    /// </summary>
    private static void Play(BattleController battle, CardType type, ManaGroup paid) {
        var card = new Card("Card", type);
        battle.HandZone.Add(card);
        battle.BattleMana += paid;
        battle.UseCard(card, paid);
    }

    [Fact]
    public void KanakoOnbashira_gives_back_one_of_the_colours_of_a_multicolour_ability() {
        Run.GainExhibit("KanakoOnbashira");
        var battle = Run.EnterBattle(30);
        battle.BattleMana = Mana(ManaColor.Black);
        // The pool goes from Black to Black+Red+Blue and back to Black after paying; refunding one
        // of the two paid colours brings the amount to two.
        Play(battle, CardType.Ability, Mana(ManaColor.Red, ManaColor.Blue));
        Assert.Equal(2, battle.BattleMana.Amount);
        Assert.Equal(1, battle.BattleMana[ManaColor.Red] + battle.BattleMana[ManaColor.Blue]);

        // Neither a single-colour ability nor a two-colour attack earns a refund, so the amount
        // stays at two.
        Play(battle, CardType.Ability, Mana(ManaColor.Red, ManaColor.Red));
        Play(battle, CardType.Attack, Mana(ManaColor.Red, ManaColor.Blue));
        Assert.Equal(2, battle.BattleMana.Amount);
    }

    /// <summary>
    /// Both starts end as two red, one colorless and one philosophy: with RRCC the tie picks
    /// colorless, with RRRC red is largest, and one mana of the chosen colour is converted.
    /// </summary>
    [Theory]
    [InlineData(new[] { ManaColor.Red, ManaColor.Red, ManaColor.Colorless, ManaColor.Colorless })]
    [InlineData(new[] { ManaColor.Red, ManaColor.Red, ManaColor.Red, ManaColor.Colorless })]
    public void KeikiTools_turns_the_largest_colour_or_colorless_on_a_tie_into_philosophy(ManaColor[] start) {
        Run.GainExhibit("KeikiTools");
        var battle = Run.EnterBattle(30);
        battle.BattleMana = Mana(start);
        battle.StartPlayerTurn();
        Assert.True(Mana(ManaColor.Red, ManaColor.Red, ManaColor.Colorless, ManaColor.Philosophy) == battle.BattleMana);
    }

    [Fact]
    public void KeikiTools_does_nothing_without_mana() {
        Run.GainExhibit("KeikiTools");
        var battle = Run.EnterBattle(30);
        battle.StartPlayerTurn();
        Assert.True(ManaGroup.Empty == battle.BattleMana);
    }

    [Fact]
    public void BrickManual_draws_one_more_and_puts_a_chosen_hand_card_back() {
        var exhibit = Run.GainExhibit("BrickManual");
        // Outside battle, gaining the exhibit raises the run's draw count from five to six, and
        // losing it restores five.
        Assert.Equal(6, Run.DrawCardCount);
        Run.LoseExhibit(exhibit);
        Assert.Equal(5, Run.DrawCardCount);

        var battle = Run.EnterBattle(30);
        Run.GainExhibit("BrickManual");
        Assert.Equal((6, 6), (Run.DrawCardCount, battle.DrawCardCount));
        var cards = Enumerable.Range(0, 7).Select(i => new Card($"C{i}", CardType.Attack)).ToList();
        battle.DrawZone.AddRange(cards);
        SelectHandInteraction asked = null;
        Run.InteractionHandler = interaction => {
            asked = (SelectHandInteraction)interaction;
            asked.SelectedCards = [cards[2]];
        };
        battle.StartPlayerTurn();
        // Six cards are drawn from the front of the draw zone, and exactly one must be chosen from
        // that whole hand.
        Assert.Equal((1, 1, 6), (asked.Min, asked.Max, asked.PendingCards.Count));
        Assert.Equal(cards.Take(6).Except([cards[2]]), battle.HandZone);
        Assert.Equal(2, battle.DrawZone.Count);
        Assert.Contains(cards[2], battle.DrawZone);

        Run.LoseExhibit(Run.Player.Exhibits[0]);
        Assert.Equal((5, 5), (Run.DrawCardCount, battle.DrawCardCount));
    }

    [Fact]
    public void BrickManual_returns_a_single_card_without_asking_and_moves_nothing_from_an_empty_hand() {
        Run.GainExhibit("BrickManual");
        var battle = Run.EnterBattle(30);
        // The handler fails if asked: the first turn has nothing to draw or return, and the second
        // returns the only hand card without a prompt.
        Run.InteractionHandler = _ => Assert.Fail("asked");
        battle.StartPlayerTurn();
        Assert.Empty(battle.DrawZone);

        battle.HandZone.Add(new Card("Only", CardType.Skill));
        battle.StartPlayerTurn();
        Assert.Empty(battle.HandZone);
        Assert.Single(battle.DrawZone);
    }
}
