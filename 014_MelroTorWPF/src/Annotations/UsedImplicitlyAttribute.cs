using System;

namespace MelroTor.WPF.Annotations;

/// <summary>
/// Indicates that the marked symbol is used implicitly (by bindings or reflection), so it is not reported as unused.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
public sealed class UsedImplicitlyAttribute : Attribute { }
