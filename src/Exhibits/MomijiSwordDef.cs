/*
 * Registers only the definition of the MomijiSword exhibit. It is a Shining exhibit that cannot be
 * lost, with Value1 1 and a red base mana of 1. It lists MomijiSwordFocus as a related effect.
 * Sprite and localization come from the plugin's shared directory source and exhibit localization
 * batch.
 */
using LBoL.Core;
using LBoL.Base;
using LBoL.ConfigData;
using LBoLEntitySideloader;
using LBoLEntitySideloader.Entities;
using LBoLEntitySideloader.Resource;
using System.Collections.Generic;

namespace ShiningExhibitsPlus.Exhibits
{
    #region Definition
    public sealed class MomijiSwordDef : ExhibitTemplate
    {
        /// <summary>
        /// This literal id also names the sprite file loaded below, so renaming it requires
        /// renaming that asset.
        /// </summary>
        public override IdContainer GetId() => "MomijiSword";

        public override ExhibitConfig MakeConfig() => new(
            Index: 0, Id: "", Order: 69,
            IsDebug: false, IsPooled: false, IsSentinel: false, Revealable: true,
            Appearance: AppearanceType.Anywhere, Owner: "",
            LosableType: ExhibitLosableType.CantLose, Rarity: Rarity.Shining,
            Value1: 1, Value2: null, Value3: null, Mana: null, BaseManaRequirement: null,
            BaseManaColor: ManaColor.Red, BaseManaAmount: 1, HasCounter: false, InitialCounter: null,
            Keywords: Keyword.None, RelativeEffects: new List<string>() { "MomijiSwordFocus" },
            RelativeCards: new List<string>()
        );

        public override ExhibitSprites LoadSprite() => new ExhibitSprites {
            main = ResourceLoader.LoadSprite(GetId() + ".png", BepinexPlugin.directorySource),
        };

        public override LocalizationOption LoadLocalization() => BepinexPlugin.exhibitLoc.AddEntity(this);
    }
    #endregion
}
