using System;
using System.Xml.Serialization;
using Zalbezo.CoreUtils.Helpers;

namespace SelbeLor.Models.Studies;

/// <summary>
/// Contains the information about the session's file paths.
/// Used for Study save & load.
/// </summary>
public class SessionFilePath
{
    /// <summary>
    /// Sessions file unique id, used for file name as well.
    /// </summary>
    [XmlIgnore]
    public Guid UniqueId { get; set; }

    /// <summary>
    /// File path relative to the study file path.
    /// Used for saving and loading the study.
    /// </summary>
    public string RelativePath { get; set; }
        
    /// <summary>
    /// File path relative to the machine location.
    /// Should not be used instead of the RelativePath for file operations.
    /// </summary>
    public string AbsolutePath { get; set; }

    /// <summary>
    /// Relative Path will be set based on the given base path.
    /// </summary>
    /// <param name="baseDirectory"></param>
    public void SetRelativePath(string baseDirectory)
    {
        // AbsolutePath has to be set before this call, because RelativePath is derived from it.
        RelativePath = FilePathHelper.GetRelativePath(baseDirectory, AbsolutePath);
    }
}
