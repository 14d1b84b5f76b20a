// Stand-in for the game's LBoL.EntityLib and LBoL.Presentation parts the plug-in uses. Nothing
// draws units here, so no UnitView is ever made.
using System.Collections.Generic;
using LBoL.Core;
using LBoL.Core.StatusEffects;

namespace LBoL.EntityLib.Exhibits {
    public abstract class ShiningExhibit : Exhibit { }
}

namespace LBoL.Presentation.Units {
    public sealed class UnitView {
        /// <summary>Private in the game; the plug-in reads it through a publicized reference.</summary>
        public StatusWidget _statusWidget = new();
    }

    public sealed class StatusWidget {
        private readonly Dictionary<StatusEffect, StatusEffectWidget> widgets = [];

        public StatusEffectWidget FindStatusEffect(StatusEffect effect) => widgets.TryGetValue(effect, out var widget) ? widget : null;
    }

    public sealed class StatusEffectWidget {
        /// <summary>Redraws the widget's level and duration; nothing is drawn here.</summary>
        public void TextRefresh() { }
    }
}
