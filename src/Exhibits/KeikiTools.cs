/*
 * An exhibit that, at each owner turn start, turns up to Value1 (1) of the player's mana into
 * Philosophy mana. Each unit is taken from the color returned by MaxTrivialColor. Colorless is
 * taken instead when it holds at least as much. The units picked are gathered in conv, and one
 * ConvertManaAction exchanges them for the same count of Philosophy. Nothing plays when no mana
 * could be taken.
 */
using LBoL.Core.Units;
using LBoL.EntityLib.Exhibits;
using LBoL.Core;
using LBoL.ConfigData;
using LBoL.Core.Battle;
using LBoL.Core.Battle.BattleActions;
using LBoLEntitySideloader;
using LBoLEntitySideloader.Attributes;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Resource;
using System.Collections.Generic;
using LBoL.Base;

namespace ShiningExhibitsPlus.Exhibits
{
    #region Definition
    public sealed class KeikiToolsDef : ExhibitTemplate
    {
        public override IdContainer GetId() => nameof(KeikiTools);

        public override ExhibitConfig MakeConfig() => new(
            Index: 0, Id: "", Order: 10,
            IsDebug: false, IsPooled: false, IsSentinel: false, Revealable: true,
            Appearance: AppearanceType.Anywhere, Owner: "",
            LosableType: ExhibitLosableType.CantLose, Rarity: Rarity.Shining,
            Value1: 1, Value2: null, Value3: null, Mana: ManaGroup.Single(ManaColor.Philosophy), BaseManaRequirement: null,
            BaseManaColor: ManaColor.Philosophy, BaseManaAmount: 1, HasCounter: false, InitialCounter: null,
            Keywords: Keyword.Tool, RelativeEffects: new List<string>(),
            RelativeCards: new List<string>()
        );

        public override ExhibitSprites LoadSprite() => new ExhibitSprites {
            main = ResourceLoader.LoadSprite(GetId() + ".png", BepinexPlugin.directorySource),
        };

        public override LocalizationOption LoadLocalization() => BepinexPlugin.exhibitLoc.AddEntity(this);
    }
    #endregion

    #region Logic
    [EntityLogic(typeof(KeikiToolsDef))]
    public sealed class KeikiTools : ShiningExhibit
    {
        protected override void OnEnterBattle()
        {
            ReactBattleEvent(Owner.TurnStarted, this.OnTurnStarted);
        }
        
        private IEnumerable<BattleAction> OnTurnStarted(UnitEventArgs args)
        {
            ManaGroup conv = ManaGroup.Empty;
            ManaGroup mana = Battle.BattleMana;
            // Each pass takes one unit and decrements mana, so later passes see the reduced
            // counts.
            for (int i = 0; i < Value1; i++)
            {
                ManaColor manaColor = mana.MaxTrivialColor;
                // Ties go to colorless. Example: the chosen color holds 2 and colorless holds 2,
                // so colorless is taken.
                if (mana[manaColor] <= mana[ManaColor.Colorless])
                { manaColor = ManaColor.Colorless; }
                // When the picked color is empty, the loop stops early and conv may stay Empty.
                if(mana[manaColor] <= 0)
                { break; }
                conv[manaColor]++;
                mana[manaColor]--;
            }
            if(conv != ManaGroup.Empty){
                NotifyActivating();
                yield return PerformAction.Sfx("FairySupport");
                // conv.Amount is the total number of units picked, so each taken unit becomes one
                // Philosophy mana.
                yield return new ConvertManaAction(conv, ManaGroup.Philosophies(conv.Amount), true);
            }
        }
    }
    #endregion
}
