/*
 * Gives each EEG-9 diagnostic condition a 32-bit uint code made of three fields: the top byte
 * (Global_Mask) names the region, the second byte (Core_Mask) a low-level cause, and the low 16
 * bits (Main_Mask) the condition within the region. The region bytes used are 0x01 HAL, 0x02
 * Input, 0x03 audio, 0x10 Common, 0x20 File, 0x30–0x32 plug-ins, export and import, 0x40–0x41
 * processing and trends, 0x60 ERP, 0x70 external communication, 0x80 conclusion and 0x90 media.
 * Members with a zero top byte, such as the ProcCore_, HAL_Core_ and HAL_Audio_Core_ codes, fill
 * only the lower fields, so ORing one onto a region code keeps its region byte.
 */
namespace Ralvidor.Essentials
{
    /// <summary>
    /// Перечень кодов ошибок для диагностических функций программного интерфейса EEG-9
    /// </summary>
    public enum EEG9ErrorCode : uint
    {
        /// <summary>
        /// The three masks cover all 32 bits without overlap. Worked split: HAL_OpenFail |
        /// HAL_Core_OpenBusy = 0x01000024 | 0x00020000 = 0x01020024. ANDing that with Global_Mask
        /// gives 0x01000000 (HAL_Mask), with Core_Mask 0x00020000 (HAL_Core_OpenBusy), and with
        /// Main_Mask 0x0024, the low word of HAL_OpenFail.
        /// </summary>
        Global_Mask = 0xFF000000U,
        Core_Mask = 0x00FF0000U,
        Main_Mask = 0x0000FFFFU,

        /// <summary>Коды ошибок не определены.</summary>
        OK = 0x00000000U,

        #region Common

        /// <summary>
        /// Equals the Global_Mask byte of every Common code below, including the UpdateManager,
        /// Calibration and Resurrection ones. Only a whole-byte comparison isolates the region:
        /// (code &amp; Common_Mask) != 0 also holds for top bytes 0x30, 0x31, 0x32, 0x70 and 0x90,
        /// because each of them contains bit 0x10.
        /// </summary>
        Common_Mask = 0x10000000U,

        Common_Unknown = 0x10000001U,
        Common_ResetProhibited = 0x10000002U,
        Common_OpenedFormLimitReached = 0x10000003U,
        Common_MemoryLimitReached = 0x10000004U,
        Common_ScreenResolutionFail = 0x10000008U,
        Common_IPPMissing = 0x10000012U,
        Common_ProcessDLLInvalid = 0x10000013U,

        Common_PrintError = 0x10000020u,
        Common_PrinterSettingsError = 0x10000021u,

        Common_InvalidOS = 0x10000030u,

        Common_FileStorageNotAvailable = 0x10000040U,

        Common_AppOptionsChangesAlert = 0x10000080u,

        Common_BFB_Restricted_Alert = 0x10000090u,

        Common_CommandLine_UnknownParameter = 0x10000301u,
        Common_CommandLine_FormatNotSupported = 0x10000302u,
        Common_CommandLine_InvalidFileName = 0x10000303u,
        Common_CommandLine_PathAsFileName = 0x10000304U,

        /// <summary>
        /// Не удалось запустить приложение в режиме поддержки аппаратного ускорения через DirectX
        /// </summary>
        Common_RendererAccelleratedFailed = 0x10000A11u,
        /// <summary>
        /// Не удалось запустить приложение в стандартном режиме визуализации
        /// </summary>
        Common_RendererStandardFailed = 0x10000A12u,

        #endregion

        #region UpdateManager

        Common_UpdateManager_Unknown = 0x10002000u,
        Common_UpdateManager_RequestCanceled = 0x10002001u,
        Common_UpdateManager_ConnectFailure = 0x10002002u,
        Common_UpdateManager_NameResolutionFailure = 0x10002003u,
        Common_UpdateManager_Timeout = 0x10002004u,
        Common_UpdateManager_ReceiveFailure = 0x10002005u,
        Common_UpdateManager_UpdateDirectoryNotFound = 0x10002006U,
        Common_UpdateManager_UpdateDirectoryIsEmpty = 0x10002007U,

        #endregion

        #region MenuPrr

        Common_Calibration_ScriptError = 0x1000A001U,

        #endregion

        #region  Resurrection

        Common_Resurrection_Acknowledge = 0x1000B001U,

        #endregion

        #region File subsystem (Блок 20000000...). File module (CORE\FILE\...).

        /// <summary>
        /// File codes group by the upper hex digit of the low byte: 0x1x for existence, signature,
        /// version, size and session checks, 0x2x for package, file name and access, 0x3x for
        /// memory and block layout, and 0x4x for disk space, size limit, I/O and sharing.
        /// </summary>
        File_Mask = 0x20000000U,

        File_Unknown = 0x20000001U,

        File_FileMissing = 0x20000010U,
        File_SignatureFail = 0x20000011U,
        File_VersionTooOldFail = 0x20000012U,
        File_VersionTooNewFail = 0x20000013U,
        File_ZeroSize = 0x20000014U,
        File_NoSessions = 0x2000001AU,

        File_PackageCorrupted = 0x20000022U,
        File_PackageRootReadFail = 0x20000023U,
        File_PackageRootWriteFail = 0x20000024U,

        File_FileNameInvalid = 0x20000025U,

        File_ReadUnauthorizedAccess = 0x20000026u,
        File_ReadAccessDenied = 0x20000027u,
        File_CreateUnauthorizedAccess = 0x20000028u,
        File_CreateAccessDenied = 0x20000029u,

        File_MemoryAllocationError = 0x20000030U,
        File_BlockMisAlign = 0x2000003AU,
        File_ReadOutOfMemory = 0x2000003BU,
        File_WriteOutOfMemory = 0x2000003CU,

