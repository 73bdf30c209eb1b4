using System;
using System.Collections.Generic;
using System.IO;

namespace SelbeLor.Models.Studies;

/// <summary>
/// Contains the information about the study that is opened.
/// </summary>
public class StudyDocument
{
    /// <summary>
    /// Setting StudyFilePath through the property also recalculates every session's RelativePath.
    /// </summary>
    private string _studyFilePath;

    /// <summary>
    /// Constructor.
    /// </summary>
    public StudyDocument()
    {
        FilePaths = new List<SessionFilePath>();
    }

    /// <summary>
    /// File path of the current study.
    /// </summary>
    public string StudyFilePath
    {
        get => _studyFilePath;
        set
        {
            _studyFilePath = value;
            // FilePaths has to be filled before the path is assigned, because sessions added later
            // keep a stale RelativePath.
            SetRelativePaths();
        }
    }

    /// <summary>
    /// Full name of the subject the study belongs to.
    /// </summary>
    public string FullName { get; set; }
        
    /// <summary>
    /// Subject's date of birth.
    /// </summary>
    public DateTime DateOfBirth { get; set; }

    /// <summary>
    /// All of the session file paths with their information.
    /// </summary>
    public List<SessionFilePath> FilePaths { get; set; }

    /// <summary>
    /// Sets all of the relative paths.
    /// </summary>
    private void SetRelativePaths()
    {
        // A trailing separator is added so the base is treated as a folder, for example
        // "C:\S\a.std" gives "C:\S\".
        var settingsPath = Path.GetDirectoryName(StudyFilePath) + "\\";

        foreach (var sessionFilePath in FilePaths)
            sessionFilePath.SetRelativePath(settingsPath);
    }
}
