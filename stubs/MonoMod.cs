// Stand-in for MonoMod.Cil, which no registry serves: a cursor over a method's IL as Mono.Cecil reads it,
// with the members the plugin's IL hook calls.
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Collections.Generic;
using System;
using System.Linq;

namespace MonoMod.Cil {
    public enum MoveType { Before, AfterLabel, After }

    public class ILContext {
        public delegate void Manipulator(ILContext il);

        public MethodDefinition Method { get; }

        public ILContext(MethodDefinition method) => Method = method;
    }

    public class ILCursor {
        private readonly ILContext context;
        private int index;

        public ILCursor(ILContext context) => this.context = context;

        private Collection<Instruction> Instrs => context.Method.Body.Instructions;

        /// <summary>
        /// Finds the next run of instructions that match the predicates in order, and moves before or after it.
        /// </summary>
        public bool TryGotoNext(MoveType moveType, params Func<Instruction, bool>[] predicates) {
            for(int i = index; i + predicates.Length <= Instrs.Count; i++) {
                if(!Enumerable.Range(0, predicates.Length).All(n => predicates[n](Instrs[i + n]))) continue;

                index = moveType == MoveType.After ? i + predicates.Length : i;
                return true;
            }
            return false;
        }

        public void Emit(OpCode opcode) => Instrs.Insert(index++, Instruction.Create(opcode));

        /// <summary>
        /// Emits a call to a static method. Its operand is the method itself, which the IL hook compiles as it is.
        /// </summary>
        public void EmitDelegate<T>(T cb) where T : Delegate {
            Instruction call = Instruction.Create(OpCodes.Nop);
            call.OpCode = OpCodes.Call;
            call.Operand = cb.Method;
            Instrs.Insert(index++, call);
        }
    }

    public static class ILPatternMatchingExt {
        public static bool MatchLdstr(this Instruction instr, string value) => instr.OpCode == OpCodes.Ldstr && (string)instr.Operand == value;
    }
}
