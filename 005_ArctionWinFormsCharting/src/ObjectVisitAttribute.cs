using System;

/// <summary>
/// Marks an object as visited during a tree walk, to prevent loops.
/// </summary>
internal class ObjectVisitAttribute : Attribute
{
    /// <summary>
    /// This holds the key of the walk that tagged the object. A different key means the object has
    /// not been visited in the current walk.
    /// </summary>
    public int ProcessId;
    public int VisitCount = 1;

    public ObjectVisitAttribute(int processId)
    {
        ProcessId = processId;
    }
}