        File_NoFreeSpaceToCreateFile = 0x20000041U,
        File_NoFreeSpaceToWriteFile = 0x20000042U,
        File_ExceedFileSizeLimit = 0x20000043U,
        File_NonNTFSWarning = 0x20000044U,

        File_ReadIOError  = 0x20000045u,
        File_WriteIOError  = 0x20000046u,
        File_WriteFileOccupiedHere  = 0x20000047u,
        File_ReadSharingViolation  = 0x20000048u,
        File_WriteSharingViolation  = 0x20000049u,

        #endregion

        #region Processing

        /// <summary>
        /// The top byte is 0x40, but the Trends codes use 0x41, so two tests disagree on them:
        /// 0x41000001 &amp; Global_Mask = 0x41000000, which is not ProcessingMask, yet 0x41000001
        /// &amp; ProcessingMask = 0x40000000. Bit 0x40 is also set in the ERP (0x60) and external
        /// communication (0x70) bytes.
        /// </summary>
        ProcessingMask = 0x40000000U,
        Processing_NotCalculated = 0x40000001U,
        Processing_CalculationInProgress = 0x40000002U,
        Processing_NoChannels = 0x40000003U,
        Processing_NoTypedChannels = 0x40000004U,
        Processing_NoData = 0x40000005U,

        Processing_DataSourceInvalid = 0x4000000AU,
        Processing_SessionInvalid = 0x4000000BU,

        /// <summary>
        /// These two codes and the IPP codes below set bit 0x1000 of the low word, the bit carried
        /// by Processing_CleanUpRequiredMask (0x40001000). For example, 0x40001010 &amp; 0x40001000
        /// = 0x40001000, while Processing_NotCalculated gives 0x40000001 &amp; 0x40001000 =
        /// 0x40000000. The bit is also set in the 0x3xxx, 0x5xxx, 0x7xxx and 0xFxxx blocks, because
        /// those digits contain 0x1.
        /// </summary>
        Processing_OutOfMemory = 0x40001010U,
        Processing_Unknown = 0x40001011U,

        // Ralvidor.IPP
        Processing_IPP_NotFound = 0x40001100U,
        Processing_IPP_Error = 0x40001101U,
        Processing_IPP_StatusError = 0x40001102U,
        Processing_IPP_OutOfMemory = 0x40001103U,

        // Ralvidor.Interval
        Processing_Interval_None = 0x40002001U,
        /// <summary>
        /// Together with Processing_Interval_None, the values 0x2001, 0x2003, 0x2004, 0x2010 and
        /// 0x2011 reuse the low words of Export_IntervalNone through Export_IntervalTooLong; only
        /// the top byte differs (0x40 versus 0x31). Neither region assigns 0x2002.
        /// </summary>
        Processing_Interval_Coincide = 0x40002003U,
        Processing_Interval_Swallowed = 0x40002004U,
        Processing_Interval_TooShort = 0x40002010U,
        Processing_Interval_TooLong = 0x40002011U,
        Processing_Interval_NoComplete = 0x40002012u,
        Processing_Interval_NotEnough = 0x40002013u,
        Processing_Interval_MultiSwallowed = 0x40002014u,
        Processing_Interval_MultiNoComplete = 0x40002015u,

        // Ralvidor.Bands.Arts
        Processing_Arts_NoMethods = 0x40003001U,
        /// <summary>
        /// The band codes split on the second-to-last hex digit: 0x300x for artefact methods and
        /// 0x301x for FIR filters, so 0x3002 and 0x3012 fall into different groups.
        /// </summary>
        Processing_Arts_FIR_Calc_Fail = 0x40003002U,

        // Ralvidor.Bands.FIR
        Processing_FIR_Custom_Fail = 0x40003010U,
        Processing_FIR_Indirect_Fail = 0x40003011U,
        Processing_FIR_Auto_Fail = 0x40003012U,
        Processing_FIR_Preloaded_Fail = 0x40003013U,
        Processing_FIR_Absent = 0x40003014U,

        // Processing_MapCalc (Maps calculations related errors)
        Processing_MapCalc_NotEnoughElectrodes = 0x40004001U,
        Processing_MapCalc_NotEnoughSingleRefs = 0x40004002U,
        Processing_MapCalc_ElectrodesTight = 0x40004003U,
        Processing_MapCalc_ElectrodesCoincide = 0x40004004U,
        Processing_MapCalc_CalculationError = 0x40004005U,

        // Processing_MapCalc (Maps calculations related errors)
        Processing_MapCalc_InvalidParameters = 0x40004006U,

        // Ralvidor.Bands
        Processing_Bands_None = 0x40004017U,

        // Columns
        Processing_Columns_None = 0x40004018u,

        // ModelPair
        Processing_Pairs_Off = 0x40004019u,
        Processing_Pairs_None = 0x4000401Au,
        Processing_Pairs_NoValid = 0x4000401Bu,

        // Bands removed
        Processing_Bands_CurrentRemoved = 0x4000401Cu,

        // Measures
        Processing_Measures_None = 0x4000401Du,

        // ICA
        Processing_ICA_ConvergeFailed = 0x40005001u,
        Processing_ICA_FilterInvalid = 0x40005003u,
        Processing_ICA_FewComponentCount = 0x40005010u,
        Processing_ICA_InitialCalculationFailed = 0x40005011u,
        Processing_ICA_InvalidDataEncountered = 0x40005012u,
        Processing_ICA_AffectionReset = 0x40005020u,

        // AutoDescription
        Procesing_AutoDescr_UnknownError = 0x40006000u,
        Procesing_AutoDescr_Canceled = 0x40006001u,
        Procesing_AutoDescr_VerfyResultFail = 0x40006002u,
        Procesing_AutoDescr_NoProbes = 0x40006003u,
        Procesing_AutoDescr_CreateReportFileError = 0x40006004u,

