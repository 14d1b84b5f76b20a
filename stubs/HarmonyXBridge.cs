// Bridge from Lib.Harmony (the real package) to the two HarmonyX calls the plug-in makes.
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;

namespace HarmonyLib {
    public static class HarmonyXBridge {
        /// <summary>Removes every patch made under this instance's id, and no other.</summary>
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);

        /// <summary>
        /// HarmonyX's MatchForward: matches from the current position and stops at the start of the
        /// match, or at its end when useEnd is set. HarmonyX hands transpilers every short branch in
        /// its long form, so the instructions are read that way first.
        /// </summary>
        public static CodeMatcher MatchForward(this CodeMatcher matcher, bool useEnd, params CodeMatch[] matches) {
            foreach (var instruction in matcher.Instructions())
                if (LongBranches.TryGetValue(instruction.opcode, out var longForm))
                    instruction.opcode = longForm;
            return useEnd ? matcher.MatchEndForward(matches) : matcher.MatchStartForward(matches);
        }

        /// <summary>Each short branch (Br_S, Brtrue_S, ...) with its long form (Br, Brtrue, ...).</summary>
        private static readonly Dictionary<OpCode, OpCode> LongBranches = typeof(OpCodes).GetFields()
            .Where(field => ((OpCode)field.GetValue(null)).OperandType == OperandType.ShortInlineBrTarget)
            .ToDictionary(field => (OpCode)field.GetValue(null),
                          field => (OpCode)typeof(OpCodes).GetField(field.Name.Substring(0, field.Name.Length - 2)).GetValue(null));
    }
}
