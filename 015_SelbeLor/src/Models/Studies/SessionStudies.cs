using System;
using System.Collections.Generic;

namespace SelbeLor.Models.Studies;

/// <summary>
/// Contains the information about sessions within the opened study.
/// </summary>
public class SessionStudies : List<SessionStudy>
{
    /// <summary>
    /// Adds a new study.
    /// </summary>
    /// <param name="study"></param>
    public void AddSession(SessionStudy study)
    {
        // Every add re-sorts the list and renumbers Order, so Order always matches the position by
        // recording date.
        this.Add(study);
        this.ReOrder();
    }

    /// <summary>
    /// Removes a study.
    /// </summary>
    /// <param name="sessionId"></param>
    public void RemoveSession(Guid sessionId)
    {
        // Removes every session with this id, and does nothing if there is none; the rest are
        // renumbered so Order stays 1-based with no gaps.
        this.RemoveAll(x => x.UniqueId == sessionId);
        this.ReOrder();
    }

    /// <summary>
    /// Reorders the sessions based on the recorded date.
    /// </summary>
    private void ReOrder()
    {
        // List.Sort is not stable, so sessions with the same RecordedOn may swap places between
        // calls.
        this.Sort((x, y) =>
        {
            if(x.RecordedOn < y.RecordedOn) return -1;

            if(x.RecordedOn == y.RecordedOn) return 0;

            return 1;
        });

        // Order is 1-based, for example three sessions get 1, 2 and 3.
        for(var i = 0; i < this.Count; i++)
            this[i].Order = i + 1;
    }
}
