/*
 * GetChunk builds a RecordingChunk from several files using an offset, per-key start times, a
 * decimal duration, a starting second and a chunking definition; channels2Import is optional.
 */
using System;
using System.Collections.Generic;

namespace Zalbezo.CoreUtils.Recording.MultiFile
{
    public interface IMultiFileStrategy
    {
        RecordingChunk GetChunk(List<LargeDataFileBase> files, int offset, Dictionary<string, DateTime> recordingStartTimes,
            decimal duration, int startingSecond, LargeFileChunkingDefinition chunkingDefinition, List<int> channels2Import = null);
    }
}
