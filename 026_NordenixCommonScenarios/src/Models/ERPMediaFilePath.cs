/*
 * Maps each stimulus slot, given by stimulus type, visual or sound, and index, to a media file
 * path. The marker string "default" stands for a bundled default file under local application
 * data. SetDefaultsIfEmptyOrNull fills an empty list with 4 indices × 3 stimulus types × 2 media
 * kinds = 24 entries, with only index 0 enabled. CheckExistenceOfFilePaths turns custom paths to
 * missing files back into the marker. The slot lookups dereference the result of Find, so
 * MediaPaths must be filled first, and asking for a slot with no entry throws
 * NullReferenceException.
 */
using Nordenix.Common.Scenarios.Models.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Nordenix.Common.Scenarios.Models
{
    [Serializable]
    public class ERPMediaFilePath
    {
        public StimType StimType { get; set; }
        public bool IsVisual { get; set; }
        public int Index { get; set; }
        public string FilePath { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Only NoGo gets its own file; Wait and Go both map to Go. For example, a visual Wait
        /// entry resolves to
        /// LocalApplicationData\NordenixCommon\SelbeLor/Media/Stims/Defaults/DefaultGoImage.jpg.
        /// </summary>
        public string DefaultPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"NordenixCommon", @"SelbeLor/", @"Media/", @"Stims/", @"Defaults/", $"Default{(StimType == StimType.NoGo ? "NoGo" : "Go")}{(IsVisual ? "Image.jpg" : "Sound.wav")}");
    }

    public class ERPMediaFilePaths
    {
        /// <summary>
        /// Marker stored in FilePath to mean that the slot uses its DefaultPath instead of a custom
        /// file.
        /// </summary>
        private static string Default => @"default";
        public List<ERPMediaFilePath> MediaPaths { get; set; }

        public string GetPathForStim(bool isVisual, StimType stimType, int stimIndex)
        {
            var mediaPath = MediaPaths.Find(x => x.IsVisual == isVisual && stimType == x.StimType && stimIndex == x.Index);
            // Resolves the marker, so callers always get a real path.
            return mediaPath.FilePath == Default ? mediaPath.DefaultPath : mediaPath.FilePath;
        }
        public void SetPathForStim(bool isVisual, StimType stimType, int stimIndex, string? filePath = null)
        {
            var mediaPath = MediaPaths.Find(x => x.IsVisual == isVisual && stimType == x.StimType && stimIndex == x.Index);
            // Passing null sets the slot back to its default file.
            mediaPath.FilePath = filePath ?? Default;
        }
        public List<string> GetImagePaths(StimType stimType)
        {
            // Ordered by Index, so list position matches stimulus index when the indices run from
            // 0 with no gaps, as the defaults do.
            return MediaPaths.Where(x => x.IsVisual && x.StimType == stimType).OrderBy(x => x.Index).Select(x => x.FilePath == Default ? x.DefaultPath : x.FilePath).ToList();
        }
        public void SetEnableForStim(bool isVisual, StimType stimType, int stimIndex, bool isEnabled)
        {
            var mediaPath = MediaPaths.Find(x => x.IsVisual == isVisual && stimType == x.StimType && stimIndex == x.Index);
            mediaPath.IsEnabled = isEnabled;
        }
        public List<bool> GetEnabledStims(bool isVisual, StimType stimType)
        {
            return MediaPaths.Where(x => x.IsVisual == isVisual && x.StimType == stimType).OrderBy(x => x.Index).Select(x => x.IsEnabled).ToList();
        }
        public List<string> GetSoundPaths(StimType stimType)
        {
            return MediaPaths.Where(x => x.IsVisual == false && x.StimType == stimType).OrderBy(x => x.Index).Select(x => x.FilePath == Default ? x.DefaultPath : x.FilePath).ToList();
        }

        /// <summary>
        /// A list that already has entries is left untouched, even if some slots are missing.
        /// </summary>
        public void SetDefaultsIfEmptyOrNull()
        {
            if (MediaPaths == null)
            {
                MediaPaths = new List<ERPMediaFilePath>();
            }
            if (MediaPaths.Count > 0)
            {
                return;
            }
            // Index 0 of each type and kind starts enabled; indices 1 to 3 start disabled.
            for (int i = 0; i < 4; i++)
            {
                foreach (StimType type in Enum.GetValues(typeof(StimType)).Cast<StimType>())
                {
                    MediaPaths.Add(new ERPMediaFilePath { FilePath = Default, IsEnabled = i == 0, StimType = type, IsVisual = false, Index = i });
                    MediaPaths.Add(new ERPMediaFilePath { FilePath = Default, IsEnabled = i == 0, StimType = type, IsVisual = true, Index = i });
                }
            }
        }

        /// <summary>
        /// Returns true if at least one entry was reset to the marker.
        /// </summary>
        public bool CheckExistenceOfFilePaths()
        {
            bool modified = false;
            foreach (var filePath in MediaPaths)
            {
                if (filePath.FilePath != Default && !File.Exists(filePath.FilePath))
                {
                    filePath.FilePath = Default;
                    modified = true;
                }
            }
            return modified;
        }
    }
}
