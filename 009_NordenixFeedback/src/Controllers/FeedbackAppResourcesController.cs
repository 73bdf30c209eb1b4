/*
 * Builds the file and folder paths the feedback application uses and creates the folders it needs
 * on disk. Paths come from three roots: the executable's base directory for bundled protocols, the
 * shared common folder for user data and temporary sessions, and the working directory for default
 * resources. InitializeApp must run before the docking layout is read. InitializeSessionFolder
 * must run before any per-session file path is requested, because those paths are built from the
 * session folder it sets.
 */
using Nordenix.Common.Scenarios.Controllers;
using Nordenix.Feedback.Models.Enums;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System;

namespace Nordenix.Feedback.Controllers
{
    public static class FeedbackAppResourcesController
    {
        private static readonly List<string> _readyProtocolNames = new()
        {
            "Relaxation.prt",
            "SMR.prt",
            "Squash 1-48 Hz.prt",
            "ThetaDown.prt",
            "ThetaDownBeta2Up.prt",
            "SurfacePLVSimple.prt",
            "AlphaThetaRatioCz.prt",
            "Squash0548Hz.prt",
            "PAC642Hz.prt",
            "PAC742Hz.prt",
            "PAC840Hz.prt",
            "PAC945Hz.prt",
            "XCorr1315F3F4T3T4.prt",
            "XCorr1315Src.prt"
        };

        public static string AppName => "NordenixFeedback";
        public static string AppTitle => "Nordenix Neurofeedback";
        public static string PlaybackFilePath => @".\Data\TestRecordingWithHRData.nfx";
        public static string ReadyProtocolsFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReadyProtocols");
        /// <summary>
        /// Builds a new list on every read by joining each bundled protocol name with the
        /// base-directory folder, so a caller can change the returned list without affecting later
        /// reads.
        /// </summary>
        public static List<string> ReadyProtocolPaths => _readyProtocolNames.Select(name => Path.Combine(ReadyProtocolsFolder, name)).ToList();
        public static string AppFolder => Path.Combine(CommonAppResourcesController.CommonFolder, AppName);
        public static string AppTempFolder => Path.Combine(AppFolder, "Temp");
        /// <summary>
        /// These are static fields, not properties, so they are computed once when the type
        /// initializes. _latestBaseline below reads NewSessionsFolderPath, which works only because
        /// static initializers run in textual order and this field comes first.
        /// </summary>
        public static string NewSessionsFolderPath = Path.Combine(AppTempFolder, "NewSessions");
        public static string OpenSessionsFolderPath = Path.Combine(AppTempFolder, "OpenSessions");

        private static string _currentSessionFolder;

        public static void InitializeSessionFolder(SessionMode sessionMode)
        {
            var baseFolder = NewSessionsFolderPath;

            // Only OpenSession goes under OpenSessions; NewSession and ProtocolDesigner both go
            // under NewSessions.
            if(sessionMode == SessionMode.OpenSession)
            {
                baseFolder = OpenSessionsFolderPath;
            }

            // The folder name carries the start time to the second, so two calls within the same
            // second give the same folder, and CreateDirectory then just reuses it.
            _currentSessionFolder = Path.Combine(baseFolder, $"NFBSession_{DateTime.Now:yyyy_MM_dd_HH_mm_ss}");

            Directory.CreateDirectory(CurrentSessionFolder);
        }

        public static string CurrentSessionFolder => _currentSessionFolder;
        /// <summary>
        /// Resolved once, when the class is first used, so a baseline recorded later in the same
        /// run does not change LatestBaseline.
        /// </summary>
        private static readonly string _latestBaseline = _getLatestBaselinePath();
        public static string LatestBaseline => _latestBaseline;