        // Processing_Picture
        Processing_Picture_OutOfMemory = 0x40006010u,

        // BFB
        Processing_BFB_NoBFBData = 0x40007000u,
        Processing_BFB_NoBFBBank = 0x40007001u,
        Processing_BFB_GatherSpectrumError = 0x40007002u,
        Processing_BFB_ProtocolError = 0x40007006u,
        Processing_BFB_StagesNone = 0x40007010u,
        Processing_BFB_StagesError = 0x40007011u,

        // CleanUp
        Processing_CleanUpRequiredMask = 0x40001000U,

        // Cancelation
        Processing_Cancelled = 0x4000F000U,

        #endregion

        #region ProcessingCore

        /// <summary>
        /// ProcCore_ codes carry neither a region nor a low word: ProcCore_Exp_NotLoaded &amp;
        /// Global_Mask = 0 and &amp; Main_Mask = 0. Their values coincide with HAL_Core_ and
        /// HAL_Audio_Core_ members; 0x00010000 is also HAL_Core_Open_BySerialFail and
        /// HAL_Audio_Core_WrongRIFFSignature. Enum.ToString on such a shared value may therefore
        /// return any of the names that share it.
        /// </summary>
        ProcCore_Exp_NotLoaded = 0x00010000U,
        ProcCore_Exp_NotCompilled = 0x00020000U,
        ProcCore_Exp_Empty = 0x00040000U,

        /// <summary>
        /// From here on, the core byte is grouped by its high hex digit: 0x1x brackets, 0x2x
        /// numbers, 0x5x identifiers, 0x6x variables, and 0xEx control characters, unexpected end
        /// and invalid character. Values within a group overlap in bits (0x11 contains 0x10), so
        /// the core byte must be compared as a whole rather than tested bit by bit.
        /// </summary>
        ProcCore_Exp_BracketsNotClosed = 0x00100000U,
        ProcCore_Exp_BracketsNotOpened = 0x00110000U,
        ProcCore_Exp_BracketsMisplacedClose = 0x00120000U,
        ProcCore_Exp_BracketsMisplacedOpen = 0x00130000U,

        ProcCore_Exp_NumberMisplaced = 0x00210000U,
        ProcCore_Exp_NumberNoFirstOperand = 0x00220000U,
        ProcCore_Exp_NumberInvalid = 0x00240000U,
        ProcCore_Exp_NumberMultipleDecimal = 0x00250000U,
        ProcCore_Exp_NumberTooBig = 0x00260000U,
        ProcCore_Exp_NumberDivisionNumberByZero = 0x00270000U,
        ProcCore_Exp_NumberDivisionZeroByZero = 0x00280000U,

        ProcCore_Exp_IdentifierMisplaced = 0x00510000U,
        ProcCore_Exp_IdentifierInvalid = 0x00540000U,
        ProcCore_Exp_IdentifierNotFound = 0x005A0000U,

        ProcCore_Exp_VariableWrongNaming = 0x00600000U,
        ProcCore_Exp_VariableDuplicate = 0x00610000U,
        ProcCore_Exp_VariableCrossReference = 0x00620000U,
        ProcCore_Exp_VariableSelfReference = 0x00630000U,
        ProcCore_Exp_VariableAmbiguity = 0x00640000U,

        ProcCore_Exp_ControlCharMisplaced_Equal = 0x00E00000U,
        ProcCore_Exp_ControlCharMisplaced_Semicolon = 0x00E10000U,

        ProcCore_Exp_Unexpected_End = 0x00E20000U,

        ProcCore_Exp_CharacterInvalid = 0x00EF0000U,

        #endregion

        #region Trends

        /// <summary>
        /// Trends use region byte 0x41, one above processing. Their low words 0x0001–0x0005 are
        /// counted separately from the 0x40 region's, so 0x41000001 and 0x40000001 are different
        /// codes.
        /// </summary>
        Processing_Trends_Recalc_NothingValidToRecalc = 0x41000001U,
        Processing_Trends_Recalc_NotReasonable = 0x41000002U,
        Processing_Trends_Rebuild_NoRequiredChannel = 0x41000003U,
        Processing_Trends_TooFewData = 0x41000004U,
        Processing_Trends_Recalc_NotRequired = 0x41000005U,

        #endregion


        #region ERP

        //Common for EEG9 and Ralvidor.ERP.Presentation
        ERP_Comm_Mask = 0x60000000U,

        /// <summary>
        /// ERP codes fill two low-word blocks, 0x1000–0x100C and 0x200A–0x2014; 0x2001–0x2009 are
        /// unassigned. ERP_Comm_Mask equals the region byte 0x60, which contains bits 0x40 and
        /// 0x20, so code &amp; ProcessingMask and code &amp; File_Mask are both nonzero for ERP
        /// codes.
        /// </summary>
        ERP_Comm_AlreadyHeveERPTestInExamination = 0x60001000U,
        ERP_Comm_WrongDisplay = 0x60001001U,
        ERP_Comm_WrongTest = 0x60001002U,
        ERP_Comm_TrialPresentationBreakedOutsideTheProgram = 0x60001003U,
        ERP_Comm_TrialMissed = 0x60001004U,
        ERP_Comm_PostProcessError = 0x60001005U,
        ERP_Comm_PresentationModuleLoadFailed = 0x60001006U,
        ERP_Comm_ProtectionRestricted = 0x60001007U,
        ERP_Comm_ConstComponentsDeleteWaitError = 0x60001008U,
        ERP_Comm_InputCompositeChannelNotExistError = 0x60001009U,

        ERP_Exclude_Trials_Message = 0x6000100AU,
        ERP_ResolutionsNotSupported = 0x6000100BU,
        ERP_IpNotPopulate = 0x6000100CU,

