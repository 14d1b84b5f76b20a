/*
 * An exhibit that applies AliceShieldProtection to its owner once per turn. It fires the first
 * time the owner has gained both block and shield during its own turn, and the two may come from
 * separate gains. Two flags, GainedBlock and GainedShield, record progress. Active marks that the
 * exhibit has already fired this turn, and all of these are cleared when each owner turn starts.
 * MyTurn limits counting to the span between the owner's TurnStarting and TurnEnded events. The
 * tooltip adds a localized line for whichever half has been met.
 */
using LBoL.Core.Units;
using LBoL.EntityLib.Exhibits;
using LBoL.Core;
using System.Collections.Generic;
using System.Text;
using LBoL.Base;
using LBoL.ConfigData;
using LBoL.Core.Battle;
using LBoL.Core.Battle.BattleActions;
using LBoLEntitySideloader;
using LBoLEntitySideloader.Attributes;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Resource;
using ShiningExhibitsPlus.StatusEffects;

namespace ShiningExhibitsPlus.Exhibits
{
    #region Definition
    public sealed class AliceShieldDef : ExhibitTemplate
    {
        public override IdContainer GetId() => nameof(AliceShield);

        public override ExhibitConfig MakeConfig() => new(
            Index: 0, Id: "", Order: 10,
            IsDebug: false, IsPooled: false, IsSentinel: false, Revealable: true,
            Appearance: AppearanceType.Anywhere, Owner: "",
            LosableType: ExhibitLosableType.CantLose, Rarity: Rarity.Shining,
            Value1: 2, Value2: null, Value3: null, Mana: null, BaseManaRequirement: null,
            BaseManaColor: ManaColor.White, BaseManaAmount: 1, HasCounter: false, InitialCounter: null,
            Keywords: Keyword.Block | Keyword.Shield, RelativeEffects: new List<string>() { "AliceShieldProtection" },
            RelativeCards: new List<string>()
        );

        public override ExhibitSprites LoadSprite() => new ExhibitSprites {
            main = ResourceLoader.LoadSprite(GetId() + ".png", BepinexPlugin.directorySource),
        };

        public override LocalizationOption LoadLocalization() => BepinexPlugin.exhibitLoc.AddEntity(this);
    }
    #endregion

    #region Logic
    [EntityLogic(typeof(AliceShieldDef))]
    public sealed class AliceShield : ShiningExhibit {
        /// <summary>
        /// Builds the base text, then one extra line holding the localized GainedBlock and/or
        /// GainedShield entries. It adds nothing when neither flag is set.
        /// </summary>
        protected override string GetBaseDescription() {
            StringBuilder builder = new StringBuilder();
            builder.Append(base.GetBaseDescription());
            if (GainedBlock || GainedShield) {
                builder.AppendLine();
                if (GainedBlock) {
                    builder.Append(LocalizeProperty("GainedBlock", true, true));
                }
                if (GainedShield) {
                    builder.Append(LocalizeProperty("GainedShield", true, true));
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// Each flag becomes true the first time more than zero of that resource is gained in the
        /// owner's turn, and stays true until the next turn start or the end of battle.
        /// </summary>
        private bool GainedBlock = false;
        private bool GainedShield = false;
        private bool MyTurn = false;

        protected override void OnEnterBattle() {
            HandleBattleEvent(Owner.TurnStarting, this.OnTurnStarting);
            HandleBattleEvent(Owner.TurnEnded, this.OnTurnEnded);
            ReactBattleEvent(Owner.BlockShieldGained, this.OnBlockShieldGained);
        }

        protected override void OnLeaveBattle() {
            GainedBlock = false;
            GainedShield = false;
            MyTurn = false;
        }

        private void OnTurnStarting(UnitEventArgs args) {
            this.GainedBlock = false;
            this.GainedShield = false;
            // Clearing Active lets the exhibit fire again every turn.
            this.Active = false;
            this.MyTurn = true;
        }

        private void OnTurnEnded(UnitEventArgs args) {
            this.MyTurn = false;
        }
        private IEnumerable<BattleAction> OnBlockShieldGained(BlockShieldEventArgs args) {
            // Gains are ignored outside the owner's turn, for example during enemy turns, and
            // after the exhibit has fired this turn.
            if (Active || !MyTurn) { yield break; }
            if (!GainedBlock && 0f < args.Block) {
                GainedBlock = true;
            }
            if (!GainedShield && 0f < args.Shield) {
                GainedShield = true;
            }
            // Example: a card gives 5 block, so only GainedBlock is set; a later card gives 3
            // shield, and this call then sees both flags and fires once.
            if (GainedBlock && GainedShield) {
                NotifyActivating();
                Active = true;
                // The status is applied at level Value1, which the config sets to 2.
                yield return new ApplyStatusEffectAction<AliceShieldProtection>(Owner, Value1, null, null, null, 0.1f, true);
            }
            yield break;
        }
    }
    #endregion
}
