/*
 * Wraps diagram failures in an exception that carries a category and a logging flag. From maps
 * each category to a fixed message and appends the inner exception's message for integrity and I/O
 * failures. The public constructor wraps any exception as NotCategorized with a flag chosen by the
 * caller.
 */
namespace Nordenix.CoreUtils.CascadeProcessing
{
    #region using
    using System;
    #endregion using
    /// <summary>
    /// For error/exception translation. That is. exceptions that occur within 
    /// the diagram can be converted here to friendlier exception for display to user in app
    /// </summary>
    public class NFDiagramException : Exception
    {
        #region properties
        public bool ShallLog { get; private set; }
        public NFDiagramExceptionType ExceptionType { get; private set; }
        #endregion properties


        /// <summary>
        /// generic exception handler
        /// otherwise you could use static function From to convert specific child exceptions
        /// </summary>
        public NFDiagramException(Exception e, bool shallLog) : base("Live Recording throws an exception.\n" + e.Message, e)
        {
            ExceptionType = NFDiagramExceptionType.NotCategorized;
            ShallLog = shallLog;
        }

        private NFDiagramException(string msg, NFDiagramExceptionType type, Exception e) : base(msg, e)
        {
            ExceptionType = type;
            // On this path, only TaskInitializationError and DiagramIntegrityFailure are marked
            // for logging.
            ShallLog = type == NFDiagramExceptionType.TaskInitializationError || type == NFDiagramExceptionType.DiagramIntegrityFailure;
        }

        /// <summary>
        /// Types with no branch below, TaskInitializationError among them, return the generic
        /// message as NotCategorized, so ShallLog is false for them. A null e appends nothing,
        /// since e?.Message concatenates as an empty string.
        /// </summary>
        public static NFDiagramException From(NFDiagramExceptionType type, Exception e = null)
        {
            if (type == NFDiagramExceptionType.NoPCANInterface)
            {
                return new NFDiagramException("No EEG Device found or there is no PCAN interface.", type, e);
            }
            if (type == NFDiagramExceptionType.NoEEGDevice)
            {
                return new NFDiagramException("No EEG Device found on the PCAN interface.", type, e);
            }
            if (type == NFDiagramExceptionType.DiagramIntegrityFailure)
            {
                return new NFDiagramException("Processing Integrity Failure.\n " + e?.Message, type, e);
            }
            if (type == NFDiagramExceptionType.IOException)
            {
                return new NFDiagramException("Playback File does not exist, please check the file path.\n " + e?.Message, type, e);
            }
            if (type == NFDiagramExceptionType.NoStreamingDevice)
            {
                return new NFDiagramException("No Device found on stream.", type, e);
            }
            return new NFDiagramException("Something went wrong", NFDiagramExceptionType.NotCategorized, e);
        }
    }
}
