/*
 * Forwards start, stop, pause, resume and block setting updates to a ProcessingController, which a
 * derived class must assign in its constructor before any of these calls. It also records whether
 * a block exception cancelled the run, and it gives callers the channel names by key.
 */
using System;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Nordenix.CoreUtils.CascadeProcessing;
using Nordenix.CoreUtils.Devices;
using SelbeLor.Interfaces;
using Prism.Ioc;

namespace SelbeLor.CascadeProcessing
{
	[System.Obsolete("Replaced by Nordenix.CoreUtils.ERPProcessing.ERPTaskController.")]
	public class ERPDiagramBase : NFCascadeDiagramBase, IDiagramControl
	{
		/// <summary>
		/// This flag is set by the block-exception handler attached in Start and is reset on each
		/// Start.
		/// </summary>
		private bool _isCancelled = false;

		protected string[] ChannelNames;
		protected ProcessingController Controller;
		protected readonly IIndicatorDataReceiver DataReceiver;

		protected ERPDiagramBase(ICascadeProcessingServices services, IIndicatorDataReceiver dataReceiver)
		{
			DataReceiver = dataReceiver;
		}

		/// <summary>
		/// These are the same id assignments as in the EEGPolyGraphDiagram constructor, but the
		/// Save flag is left as the device service returned it.
		/// </summary>
		protected NFDiagramEEGSourceSettings GetEEGSourceSettings()
		{
			var deviceService = ContainerLocator.Current.Resolve<IDeviceService>();
			var nedDataController = deviceService.GetNFDiagramSettings();
            
			nedDataController.IdSource = (int)ERPBlocks.EEGSource;
			nedDataController.IdNetworkPublisher = (int)ERPBlocks.Publisher;
			nedDataController.IdLabRecorder = (int)ERPBlocks.LabRecorder;

			return nedDataController;
		}

		public string GetSessionFolderPath()
		{
			return Controller.SessionFolderPath;
		}

		public void SubjectClicked(int blockId, object value)
		{
			Controller.UpdateBlockSettings(blockId, "SubjectClicked", value);
		}
		
		public bool IsCancelled()
		{
			return _isCancelled;
		}

		public void Start()
		{
			Controller.Start();

			_isCancelled = false;
			// The run is marked cancelled before the data receiver is told, so IsCancelled already
			// returns true while OnBlockException runs.
			Controller.BlockException += (sender, args) =>
			{
				_isCancelled = true;
				DataReceiver.OnBlockException(args);
			};
		}

		public void Stop()
		{
			Controller.Stop();
		}

		public void Resume()
		{
			Controller.Resume();
		}

		public void Pause()
		{
			Controller.Pause();
		}

		/// <summary>
		/// Only the key "ChannelNames" yields data and any other key gives null; derived classes
		/// can override this to add keys.
		/// </summary>
		public virtual object PullDataFromDiagramControl(string key)
		{
			if (key == nameof(ChannelNames))
				return ChannelNames;

			return null;
		}

		public bool IsControllerStopped()
		{
			return Controller.Stopped;
		}

		/// <summary>
		/// Seeking in playback has no effect on this diagram.
		/// </summary>
		public void JumpToSpecificTimeInPlayback(int sourceBlockId, double value)
		{
			// Do nothing.
		}
	}
}
