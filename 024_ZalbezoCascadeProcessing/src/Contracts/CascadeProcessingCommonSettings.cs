/*
 * Settings holder with an application name, a save directory path and a flag for saving the
 * diagram.
 */
namespace Zalbezo.CascadeProcessing.Contracts
{
    public class CascadeProcessingCommonSettings
    {
        public string AppName { get; set; }
        public string SaveDirectoryPath { get; set; }
        public bool ShouldSaveDiagram { get; set; }

        
    }
}
