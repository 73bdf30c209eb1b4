/*
 * Backs a dialog that picks a video file and a time offset for it. Picking a file, whether from
 * the constructor or through SelectMediaFileCommand, stores the path, reads its duration and sets
 * the offset range to plus or minus that many seconds. OkCommand raises VideoSelectedEvent with
 * the path and offset, and closing the window is left to whoever subscribes.
 */
using Microsoft.Win32;
using Zalbezo.Common.Windows;
using Prism.Commands;
using Prism.Mvvm;
using System;

namespace SelbeLor.ViewModels;

public class ChangeVideoWindowViewModel : BindableBase
{
    public event EventHandler<Tuple<string, double>> VideoSelectedEvent;
    public DelegateCommand SelectMediaFileCommand { get; }
    public DelegateCommand OkCommand { get; }

	private string _addedFilePath;
	public string AddedFilePath
	{
		get { return _addedFilePath; }
		set { _addedFilePath = value; RaisePropertyChanged(); }
	}

	private double _mediaOffsetValue;
	public double MediaOffsetValue
	{
		get { return _mediaOffsetValue; }
		set { _mediaOffsetValue = value; RaisePropertyChanged(); }
	}

	private double _mediaOffsetMaximum;
	public double MediaOffsetMaximum
	{
		get { return _mediaOffsetMaximum; }
		set { _mediaOffsetMaximum = value; RaisePropertyChanged(); }
	}

	private double _mediaOffsetMinimum;
	public double MediaOffsetMinimum
	{
		get { return _mediaOffsetMinimum; }
		set { _mediaOffsetMinimum = value; RaisePropertyChanged(); }
	}

	private TimeSpan _addedVideoLength;
	public TimeSpan AddedVideoLength
	{
		get { return _addedVideoLength; }
		set { _addedVideoLength = value; RaisePropertyChanged(); }
	}

    /// <summary>
    /// The file setup resets the offset to 0, so the passed offset has to be applied after it. For
    /// example, a 600-second video with offset 12.5 gives a range of -600 to 600 and a value of
    /// 12.5.
    /// </summary>
    public ChangeVideoWindowViewModel(string currentVideoPath, double offset)
	{
		_setMediaFileProperties(currentVideoPath);
		MediaOffsetValue = offset;

		SelectMediaFileCommand = new DelegateCommand(_selectMediaFile);
        OkCommand = new DelegateCommand(_okCommandHandler);
	}

	private bool _okClicked { get; set; }
	private void _okCommandHandler()
	{
		// Sends the current path and offset as they stand; the subscriber decides what to do with
		// them.
		VideoSelectedEvent?.Invoke(this, new Tuple<string, double>(AddedFilePath, MediaOffsetValue));
	}

	private void _selectMediaFile()
	{
		OpenFileDialog dialog = new()
		{
			Title = "Select File"
		};

		// A cancelled dialog leaves the earlier file, offset and range untouched.
		if (!dialog.ShowDialog().GetValueOrDefault())
		{
			return;
		}

		_setMediaFileProperties(dialog.FileName);
	}

	/// <summary>
	/// A new file resets the offset to 0 and makes the range symmetric: a 90-second video gives -90
	/// to 90.
	/// </summary>
	private void _setMediaFileProperties(string fileName)
    {
        AddedFilePath = fileName;
        MediaOffsetValue = 0;
        AddedVideoLength = VideoHelpers.GetVideoDuration(AddedFilePath);
        MediaOffsetMinimum = -AddedVideoLength.TotalSeconds;
        MediaOffsetMaximum = AddedVideoLength.TotalSeconds;
    }
}
