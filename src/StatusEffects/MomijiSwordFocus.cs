/*
 * A special status that raises each Attack-type damage its unit receives by its Level. Levels add
 * when stacked. It has no duration, and nothing in this class removes it, so it lasts until
 * something else does. Non-attack damage is left unchanged.
 */
using System;
using System.Collections.Generic;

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
    public sealed class MomijiSwordFocusDef : StatusEffectTemplate
    {
        public override IdContainer GetId() => nameof(MomijiSwordFocus);

        public override StatusEffectConfig MakeConfig() => new(
            Index: 0, Id: "", Order: 7,
            Type: StatusEffectType.Special,
            IsVerbose: false, IsStackable: true, StackActionTriggerLevel: null,
            HasLevel: true, LevelStackType: StackType.Add,
            HasDuration: false, DurationStackType: StackType.Add,
            DurationDecreaseTiming: DurationDecreaseTiming.Custom,
            HasCount: false, CountStackType: StackType.Keep, LimitStackType: StackType.Keep, ShowPlusByLimit: false,
            Keywords: Keyword.None, RelativeEffects: new List<string>(),
            null, VFX: "Lockon", VFXloop: "Default", SFX: "Debuff"
        );

        public override Sprite LoadSprite() => ResourceLoader.LoadSprite(GetId() + ".png", BepinexPlugin.directorySource);

        public override LocalizationOption LoadLocalization() => BepinexPlugin.statusLoc.AddEntity(this);
    }
    #endregion

    #region Logic
    [EntityLogic(typeof(MomijiSwordFocusDef))]
    public sealed class MomijiSwordFocus : StatusEffect
    {
        protected override void OnAdded(Unit unit)
        {
            // Only DamageReceiving is subscribed, so no turn event affects this status.
            base.HandleOwnerEvent(unit.DamageReceiving, this.OnDamageReceiving);
        }
        
        private void OnDamageReceiving(DamageEventArgs args)
        {
            DamageInfo damage = args.DamageInfo;
            if (DamageType.Attack == damage.DamageType)
            {
                // Example: a 6-damage attack on a unit with Level 3 becomes 9. AddModifier marks
                // this effect as a contributor to the damage.
                args.DamageInfo = damage.IncreaseBy(Level);
                args.AddModifier(this);
            }
        }
    }
    #endregion
}