        //Only for EEG9
        ERP_NotAllCalibrationStimulsPresented = 0x6000200AU,
        ERP_Polarity = 0x6000200BU,
        ERP_LowAmplitudeSignal = 0x6000200CU,
        ERP_SoundcardNotFound = 0x6000200DU,
        ERP_Unknown = 0x6000200EU,
        ERP_AttitudeSignalNoize = 0x6000200FU,
        ERP_FileNotExist = 0x60002010U,

        //Only for Ralvidor.ERP.Presentation
        ERP_Comm_WrongTestDurations = 0x60002011U,

        //This event is fired by the ERP Presentation module when the first stimul of any type have been detected.
        ERP_Comm_StartStimulDetect = 0x60002012U,
        ERP_AudioFormatNotSupported = 0x60002013U,
        ERP_AudioExclusiveModeNotSupported = 0x60002014U,

        #endregion
        #region External Communication Functions

        ExternalComm_Mask = 0x70000000U,
        ExternalComm_Database_PipeNotAvailable = 0x70000100U,
        ExternalComm_Database_TransferInterrupted = 0x70000101U,
        ExternalComm_Database_UnknownError = 0x70000102U,

        //Database add-on database error code
        ExternalComm_Database_FoundDBModuleError = 0x70000103U,

        //Database add-on module interface error
        ExternalComm_Database_FoundLocalModuleError = 0x70000104U,

        //Database add-on helper module interface error(JValue COM object)
        ExternalComm_Database_FoundDBProcessModuleError = 0x70000105U,

        //Database request completion timeout
        ExternalComm_Database_CommunicationTimeoutError = 0x70000106U,

        //Document server unknown error(should never happen)
        ExternalComm_Database_DocumentServer_UnknownError = 0x70000110U,

        //Document server operation not supported
        ExternalComm_Database_DocumentServer_OperationNotSupported = 0x70000111U,

        //File that must to be transferred was found but can not be opened by the document server.
        //Experiment can not be saved into the database for that reason.
        ExternalComm_Database_DocumentServer_FileOpenError = 0x70000112U,

        //File that must to be transferred was not found by the document server
        ExternalComm_Database_DocumentServer_FileNotFound = 0x70000113U,

        //File that must to be transferred is too big
        ExternalComm_Database_DocumentServer_FileIsTooBig = 0x70000114U,

        //File that must to be transferred has been opened by the document server with the default application error
        ExternalComm_Database_DocumentServer_ExecuteInDefaultApplicationError = 0x70000115U,

        //Operation has not been permitted for current user(possible insufficient rights)
        ExternalComm_Database_DocumentServer_OperationNotPermittedForCurrentUser = 0x70000116U,

        //WebEEGManager add-on unknown error(should never happen)
        ExternalComm_WebEEGManager_UnknownError = 0x70000200U,

        //Unsupported Microsoft Word version(suport for the version up to 2007 is required)
        ExternalComm_WebEEGManager_UnsupportedMSWordVersion = 0x70000201U,

        //Microsoft Word was not found; Word viewer is not supported
        ExternalComm_WebEEGManager_MSWordNotFound = 0x70000202U,

        //Template file not found
        ExternalComm_WebEEGManager_TemplateFileNotFound = 0x70000204U,

        //Invalid PAT file structure or version
        ExternalComm_WebEEGManager_InvalidPatDataFile = 0x70000205U,

        //Conclusion has not been opened successfully so can be corrupted
        ExternalComm_WebEEGManager_ConclusionOpenWarning = 0x70000206U,

        //"File conclusion.rtf can not be opened by an application
        ExternalComm_WebEEGManager_FileOpenError = 0x70000207U,

        //File conclusion.rtf has been opened by the default application error
        ExternalComm_WebEEGManager_ExecuteInDefaultApplicationError = 0x70000208U,

        //File conclusion.rtf is too big
        ExternalComm_WebEEGManager_FileIsTooBig = 0x70000209U,

        //Operation not supported (inner logical error)
        ExternalComm_WebEEGManager_OperationNotSupported = 0x7000020AU,

        // Conclusion save as converted file error
        ExternalComm_WebEEGManager_SaveAsConvertedFileError = 0x7000020BU,
        ExternalComm_WebEEGManager_RpcECallRejected = 0x7000020CU,
        ExternalComm_WebEEGManager_UnknownMSWordError = 0x7000020DU,

        //Check on current time error
        ExternalComm_Protector_Time_Expired = 0x70001010U,
        ExternalComm_Protector_Time_Expired_Soon = 0x70001011U,
        ExternalComm_Protector_Time_ServiceError = 0x70001012U,

        #endregion
        #region Conclusion

        /// <summary>
        /// ConclusionMask uses the highest bit, 0x80000000. It fits only because the underlying
        /// type is uint: with an int base, this literal and those of Media_Mask and End would not
        /// convert to the enum.
        /// </summary>
        ConclusionMask = 0x80000000U,
        Conclusion_StartNew = 0x80001001U,
        Conclusion_Restart = 0x80001002U,

        Conclusion_NoEntires = 0x80008001U,

        Conclusion_NotLoaded = 0x80008002U,

        Conclusion_XMLSyntaxError = 0x80008010U,
        Conclusion_XMLDeserializeError = 0x80008011U,

        Conclusion_LabelNotFound = 0x80001010U,
        Conclusion_LabelNotDefined = 0x80001011U,
        Conclusion_LabelDuplicate = 0x80000012U,
        Conclusion_LabelReserved = 0x80001014U,
        Conclusion_InvalidMoveOperator = 0x80001020U,

        Conclusion_OperatorDuplicate = 0x80001050U,
        Conclusion_OperatorMoveConfuse = 0x80001051U,
        Conclusion_OperatorInvalid = 0x80001052U,
        Conclusion_OperatorActionInvalid = 0x80001053U,
        Conclusion_OperatorActionIllegal = 0x80001054U,

