/*
 * Invokes a delegate by reflection, silently skipping it when it is null or when its parameter
 * count differs from the arguments.
 */
using System;

namespace SolneZo.Core.Utilities
{
    public static class ActionUtils
    {
        public static void SafelyInvoke(this Delegate @delegate, params object[] args)
        {
            if (@delegate == null) return;
            if (@delegate.Method.GetParameters().Length != args.Length) return;
            @delegate.DynamicInvoke(args);
        }
    }
}
