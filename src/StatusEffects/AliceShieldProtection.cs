/*
 * A positive status that lowers each Attack-type damage its unit receives by its Level. It removes
 * itself when the unit's next turn starts, so it covers the span until then. Levels stack by Max
 * rather than by adding, so reapplying does not grow the reduction. Other damage types pass
 * through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using LBoL.Core;
using LBoL.Core.Battle;
using LBoL.Core.Battle.BattleActions;
using LBoL.Core.StatusEffects;
using LBoL.Core.Units;
using LBoL.ConfigData;
using LBoL.Base;
using LBoLEntitySideloader;
using LBoLEntitySideloader.Attributes;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Resource;


namespace ShiningExhibitsPlus.StatusEffects
{
    #region Definition
    public sealed class AliceShieldProtectionDef : StatusEffectTemplate
    {
        public override IdContainer GetId() => nameof(AliceShieldProtection);

        public override StatusEffectConfig MakeConfig() => new(
            Index: 0, Id: "", Order: 7,
            Type: StatusEffectType.Positive,
            IsVerbose: false, IsStackable: true, StackActionTriggerLevel: null,
            HasLevel: true, LevelStackType: StackType.Max,
            HasDuration: false, DurationStackType: StackType.Max,
            DurationDecreaseTiming: DurationDecreaseTiming.Custom,
            HasCount: false, CountStackType: StackType.Keep, LimitStackType: StackType.Keep, ShowPlusByLimit: false,
            Keywords: Keyword.None, RelativeEffects: new List<string>(),
            null, VFX: "BuffWhite", VFXloop: "DroneBlockLoop", SFX: "Buff"
        );

        public override Sprite LoadSprite() => ResourceLoader.LoadSprite(GetId() + ".png", BepinexPlugin.directorySource);

        public override LocalizationOption LoadLocalization() => BepinexPlugin.statusLoc.AddEntity(this);
    }
    #endregion

    #region Logic
    [EntityLogic(typeof(AliceShieldProtectionDef))]
    public sealed class AliceShieldProtection : StatusEffect
    {
        protected override void OnAdded(Unit unit)
        {
            base.HandleOwnerEvent(unit.TurnStarting, this.OnTurnStarting);
            base.HandleOwnerEvent(unit.DamageReceiving, this.OnDamageReceiving);
        }

        private void OnTurnStarting(UnitEventArgs args)
        {
            // Removal is queued as a reaction at the owner's turn start, ending the protection.
            base.React(new RemoveStatusEffectAction(this, true, 0.1f));
        }
        
        private void OnDamageReceiving(DamageEventArgs args)
        {
            DamageInfo damage = args.DamageInfo;
            if (DamageType.Attack == damage.DamageType)
            {
                // Example: a 7-damage attack with Level 2 becomes 5. AddModifier records this
                // effect as one that changed the damage.
                args.DamageInfo = damage.ReduceBy(Level);
                args.AddModifier(this);
            }
        }
    }
    #endregion
}