        Conclusion_Infinity = 0x80001029U,

        Conclusion_StackEmpty = 0x80001030U,
        Conclusion_StackNotEmpty = 0x80000031U,

        Conclusion_End = 0x80000100U,

        /// <summary>
        /// Both masks test a single low-word bit and have a zero top byte. For bit 0x1000:
        /// 0x80001010 &amp; 0x00001000 = 0x1000, while Conclusion_End gives 0x80000100 &amp;
        /// 0x00001000 = 0. The publish codes 0x3001–0x3004 also have this bit, because 0x3 contains
        /// 0x1.
        /// </summary>
        Conclusion_RequiredEntryID_Mask = 0x00001000U,
        /// <summary>
        /// Among the Conclusion codes, bit 0x8000 is set only in NoEntires, NotLoaded,
        /// XMLSyntaxError and XMLDeserializeError (0x80008001, 0x80008002, 0x80008010, 0x80008011).
        /// For example, 0x80008002 &amp; 0x00008000 = 0x8000, while 0x80001001 gives 0.
        /// </summary>
        Conclusion_CriticalError_Mask = 0x00008000U,

        Conclusion_Template_OpenWithDefaultProgramError = 0x80002000U,

        Conclusion_MSWordInteropService_UnknownError = 0x80000400U,
        Conclusion_MSWordInteropService_FileOpenError = 0x80000401U,
        Conclusion_MSWordInteropService_ExecuteInDefaultApplicationError = 0x80000402U,
        Conclusion_MSWordInteropService_FileIsTooBig = 0x80000403U,
        Conclusion_MSWordInteropService_OperationNotSupported = 0x80000404U,
        Conclusion_MSWordInteropService_ApplicationNotFound = 0x80000405U,
        Conclusion_MSWordInteropService_SaveAsConvertedFileError = 0x80000406U,

        Conclusion_Publish_CommonError = 0x80003001U,
        Conclusion_Publish_ClipboardError = 0x80003002U,
        Conclusion_Publish_OutOfMemory = 0x80003003U,
        Conclusion_Publish_FileCreateError = 0x80003004U,
        #endregion

        #region HAL

        /// <summary>
        /// HAL region byte 0x01. The audio byte 0x03 contains it, so 0x03000002 &amp; HAL_Mask =
        /// 0x01000000; comparing code &amp; Global_Mask with HAL_Mask keeps audio codes out.
        /// </summary>
        HAL_Mask = 0x01000000U,

        HAL_Unknown = 0x01000001U,
        HAL_Unsupported = 0x01000002U,

        HAL_AlreadyOpened = 0x01000011U,
        HAL_AlreadyPowered = 0x01000012U,
        HAL_AlreadyStarted = 0x01000013U,

        HAL_NotOpened = 0x01000015U,
        HAL_NotPowered = 0x01000016U,
        HAL_NotStarted = 0x01000017U,

        HAL_DetectRestricted = 0x01000018U,
        HAL_IdentifyRestricted = 0x01000019U,

        HAL_AdapterFail = 0x0100001AU,

        HAL_EnumerateFail = 0x01000020U,
        HAL_EnumerateNoDevices = 0x01000021U,

        HAL_DescriptionFail = 0x01000022U,
        HAL_SerialFail = 0x01000023U,

        HAL_OpenFail = 0x01000024U,
        HAL_CloseFail = 0x01000025U,
        HAL_ProtocolFail = 0x01000026U,
        HAL_AuthorizationFail = 0x01000027U,
        HAL_AuthorizationLoginFail = 0x01000028U,
        HAL_StorageFail = 0x01000029U,

        HAL_PowerBatteryFail = 0x01000030U,
        HAL_PowerWiredFail = 0x01000031U,
        HAL_PowerUSBFail = 0x01000032U,

        HAL_IdentifyFail = 0x01000035U,
        HAL_StartFail = 0x01000036U,
        HAL_SetupFail = 0x01000037U,
        HAL_ScanFail = 0x01000038U,

        HAL_ThreadFail = 0x01000039U,
        HAL_ResourceFail = 0x0100003AU,

        HAL_KeepConnectionFail = 0x0100003BU,

        HAL_MemoryReadFail = 0x01000051U,
        HAL_MemoryWriteFail = 0x01000052U,

        HAL_Library_FTDIFail = 0x010000F0U,
        HAL_Library_SmartFail = 0x010000F1U,
        HAL_Library_NVXFail = 0x010000F2U,
        HAL_Library_BLEFail = 0x010000F3U,

        /// <summary>
        /// Firmware codes use low words 0x2001–0x2008, away from the 0x00xx device codes. Firmware
        /// causes in the core byte are the separate HAL_Core_FW_ values 0x21–0x26.
        /// </summary>
        HAL_FW_FileAbsent = 0x01002001U,
        HAL_FW_FileError = 0x01002002U,
        HAL_FW_FileReadError = 0x01002003U,
        HAL_FW_MemoryWriteError = 0x01002004U,
        HAL_FW_MemoryWriteInitError = 0x01002005U,
        HAL_FW_ModeError = 0x01002006U,
        HAL_FW_UnknownError = 0x01002007U,
        HAL_FW_FileAbsentInArchive = 0x01002008U,

