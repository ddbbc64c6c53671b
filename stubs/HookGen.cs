// Stand-in for the hook namespaces On.* and IL.* that hook generation makes from the game, which no
// registry serves. An On hook wraps the game's part: the last added runs first, and its orig runs the
// one before. An IL hook edits the game's part as Mono.Cecil reads it, and the edit is compiled to run
// from then on.
using Mono.Cecil;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace On.RoR2.UI {
    public static class PingIndicator {
        public delegate void orig_RebuildPing(global::RoR2.UI.PingIndicator self);
        public delegate void hook_RebuildPing(orig_RebuildPing orig, global::RoR2.UI.PingIndicator self);

        internal static orig_RebuildPing Invoke = self => global::IL.RoR2.UI.PingIndicator.Game(self);

        public static event hook_RebuildPing RebuildPing { add { orig_RebuildPing orig = Invoke; Invoke = self => value(orig, self); } remove => throw new NotSupportedException(); }
    }
}

namespace On.RoR2 {
    public static class EffectComponent {
        public delegate void orig_Reset(global::RoR2.EffectComponent self);
        public delegate void hook_Reset(orig_Reset orig, global::RoR2.EffectComponent self);

        // The game's own part changes nothing that the plugin reads.
        internal static orig_Reset Invoke = self => { };

        public static event hook_Reset Reset { add { orig_Reset orig = Invoke; Invoke = self => value(orig, self); } remove => throw new NotSupportedException(); }
    }
}

namespace On.EntityStates.VagrantNovaItem {
    public static class ChargeState {
        public delegate void orig_OnEnter(global::EntityStates.VagrantNovaItem.ChargeState self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.VagrantNovaItem.ChargeState self);

        // The game's own part changes nothing that the plugin reads.
        internal static orig_OnEnter Invoke = self => { };

        public static event hook_OnEnter OnEnter { add { orig_OnEnter orig = Invoke; Invoke = self => value(orig, self); } remove => throw new NotSupportedException(); }
    }
}

namespace IL.RoR2.UI {
    public static class PingIndicator {
        private static readonly MethodInfo gamePart = typeof(global::RoR2.UI.PingIndicator).GetMethod("GameRebuildPing", BindingFlags.Instance | BindingFlags.NonPublic);
        private static ILContext context;

        /// <summary>
        /// The game's part as it runs now: vanilla until an IL hook is added.
        /// </summary>
        internal static Action<global::RoR2.UI.PingIndicator> Game = self => self.GameRebuildPing();

        public static event ILContext.Manipulator RebuildPing {
            add {
                // Each manipulator edits what the ones before it left.
                context ??= new ILContext(ModuleDefinition.ReadModule(gamePart.Module.Assembly.Location).GetType(gamePart.DeclaringType.FullName).Methods.First(m => m.Name == gamePart.Name));
                value(context);
                Game = (Action<global::RoR2.UI.PingIndicator>)ILCompiler.Compile(gamePart, context.Method.Body).CreateDelegate(typeof(Action<global::RoR2.UI.PingIndicator>));
            }
            remove => throw new NotSupportedException();
        }
    }

    internal static class ILCompiler {
        private static readonly Dictionary<string, System.Reflection.Emit.OpCode> opCodes = typeof(System.Reflection.Emit.OpCodes).GetFields().Select(f => (System.Reflection.Emit.OpCode)f.GetValue(null)).ToDictionary(o => o.Name);

        /// <summary>
        /// Compiles <paramref name="body"/>, an edited copy of the instance method <paramref name="method"/> with no parameters, into a method that takes the instance.
        /// </summary>
        public static DynamicMethod Compile(MethodInfo method, Mono.Cecil.Cil.MethodBody body) {
            DynamicMethod compiled = new DynamicMethod(method.Name, method.ReturnType, new[] { method.DeclaringType }, method.DeclaringType, true);
            ILGenerator il = compiled.GetILGenerator();
            Module module = method.Module;

            LocalBuilder[] locals = method.GetMethodBody().LocalVariables.Select(local => il.DeclareLocal(local.LocalType)).ToArray();
            Dictionary<Instruction, Label> labels = body.Instructions.ToDictionary(instruction => instruction, _ => il.DefineLabel());

            foreach(Instruction instruction in body.Instructions) {
                il.MarkLabel(labels[instruction]);

                // Branches take their long form, since an edit may move a target out of a short one's reach.
                string name = instruction.OpCode.Name;
                if(instruction.OpCode.OperandType == Mono.Cecil.Cil.OperandType.ShortInlineBrTarget) name = name.Substring(0, name.Length - 2);
                System.Reflection.Emit.OpCode opCode = opCodes[name];

                switch(instruction.Operand) {
                    case null: il.Emit(opCode); break;
                    case string text: il.Emit(opCode, text); break;
                    case sbyte number: il.Emit(opCode, number); break;
                    case int number: il.Emit(opCode, number); break;
                    case float number: il.Emit(opCode, number); break;
                    case Instruction target: il.Emit(opCode, labels[target]); break;
                    case VariableDefinition variable: il.Emit(opCode, locals[variable.Index]); break;
                    // What EmitDelegate emits carries the method itself.
                    case MethodInfo called: il.Emit(opCode, called); break;
                    case MethodReference called when module.ResolveMethod(called.MetadataToken.ToInt32()) is ConstructorInfo constructor: il.Emit(opCode, constructor); break;
                    case MethodReference called: il.Emit(opCode, (MethodInfo)module.ResolveMethod(called.MetadataToken.ToInt32())); break;
                    case FieldReference field: il.Emit(opCode, module.ResolveField(field.MetadataToken.ToInt32())); break;
                    case TypeReference type: il.Emit(opCode, module.ResolveType(type.MetadataToken.ToInt32())); break;
                    default: throw new NotSupportedException($"IL operand {instruction}");
                }
            }
            return compiled;
        }
    }
}
