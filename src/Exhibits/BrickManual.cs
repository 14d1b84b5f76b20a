/*
 * An exhibit that raises the draw count by Value1 while it is owned, both for the run and for any
 * battle already in progress. At each owner turn start it sends Value1 cards from hand back into
 * the draw pile at random positions. When the hand holds Value1 or fewer cards, every card goes
 * back without a prompt. Otherwise the player picks exactly Value1 cards. OnAdded and OnRemoved
 * adjust the same two counters by the same amount, so they must stay mirrored.
 */
using LBoL.Core.Units;
using LBoL.EntityLib.Exhibits;
using LBoL.Core;
using System.Collections.Generic;
using LBoL.Base;
using LBoL.ConfigData;
using LBoL.Core.Battle;
using LBoL.Core.Battle.BattleActions;
using System.Linq;
using LBoL.Core.Battle.Interactions;
using LBoL.Core.Cards;
using LBoLEntitySideloader;
using LBoLEntitySideloader.Attributes;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Resource;
using System;

namespace ShiningExhibitsPlus.Exhibits
{
    #region Definition
    //抽牌手册
    public sealed class BrickManualDef : ExhibitTemplate
    {
        public override IdContainer GetId() => nameof(BrickManual);

        public override ExhibitConfig MakeConfig() => new(
            Index: 0, Id: "", Order: 12,
            IsDebug: false, IsPooled: false, IsSentinel: false, Revealable: true,
            Appearance: AppearanceType.Anywhere, Owner: "",
            LosableType: ExhibitLosableType.CantLose, Rarity: Rarity.Shining,
            Value1: 1, Value2: null, Value3: null, Mana: null, BaseManaRequirement: null,
            BaseManaColor: ManaColor.Blue, BaseManaAmount: 1, HasCounter: false, InitialCounter: null,
            Keywords: Keyword.None, RelativeEffects: new List<string>(),
            RelativeCards: new List<string>()
        );

        public override ExhibitSprites LoadSprite() => new ExhibitSprites {
            main = ResourceLoader.LoadSprite(GetId() + ".png", BepinexPlugin.directorySource),
        };

        public override LocalizationOption LoadLocalization() => BepinexPlugin.exhibitLoc.AddEntity(this);
    }
    #endregion

    #region Logic
    [EntityLogic(typeof(BrickManualDef))]
    public sealed class BrickManual : ShiningExhibit
    {
        protected override void OnEnterBattle()
        {
            ReactBattleEvent(Owner.TurnStarted, this.OnTurnStarted);
        }

        protected override void OnAdded(PlayerUnit player)
        {
            // The current Battle's counter is adjusted too, so the change reaches a battle already
            // underway. OnRemoved subtracts exactly this amount.
            GameRun.DrawCardCount += Value1;
            if(Battle != null)
            {
                Battle.DrawCardCount += Value1;
            }
        }

        protected override void OnRemoved(PlayerUnit player)
        {
            GameRun.DrawCardCount -= Value1;
            if(Battle != null)
            {
                Battle.DrawCardCount -= Value1;
            }
        }
        
        private IEnumerable<BattleAction> OnTurnStarted(UnitEventArgs args)
        {
            // Nothing happens once the battle is ending.
            if (Battle.BattleShouldEnd) { yield break; }
            NotifyActivating();
            // With Value1 = 1, a hand of one card is moved without asking. An empty hand moves
            // nothing.
            if(Value1 >= Battle.HandZone.Count)
            {
                // The hand is copied first, because moving cards changes HandZone while the loop
                // runs.
                List<Card> allCards = Battle.HandZone.ToList();
                foreach (Card card in allCards)
                {
                    yield return new MoveCardToDrawZoneAction(card, DrawZoneTarget.Random);
                }
                yield break;
            }
            // The minimum and maximum are both Value1, so the player must choose exactly that many
            // cards.
            SelectHandInteraction selectHandInteraction = new SelectHandInteraction(Value1, Value1, Battle.HandZone)
            {
                Source = this
            };
            yield return new InteractionAction(selectHandInteraction);
            // SelectedCards is read only after the yielded InteractionAction has resolved the
            // player's choice.
            foreach (Card card in selectHandInteraction.SelectedCards)
            {
                yield return new MoveCardToDrawZoneAction(card, DrawZoneTarget.Random);
            }
            yield break;
        }
    }
    #endregion
}