        /// <summary>
        /// HAL_Core_ values fill only the Core_Mask byte and share numbers with ProcCore_ codes;
        /// 0x00100000 is both HAL_Core_NVXLibraryFail and ProcCore_Exp_BracketsNotClosed. The core
        /// bytes in use are 0x01–0x16 except 0x0D, then 0x1A–0x1C, 0x21–0x26, 0x30–0x35 and
        /// 0x40–0x42.
        /// </summary>
        HAL_Core_Open_BySerialFail = 0x00010000U,
        HAL_Core_OpenBusy = 0x00020000U,
        HAL_Core_SerialFail = 0x00030000U,
        HAL_Core_ParametersFail = 0x00040000U,
        HAL_Core_CloseFail = 0x00050000U,
        HAL_Core_PurgeFail = 0x00060000U,
        HAL_Core_ReadFail = 0x00070000U,
        HAL_Core_TimeOut = 0x00080000U,
        HAL_Core_WriteFail = 0x00090000U,
        HAL_Core_DataMismatch = 0x000A0000U,
        HAL_Core_GetRxFail = 0x000B0000U,
        HAL_Core_Overflow = 0x000C0000U,
        HAL_Core_TickMiss = 0x000E0000U,
        HAL_Core_Idle = 0x000F0000U,
        HAL_Core_NVXLibraryFail = 0x00100000U,
        HAL_Core_Open_ByDescFail = 0x00110000U,
        HAL_Core_ScanRetryExceed = 0x00120000U,
        HAL_Core_ScanException = 0x00130000U,
        HAL_Core_ReferentsFail = 0x00140000U,
        HAL_Core_Terminated = 0x00150000U,
        HAL_Core_SamplingRateFail = 0x00160000U,

        HAL_Core_AdapterFail = 0x001A0000U,
        HAL_Core_EnumerateFail = 0x001B0000U,
        HAL_Core_EnumerateNoDevices = 0x001C0000U,

        HAL_Core_FW_StatusFail = 0x00210000U,
        HAL_Core_FW_TimeOut = 0x00220000U,
        HAL_Core_FW_SignatureFail = 0x00230000U,
        HAL_Core_FW_ModeFail = 0x00240000U,
        HAL_Core_FW_CommandFail = 0x00250000U,
        HAL_Core_FW_FileLengthFail = 0x00260000U,

        HAL_Core_PowerLost = 0x00300000U,
        HAL_Core_SensorError = 0x00310000U,
        HAL_Core_SensorMissing = 0x00320000U,
        HAL_Core_PatientMissing = 0x00330000U,
        HAL_Core_SensorOK = 0x00340000u,

        HAL_Core_SlaveDeviceError = 0x00350000u,

        HAL_Core_TestSignalModeSwitchedInternally  = 0x00400000u,
        HAL_Core_SDCardStateChanged = 0x00410000u,
        HAL_Core_ElectrodeTypeChanged  = 0x00420000,

        #endregion

        #region Audio

        /// <summary>
        /// The audio region byte 0x03 equals HAL_Mask | Input_Mask (0x01 | 0x02), so a bit test
        /// against either mask also matches audio codes. The literal has no U suffix, but
        /// 0x03000000 fits int and converts as a constant.
        /// </summary>
        HAL_Audio_Mask = 0x03000000,

        HAL_Audio_ImpluseInvalid = 0x03000002U,
        HAL_Audio_WaveInvalid = 0x03000003U,
        HAL_Audio_WaveNotFound = 0x03000004U,

        /// <summary>
        /// Audio core causes use core bytes 0x01–0x09 and 0x10, the same numbers as ProcCore_ and
        /// HAL_Core_ values; 0x00050000 is also HAL_Core_CloseFail.
        /// </summary>
        HAL_Audio_Core_WrongRIFFSignature = 0x00010000U,
        HAL_Audio_Core_WrongWAVESignature = 0x00020000U,
        HAL_Audio_Core_WrongFORMATSignature = 0x00030000U,
        HAL_Audio_Core_WrongDATASignature = 0x00040000U,
        HAL_Audio_Core_NotSupported = 0x00050000U,
        HAL_Audio_Core_PCMNotSupported = 0x00060000U,
        HAL_Audio_Core_SamplingRateNotSupported = 0x00070000U,
        HAL_Audio_Core_BitsPerSampleNotSupported = 0x00080000U,
        HAL_Audio_Core_ChannelNumberNotSupported = 0x00090000U,
        HAL_Audio_Core_ChunkHeaderCorrupted = 0x00100000U,

        #endregion

        #region Media

        /// <summary>
        /// Media region byte 0x90 holds bits 0x80 and 0x10, so 0x90001001 &amp; ConclusionMask and
        /// 0x90001001 &amp; Common_Mask are both nonzero. Low words group as 0x10xx for device and
        /// recording, 0xA02x for the trimmer, and 0xA03x for ONVIF.
        /// </summary>
        Media_Mask = 0x90000000U,

        Media_ConnectError_Ack = 0x90001001U,
        Media_RecordStartFail = 0x90001002U,
        Media_DeviceNotSelected_Ack = 0x90001003U,
        Media_KeyFeatureDisabled_Ack = 0x90001004U,

        Media_CameraBroadcastFail = 0x90001010U,

        Media_Trimmer_Error_NoSegments = 0x9000A021U,
        Media_Trimmer_Error_IntervalFail = 0x9000A022U,
        Media_Trimmer_Error_TrimmerFail = 0x9000A023U,

        Media_Onvif_Error_Unknown = 0x9000A031U,
        Media_Onvif_Error_EndpointNotFound = 0x9000A032U,
        Media_Onvif_Error_ProtocolError = 0x9000A033U,
        Media_Onvif_Error_FailedAuthentication = 0x9000A034U,

        #endregion

        #region Input

        Input_Mask = 0x02000000U,

        Input_MontageNonconformance = 0x02000002U,
        Input_MontageNoChannels = 0x02000004U,
        Input_MontageInvalidChannels = 0x02000005U,

        Input_ImpedanceTestUnsupported = 0x02000006U,

        Input_NothingDetected = 0x02000008U,
        Input_MultipleDetected = 0x02000009U,

        Input_Device_Non_Con = 0x0200000AU,
        Input_Device_Count_Non_Con = 0x0200000BU,

