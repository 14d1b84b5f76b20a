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
        internal readonly List<StatusEffectWidget> widgets = [];

        public StatusEffectWidget FindStatusEffect(StatusEffect effect) => widgets.Find(widget => widget.Effect == effect);
    }

    public sealed class StatusEffectWidget(StatusEffect effect) {
        public StatusEffect Effect => effect;

        /// <summary>Redraws the widget's level and duration; nothing is drawn here.</summary>
        public void TextRefresh() { }
    }
}
