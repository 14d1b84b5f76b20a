/*
 * An exhibit that reacts to Ability cards. When the mana paid for one has a ColorCount of at least
 * Value1 (2), the exhibit gains Value2 (1) mana of one color. That color is drawn at random, using
 * the battle's RNG, from the colors in the paid mana. Cards of any other type, or payments below
 * the threshold, produce nothing.
 */
using LBoL.Core.Units;
using LBoL.EntityLib.Exhibits;
using LBoL.Core;
using System.Collections.Generic;
using LBoL.Base;
using LBoL.ConfigData;
using LBoL.Core.Battle;
using LBoL.Core.Battle.BattleActions;
using LBoL.Base.Extensions;
using LBoL.Core.Cards;
using LBoLEntitySideloader;
using LBoLEntitySideloader.Attributes;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Resource;

namespace ShiningExhibitsPlus.Exhibits
{
    #region Definition
    public sealed class KanakoOnbashiraDef : ExhibitTemplate
    {
        public override IdContainer GetId() => nameof(KanakoOnbashira);

        public override ExhibitConfig MakeConfig() => new(
            Index: 0, Id: "", Order: 10,
            IsDebug: false, IsPooled: false, IsSentinel: false, Revealable: true,
            Appearance: AppearanceType.Anywhere, Owner: "",
            LosableType: ExhibitLosableType.CantLose, Rarity: Rarity.Shining,
            Value1: 2, Value2: 1, Value3: null, Mana: null, BaseManaRequirement: null,
            BaseManaColor: ManaColor.Green, BaseManaAmount: 1, HasCounter: false, InitialCounter: null,
            Keywords: Keyword.Ability, RelativeEffects: new List<string>(),
            RelativeCards: new List<string>()
        );

        public override ExhibitSprites LoadSprite() => new ExhibitSprites {
            main = ResourceLoader.LoadSprite(GetId() + ".png", BepinexPlugin.directorySource),
        };

        public override LocalizationOption LoadLocalization() => BepinexPlugin.exhibitLoc.AddEntity(this);
    }
    #endregion

    #region Logic
    [EntityLogic(typeof(KanakoOnbashiraDef))]
    public sealed class KanakoOnbashira : ShiningExhibit
    {
        protected override void OnEnterBattle()
        {
            ReactBattleEvent(Battle.CardUsed, this.OnCardUsed);
        }

        private IEnumerable<BattleAction> OnCardUsed(CardUsingEventArgs args)
        {
            if(args.Card.CardType != CardType.Ability)
            {
                yield break;
            }
            // The threshold is checked on the mana actually consumed, not on the card's listed
            // cost.
            if (args.ConsumingMana.ColorCount < Value1)
            {
                yield break;
            }
            // The color is sampled from the paid mana's colors through GameRun.BattleRng, so it
            // draws on the battle's random stream.
            ManaColor manaColor = args.ConsumingMana.EnumerateColors().Sample(GameRun.BattleRng);
            NotifyActivating();
            // FromColor builds a group of Value2 mana of the sampled color.
            yield return new GainManaAction(ManaGroup.FromColor(manaColor, Value2));
            yield break;
        }
    }
    #endregion
}
