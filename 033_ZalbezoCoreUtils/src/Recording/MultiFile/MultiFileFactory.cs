/*
 * Chooses a large-file reader by file extension, compared case-insensitively: ".edf" gives an EDF
 * reader, ".raw" a CAR reader, and any other extension throws InvalidDataException.
 */
using System.IO;
using System;
using System.Collections.Generic;
using Zalbezo.CoreUtils.Recording.CARFile;

namespace Zalbezo.CoreUtils.Recording.MultiFile
{
    public class MultiFileFactory
    {
        private readonly string _fileExtension;

        /// <summary>
        /// The extension includes the leading dot, as Path.GetExtension returns it; for example,
        /// ".EDF" matches the first branch.
        /// </summary>
        public MultiFileFactory(string fileExtension)
        {
            _fileExtension = fileExtension;
        }

        /// <summary>
        /// channels2Import is passed unchanged to the chosen reader.
        /// </summary>
        public LargeDataFileBase GetLargeFile(string filePath, LargeFileChunkingDefinition chunkingDefinition, List<int> channels2Import = null)
        {
            if (String.Equals(_fileExtension, ".edf", StringComparison.OrdinalIgnoreCase))
            {
                return new LargeEDFFile(filePath, chunkingDefinition,channels2Import);
            }
            if (String.Equals(_fileExtension, ".raw", StringComparison.OrdinalIgnoreCase))
            {
                return new LargeCARFile(filePath, chunkingDefinition, channels2Import);
            }

            throw new InvalidDataException("File name with unsupported extension!");
        }
    }
}
