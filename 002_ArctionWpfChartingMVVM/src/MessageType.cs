/*
 * Numeric codes that say what kind of problem or state change a chart message reports. They run
 * from allocation and property errors, through rendering device, shader and buffer trouble, to
 * file and licensing failures. Only Unknown has an explicit value; every later member takes the
 * previous value plus one, so the numbers follow declaration order.
 */
using System;
using System.Linq;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Detailed information about the type of the ChartMessage event
	/// </summary>
	[Serializable()]
	[System.ComponentModel.Description("Detailed information about the type of the ChartMessage event")]
	public enum MessageType
	{
		/// <summary>
		/// Zero is both Unknown and the default of an unset MessageType field, so a message whose
		/// type was never assigned reads as Unknown.
		/// </summary>
		[System.ComponentModel.Description("Unknown message type")]
		Unknown = 0,

		/// <summary>
		/// Implicit numbering starts here: MemoryAllocationError is 1, InvalidPropertySetting 2 and
		/// InvalidSeriesResolverDataWithSeriesEventMarker 3.
		/// </summary>
		[System.ComponentModel.Description("Unable to allocate memory for operation")]
		MemoryAllocationError,

		[System.ComponentModel.Description("Invalid property value has been set")]
		InvalidPropertySetting,

		[System.ComponentModel.Description("Series data X coordinate to Y coordinate resolver data has become invalid, because points have been added")]
		InvalidSeriesResolverDataWithSeriesEventMarker,

		[System.ComponentModel.Description("You are requesting a tracking operation on a series, that is not trackable (does not implement ITrackable)")]
		SeriesIsNotTrackable,

		[System.ComponentModel.Description("Samples use different format than you try to use")]
		SampleFormatMismatch,

		[System.ComponentModel.Description("Data point type mismatch")]
		DataPointTypeMismatch,

		[System.ComponentModel.Description("The selected feature can't be used with logarithmic axis")]
		InvalidLogAxisOperation,

		/// <summary>
		/// ShaderModel3NotSupported is 8 and RenderDeviceCreateFailed 9, the first codes about
		/// rendering capability in the list.
		/// </summary>
		[System.ComponentModel.Description("Shader model 3 is not supported by the GPU. Some parts of the chart cannot be drawn as intended")]
		ShaderModel3NotSupported,

		[System.ComponentModel.Description("Render device create failed.")]
		RenderDeviceCreateFailed,

		[System.ComponentModel.Description("Saving to file failed.")]
		SaveToFileFailed,

		[System.ComponentModel.Description("Canceled svg rendering.")]
		CancelSVGRendering,

		[System.ComponentModel.Description("EndUpdate() is called more often than BeginUpdate().")]
		BeginUpdateEndUpdateCallCountMismatch,

		[System.ComponentModel.Description("Copying to clipboard failed.")]
		CopyToClipboardFailed,

		[System.ComponentModel.Description("Invalid save file format. E.g. one can't save 3D graph as vector.")]
		InvalidSaveFileFormat,

		/// <summary>
		/// Counting on from 1, AssemblyNotFound is 15 and DataBindingCollectionMisuse 16. Moving or
		/// inserting any member above shifts every value below it.
		/// </summary>
		[System.ComponentModel.Description("Assembly not found.")]
		AssemblyNotFound,

		[System.ComponentModel.Description("IsBindableDataUsed is 'true' but non-bindable data collection (e.g. PointLineSeries.Points) is modified instead of bindable data collection (e.g. PointLineSeries.PointsWpf).")]
		DataBindingCollectionMisuse,

		/// <summary>
		/// InvalidAxisIndexForSeries (17), InvalidSegmentForYAxis (18) and InvalidOwnerViewForItem
		/// (19) cover items tied to the wrong axis, segment or view.
		/// </summary>
		[System.ComponentModel.Description("Axis index for axis related item is invalid.")]
		InvalidAxisIndexForSeries,

		[System.ComponentModel.Description("Segment or segment index for y-axis is invalid.")]
		InvalidSegmentForYAxis,

		[System.ComponentModel.Description("Item view differs from drawing view.")]
		InvalidOwnerViewForItem,

		[System.ComponentModel.Description("Volume Model is too big.")]
		VolumeModelError,

		[System.ComponentModel.Description("Volume model is not found.")]
		VolumeModelNotFound,

		/// <summary>
		/// LicensingError is 22; EventSystemError follows at 23.
		/// </summary>
		[System.ComponentModel.Description("License error")]
		LicensingError,

		[System.ComponentModel.Description("Problem delivering or calling client side event handlers.")]
		EventSystemError,

		[System.ComponentModel.Description("Problem occurred when graphics object tried to draw the image.")]
		DrawingOfImageFailed,

		[System.ComponentModel.Description("Missing implementation error.")]
		MissingImplementation,

		[System.ComponentModel.Description("Illegal action on a disposed object detected.")]
		DisposedObjectAction,

		[System.ComponentModel.Description("Chart objects parent changed. This could indicate sharing chart's object between multiple parents which is not supported.")]
		ParentSharingError,

		[System.ComponentModel.Description("Requested camera orientation is problematic and might result in different result than expected. ")]
		ProblematicCameraOrientation,

		[System.ComponentModel.Description("Some problem appeared with positioning 3D camera or some other viewpoint / view area. ")]
		CameraPositioningFailed,

		/// <summary>
		/// From here to ImagePresentationTimeout at 43 the members mostly describe rendering engine
		/// and device conditions; EngineReinitialization is 30.
		/// </summary>
		[System.ComponentModel.Description("Something caused the rendering engine to reinitialize.")]
		EngineReinitialization,

		[System.ComponentModel.Description("Catched a null reference exception.")]
		NullReference,

		[System.ComponentModel.Description("Missing rendering device.")]
		MissingRenderDevice,

		[System.ComponentModel.Description("Shader loading failed.")]
		ShaderLoadingFailed,

		[System.ComponentModel.Description("Render device is not available anymore")]
		RenderDeviceIsLost,

		[System.ComponentModel.Description("Rendering caused invalid call exception")]
		RenderInvalidCall,

		[System.ComponentModel.Description("Unable to create texture.")]
		TextureCreateError,

		[System.ComponentModel.Description("Rendering performance warning.")]
		PerformanceWarning,

		/// <summary>
		/// This member and the next form a pair for gaining and losing the front buffer, so not
		/// every type reports a failure; they are 38 and 39.
		/// </summary>
		[System.ComponentModel.Description("Fast WPF presentation element has retrieved the front buffer, and normal presentation of the LC can continue.")]
		FrontBufferAvailable,

		[System.ComponentModel.Description("Fast WPF presentation element has lost the front buffer, and LC cannot be presented using it.")]
		FrontBufferNotAvailable,

		/// <summary>
		/// SharpDXBufferCreationError is 40, the only member that names a specific graphics
		/// library.
		/// </summary>
		[System.ComponentModel.Description("SharpDX Buffer Creation Error.")]
		SharpDXBufferCreationError,

		[System.ComponentModel.Description("Some of the requirements are not met. Details might present more information.")]
		RequirementsNotMet,

		[System.ComponentModel.Description("Problem on handling resources on rendering engine.")]
		ResourceHandlingError,

		[System.ComponentModel.Description("Presentation of image has encountered a timeout problem.")]
		ImagePresentationTimeout,

		[System.ComponentModel.Description("Use of the detected GPU has been blacklisted for the given purpose.")]
		RenderingDeviceBlacklisted,

		[System.ComponentModel.Description("Engine warning message.")]
		EngineMessage,

		[System.ComponentModel.Description("Load from a file operation failed.")]
		LoadingFromFileFailed,

		/// <summary>
		/// The last member is 47. Adding new members after it keeps all existing numbers unchanged,
		/// while adding them earlier renumbers every later member.
		/// </summary>
		[System.ComponentModel.Description("Requested operation was not finished.")]
		CantCompleteOperation
	};
}