        Input_DeviceInvalidMaster = 0x2000000CU,
        Input_DeviceRecordingInternally = 0x0200000DU,
        Input_DeviceNotRecordingInternally = 0x0200000EU,
        Input_Device_Non_Con_Impedance = 0x0200000FU,

        Input_ReferentUndetermined = 0x02000017U,
        Input_ReferentNotComply = 0x02000018U,

        Input_AmbulatoryReady = 0x02000020U,
        Input_Ambulatory_Disk_No_Disk = 0x02000022U,
        Input_Ambulatory_Disk_No_Files = 0x02000023U,
        Input_Ambulatory_Disk_No_File = 0x02000024U,
        Input_Ambulatory_Complete = 0x02000025U,

        Input_SwitchRecordStateFail = 0x0200002FU,

        Input_StimulatorNotSet = 0x02000101u,

        Input_FatalTickMiss = 0x02008031U,
        Input_FatalDataCorrupt = 0x02008032U,
        Input_FatalDataErrorLevel = 0x02008033U,
        Input_FatalIdle = 0x02008035U,

        /// <summary>
        /// Warning and critical levels differ in flag bits, not by one: 0x02001040 has bit 0x1000
        /// and 0x02008041 has bit 0x8000. So BatteryCritical &amp; Input_Critical_Mask = 0x8000,
        /// while BatteryWarning gives 0. RecordSpaceLow and RecordSpaceCritical (0x1050 and 0x8051)
        /// follow the same scheme, as do the Fatal codes and RecordWriteError, which have bit
        /// 0x8000.
        /// </summary>
        Input_BatteryWarning = 0x02001040U,
        Input_BatteryCritical = 0x02008041U,

        Input_RecordSpaceLow = 0x02001050U,
        Input_RecordSpaceCritical = 0x02008051U,

        Input_RecordWriteError = 0x0200805FU,

        Input_ConnectionSensorError = 0x02000060U,
        Input_ConnectionPatientError = 0x02000061U,
        Input_ConnectionStimulatorError = 0x02000063U,

        Input_ImpedanceHotSwitchInRecModeProhibited = 0x02000070U,

        Input_InternalDiskFull = 0x02000080U,

        /// <summary>
        /// The calibration codes share 0x0F00 in the low word: each of 0x02000F01–0x02000F13 ANDed
        /// with Input_Calibration_Mask (0x02000F00) returns that mask. No other Input code does.
        /// </summary>
        Input_Calibration_NotFound = 0x02000F01U,
        Input_Calibration_Absent = 0x02000F10U,
        Input_Calibration_ReadError = 0x02000F11U,
        Input_Calibration_Mismatch = 0x02000F12U,
        Input_Calibration_CheckSumFail = 0x02000F13U,
        /// <summary>
        /// CAL, XML and ROM are bits 0x1000, 0x2000 and 0x4000, and none of them is set in the five
        /// calibration codes. ORing one on keeps the calibration bits readable: 0x02000F11 |
        /// 0x00002000 = 0x02002F11, and ANDing that with Input_Calibration_Mask still yields
        /// 0x02000F00.
        /// </summary>
        Input_Calibration_CAL_Mask = 0x00001000U,
        Input_Calibration_XML_Mask = 0x00002000U,
        Input_Calibration_ROM_Mask = 0x00004000U,
        Input_Calibration_Mask = 0x02000F00,
        Input_Calibration_Mode_Mask = 0x00100000U,

        Input_Critical_Mask = 0x00008000U,

        #endregion

        #region PlugIns, and Data Import \ Export Filters Common For All File Formats

        /// <summary>
        /// Plug-in region byte 0x30. The Export (0x31) and Import (0x32) bytes contain its bits, so
        /// 0x31000001 &amp; Plugins_Mask = 0x30000000; only a Global_Mask comparison separates
        /// PlugIn_ codes from export and import. Likewise, 0x32000001 &amp; Export_Mask =
        /// 0x30000000, which is not Export_Mask.
        /// </summary>
        Plugins_Mask = 0x30000000U,

        // ####### Экспортирование данных
        Export_Mask = 0x31000000U,

        /// <summary>
        /// Export and Import give the same names to the generic low words 0x01–0x07, 0x09, 0x0B and
        /// 0x0D. 0x08 and 0x0A differ between them, and 0x0C, 0x0E and 0x0F exist only for import.
        /// </summary>
        Export_FilepathTooLong = 0x31000001U,
        Export_NoPrivilegies = 0x31000002U,
        Export_OutOfMemory = 0x31000003U,
        Export_OpenIOError = 0x31000004U,
        Export_OpenUnknown = 0x31000005U,
        Export_NoDiskSpaceCreateError = 0x31000006U,
        Export_NoDiskSpaceWriteError = 0x31000007U,
        Export_NoParameters = 0x31000008U,
        Export_WriteIOError = 0x31000009U,
        Export_WriteUnknown = 0x3100000AU,
        Export_UnknownFormat = 0x3100000BU,
        Export_FilePathInvalid = 0x3100000DU,

        // Проблемы непосредственно с интервалом
        Export_No_Channels = 0x31001001U,
        Export_RewriteFile_Ask = 0x31001012u,
        Export_Cancelled = 0x310010FFU,

        Export_IntervalNone = 0x31002001U,
        Export_IntervalCoincide = 0x31002003U,
        Export_IntervalSwallowed = 0x31002004U,
        Export_IntervalTooShort = 0x31002010U,
        Export_IntervalTooLong = 0x31002011U,
        Export_FullIntervalSwallowed = 0x31002012,


