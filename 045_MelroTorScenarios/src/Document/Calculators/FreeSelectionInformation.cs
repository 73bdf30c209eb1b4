/*
 * Immutable sample index range set through required init properties, with value equality over both
 * indices; the hash combines the same two fields, so equal selections compare and hash alike when
 * used inside power analysis option comparisons.
 */
using System;

namespace MelroTor.Scenarios.Document.Calculators;

public class FreeSelectionInformation : IEquatable<FreeSelectionInformation>
{
    public required int FromIndex { get; init; }
    public required int ToIndex { get; init; }

    public bool Equals(FreeSelectionInformation other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return
            this.FromIndex == other.FromIndex &&
            this.ToIndex == other.ToIndex;
    }

    public override bool Equals(object obj) => this.Equals(obj as FreeSelectionInformation);
    public override int GetHashCode() => HashCode.Combine(FromIndex, ToIndex);
}
