// Working replacement for the two MonoMod.RuntimeDetour calls of the plug-in: real detours, handed on
// to Harmony. A hook delegate gets the original as its first argument and decides whether it runs;
// the hooks of one method chain, the last added outermost.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour
{
    public class Hook
    {
        private readonly MethodBase from;
        private readonly Delegate to;

        public Hook(MethodBase from, Delegate to)
        {
            this.from = from;
            this.to = to;
        }

        public void Apply() => HookGen.HookEndpointManager.Add(from, to);
    }
}

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        private static readonly Harmony harmony = new Harmony("MonoMod.RuntimeDetour.HookGen");
        private static readonly Dictionary<MethodBase, List<Delegate>> hooks = new Dictionary<MethodBase, List<Delegate>>();

        // Set just before the original is called from a hook, so that the prefix lets it run.
        [ThreadStatic] private static MethodBase callingOriginal;

        public static void Add(MethodBase method, Delegate hookDelegate)
        {
            if (!hooks.TryGetValue(method, out var methodHooks))
            {
                hooks[method] = methodHooks = new List<Delegate>();
                harmony.Patch(method, new HarmonyMethod(typeof(HookEndpointManager).GetMethod(nameof(Prefix),
                    BindingFlags.NonPublic | BindingFlags.Static)));
            }
            methodHooks.Add(hookDelegate);
        }

        // Takes off the hook equal to the given delegate.
        public static void Remove(MethodBase method, Delegate hookDelegate)
        {
            if (hooks.TryGetValue(method, out var methodHooks)) methodHooks.Remove(hookDelegate);
        }

        private static bool Prefix(MethodBase __originalMethod, object __instance, object[] __args)
        {
            if (callingOriginal == __originalMethod || hooks[__originalMethod].Count == 0)
            {
                callingOriginal = null;
                return true;
            }
            Call(__originalMethod, hooks[__originalMethod].Count - 1, new[] { __instance }.Concat(__args).ToArray());
            return false;
        }

        // Runs hook number index of the method with an orig that runs the hook below it, or the
        // original under the lowest one. args holds the instance, then the method's arguments.
        private static void Call(MethodBase method, int index, object[] args)
        {
            if (index < 0)
            {
                callingOriginal = method;
                method.Invoke(args[0], args.Skip(1).ToArray());
                return;
            }
            var hookDelegate = hooks[method][index];
            var origType = hookDelegate.GetType().GetMethod("Invoke").GetParameters()[0].ParameterType;
            var parameters = origType.GetMethod("Invoke").GetParameters()
                .Select(parameter => Expression.Parameter(parameter.ParameterType)).ToArray();
            var orig = Expression.Lambda(origType, Expression.Call(
                typeof(HookEndpointManager).GetMethod(nameof(Call), BindingFlags.NonPublic | BindingFlags.Static),
                Expression.Constant(method), Expression.Constant(index - 1),
                Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object))))),
                parameters).Compile();
            hookDelegate.DynamicInvoke(new object[] { orig }.Concat(args).ToArray());
        }
    }
}