        /// <summary>
        /// Members without an initializer take the previous value plus one: TooManyInputChans =
        /// 0x31003103, TooManyERP = 0x31003106, and InvalidReferentComb through FormatLimitations =
        /// 0x31003110–0x31003113. Inserting or reordering a member here shifts every implicit value
        /// after it, up to the next explicit one.
        /// </summary>
        Export_WinEEG_TooManyViewChans = 0x31003102,
        Export_WinEEG_TooManyInputChans,
        Export_WinEEG_NoBioChannel = 0x31003105,
        Export_WinEEG_TooManyERP,
        Export_WinEEG_NoRawData = 0x3100310c,
        Export_WinEEG_Unknown = 0x3100310F,
        Export_WinEEG_InvalidReferentComb,
        Export_WinEEG_InvalidLeadReferent,
        Export_WinEEG_NonRegisteredReferents,
        Export_WinEEG_FormatLimitations,

        /// <summary>
        /// Format-specific export codes encode the format in the low word's upper byte: 0x31
        /// WinEEG, 0x32 WinHRV, 0x35 EDF, 0x37 BrainLoc, 0x39 Loreta, 0x3C video. The implicit
        /// members below give BrainLoc_TooLargeBlock 0x31003702 and the Loreta duplicate-referent
        /// code 0x3100390E.
        /// </summary>
        Export_WinHRV_SelectBIOChannel = 0x31003201,

        Export_EDF_Prohibited = 0x31003501,

        Export_BrainLoc_NotEnoughViewChans = 0x31003701,
        Export_BrainLoc_TooLargeBlock,

        Export_Loreta_AccessToDirectory = 0x31003902,
        Export_Loreta_ToLittleChannels = 0x3100390D,
        Export_Loreta_MoreThanOneRefOfChannelsHasDublicates,

        Export_Video_Unknown = 0x31003C01,

        // ####### Импортирование данных
        Import_Mask = 0x32000000U,

        Import_FilepathTooLong = 0x32000001U,
        Import_NoPrivilegies = 0x32000002U,
        Import_OutOfMemory = 0x32000003U,
        Import_OpenIOError = 0x32000004U,
        Import_OpenUnknown = 0x32000005U,
        Import_NoDiskSpaceCreateError = 0x32000006U,
        Import_NoDiskSpaceWriteError = 0x32000007U,
        Import_FileAbsent = 0x32000008U,
        Import_WriteIOError = 0x32000009U,
        Import_Restricted = 0x3200000AU,
        Import_UnknownFormat = 0x3200000BU,
        Import_SourceStreamFail = 0x3200000CU,
        Import_FilePathInvalid = 0x3200000DU,
        Import_NotAvailable = 0x3200000EU,
        Import_Empty = 0x3200000FU,

        // WinEEG
        Import_WinEEG_HeaderReadError = 0x32003201U,
        /// <summary>
        /// Import format codes follow their own numbering of that byte: 0x32 WinEEG, 0x34 MDFF,
        /// 0x36 EDF, 0x3A Smart, 0x3B REC, 0x3C MDFX.
        /// </summary>
        Import_WinEEG_NotSupportedVersion = 0x32003208,
        Import_WinEEG_Unknown = 0x3200320F,

        // MDFF
        Import_MDFF_HeaderReadError = 0x32003401U,
        Import_MDFF_StructureError = 0x32003402U,

        // EDF
        Import_EDF_HeaderReadError = 0x32003601U,
        Import_EDF_SignatureError = 0x32003602U,
        Import_EDF_DifferentSamplingFreqs = 0x32003603U,
        Import_EDF_TooManyComplexChannels = 0x32003604u,
        Import_EDF_ParseError = 0x32003605u,

        // Smart
        Import_Smart_HeaderReadError = 0x32003A01U,
        Import_Smart_HeaderSignatureError = 0x32003A02U,
        Import_Smart_SignalPacketReadError = 0x32003A03U,
        Import_Smart_HeaderProcessError = 0x32003A04U,
        Import_Smart_Info_ReferentVaries = 0x32003A05U,
        Import_Smart_Info_ReferentUndetermined = 0x32003A06U,
        Import_Smart_Info_TicksSkipped = 0x32003A07U,

        // REC
        Import_REC_HeaderReadError = 0x32003B01U,
        Import_REC_ParseError = 0x32003B02U,

        Import_MDFX_OpenSourceErrorUnkonwn = 0x32003C01U,

        #endregion

        #region Внешние программы и плагины

        /// <summary>
        /// PlugIn_ codes have a top byte of exactly 0x30, equal to Plugins_Mask, and low words
        /// 0x60xx; PlugInRealTime_DataTransfer_Down uses 0x7001. These literals have no U suffix,
        /// but they are below 0x80000000, so they fit int.
        /// </summary>
        PlugIn_PlugInNotSelected = 0x30006001,
        PlugIn_ProcessExecutableNotFound = 0x30006009,
        PlugIn_ExecutableNotFound = 0x30006010,
        PlugIn_ExecutableNotDefined = 0x30006011,
        PlugIn_ExecutablePathError = 0x30006012,
        PlugIn_NotAllowed_InInput = 0x30006018,
        PlugIn_NotAllowed_InBrowse = 0x30006019,
        PlugIn_NotAllowed_InReview = 0x3000601a,
        PlugIn_ExecutableStartError = 0x3000601F,
        PlugIn_CommandLineParameterUnknown = 0x30006020,
        PlugIn_SourceFileNotAvailable = 0x30006030,
        PlugIn_InternalConvertError = 0x30006031,
        PlugIn_TargetFileNotAvailable = 0x30006032,

        PlugIn_NoDataToExport = 0x30006033u,

        PlugInRealTime_DataTransfer_Down = 0x30007001u,
        #endregion

        #region End Of Enum - guaranteed the enum is 32 bit size (Last member of enumeration)

        /// <summary>
        /// End equals uint.MaxValue with every bit set, so code &amp; End returns the code
        /// unchanged. No region code uses top byte 0xFF.
        /// </summary>
        End = 0xFFFFFFFF

        #endregion
    }
}
