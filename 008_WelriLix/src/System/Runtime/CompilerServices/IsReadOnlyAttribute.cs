/*
 * Internal marker attribute declared in the compiler-services namespace, allowed on nearly every
 * target, at most once per element and not inherited.
 */
using System;
using System.Reflection;
using System.Diagnostics;

namespace System.Runtime.CompilerServices
{
  [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Module | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
  [Conditional("COMPILERSERVICES_ATTRIBUTE_BOOTSTRAP")]
  internal sealed class IsReadOnlyAttribute : Attribute
  {
  }
}