        /// <summary>
        /// Returns the full path of NFBaseline.xdf in the newest NewSessions subfolder that
        /// contains one, or an empty string when the folder or file is missing; OpenSessions is not
        /// searched.
        /// </summary>
        private static string _getLatestBaselinePath()
        {
            if (!Directory.Exists(NewSessionsFolderPath))
            {
                return string.Empty;
            }

            // Orders subfolders by creation time, newest first, and takes the first one that holds
            // the file; if the two newest folders lack it, the third is chosen.
            var latestFolder = new DirectoryInfo(NewSessionsFolderPath)
                .EnumerateDirectories()
                .OrderByDescending(dir => dir.CreationTime)
                .FirstOrDefault(dir => dir.EnumerateFiles("NFBaseline.xdf", SearchOption.TopDirectoryOnly).Any());

            if (latestFolder == null)
            {
                return string.Empty;
            }

            return latestFolder
                .EnumerateFiles("NFBaseline.xdf", SearchOption.TopDirectoryOnly)
                .FirstOrDefault()
                .FullName;
        }

        /// <summary>
        /// CurrentSessionFolder is null until InitializeSessionFolder runs, and Path.Combine throws
        /// ArgumentNullException on a null part, so these paths need that call first.
        /// </summary>
        public static string BaselineFilePath => Path.Combine(CurrentSessionFolder, "NFBaseline.xdf");
        public static string SessionFilePath => Path.Combine(CurrentSessionFolder, "NFSession.xdf");
        public static string FeedbackScreensFolder => Path.Combine(CommonAppResourcesController.CommonFolder, "FeedbackScreens");

        public static string ZalbezoGamesFolderName => "ZalbezoGames";
        public static string ZalbezoGamesExeName => "ZalbezoGames.exe";
        /// <summary>
        /// The executable sits one level deeper than the version file:
        /// FeedbackScreens\ZalbezoGames\ZalbezoGames\ZalbezoGames.exe versus
        /// FeedbackScreens\ZalbezoGames\ZalbezoGamesVersion.txt.
        /// </summary>
        public static string ZalbezoGamesExePath => Path.Combine(ZalbezoGamesFolder, ZalbezoGamesFolderName, ZalbezoGamesExeName);
        public static string ZalbezoGamesVersionPath => Path.Combine(ZalbezoGamesFolder, "ZalbezoGamesVersion.txt");
        public static string ZalbezoGamesFolder => Path.Combine(FeedbackScreensFolder, ZalbezoGamesFolderName);

        public static string NFLFFolderName => "NFLF";
        public static string NFLFExeName => "NFLF.exe";
        /// <summary>
        /// Same nesting as ZalbezoGames: FeedbackScreens\NFLF\NFLF\NFLF.exe.
        /// </summary>
        public static string NFLFExePath => Path.Combine(NFLFFolder, NFLFFolderName, NFLFExeName);
        public static string NFLFVersionPath => Path.Combine(NFLFFolder, "NFLFVersion.txt");
        public static string NFLFFolder => Path.Combine(FeedbackScreensFolder, NFLFFolderName);

        public static void InitializeApp()
        {
            // Creating AppTempFolder also creates its parent AppFolder, which the layout copy into
            // AppFolder needs, so directories are created first.
            _initDirectories();
            _copyConfigFiles();
        }

        public static string UserDockingLayoutFilePath = Path.Combine(AppFolder, "UserDockingLayout.xml");
        /// <summary>
        /// Resolved against the working directory at type initialization, not against the
        /// executable's base directory used for ReadyProtocolsFolder.
        /// </summary>
        public static string ResourceDefaultDockingLayoutFilePath = Environment.CurrentDirectory + @"\Resources\Files\FeedbackDefaultDockingLayout.xml";

        private static void _copyConfigFiles()
        {
            // Copies only when no user layout exists, so a layout the user saved is kept;
            // File.Copy without overwrite would throw on an existing file.
            if (!File.Exists(UserDockingLayoutFilePath))
            {
                File.Copy(ResourceDefaultDockingLayoutFilePath, UserDockingLayoutFilePath);
            }
        }

        private static void _initDirectories()
        {
            Directory.CreateDirectory(AppTempFolder);
            Directory.CreateDirectory(ZalbezoGamesFolder);
            Directory.CreateDirectory(NFLFFolder);
        }
    }
}
