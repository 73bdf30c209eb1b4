/*
 * Shows log lines in a user control whose view model keeps them in an observable collection.
 * AppendLog adds a message, optionally followed by an indented description line, at the top or the
 * bottom of the list, colored either by color name or by log type.
 */
using System.Windows.Controls;

namespace Zalbezo.Common.WPF.Logger
{
	/// <summary>
	/// Interaction logic for LoggerControl.xaml
	/// </summary>
	public partial class LoggerControl : UserControl
	{
		public LoggerControl()
		{
			InitializeComponent();
		}
	}

	public class LoggerViewModel
	{
		/// <summary>
		/// When true, new entries are inserted at index 0, so the newest entry appears first.
		/// </summary>
		private bool _top2Bottom { get; set; }
		private bool _printDateTime { get; set; }

		public System.Collections.ObjectModel.ObservableCollection<LogText> Log { get; set; }

		public LoggerViewModel(bool top2Bottom, bool printDateTime)
		{
			_top2Bottom = top2Bottom;
			_printDateTime = printDateTime;
			Log = new System.Collections.ObjectModel.ObservableCollection<LogText>();
		}

		/// <summary>
		/// Error maps to Red, Success to Green, Warn to Blue, and any other type to Black.
		/// </summary>
		private string LogType2Color(LogType type)
		{
			if (type == LogType.Error)
			{
				return "Red";
			}
			if (type == LogType.Success)
			{
				return "Green";
			}
			if (type == LogType.Warn)
			{
				return "Blue";
			}
			return "Black";
		}

		public void AppendLog(string message, string color = "Black")
		{
			LogText info = new(message, color, _printDateTime, 0);
			if (_top2Bottom)
			{
				Log.Insert(0, info);
			}
			else
				Log.Add(info);
		}

		public void AppendLog(string message, string description, string color = "Black")
		{
			LogText info = new(message, color, _printDateTime, 0);
			// The description is indented by one tab, shown in black, and has no timestamp.
			LogText desc = new(description, "Black", false, 1);
			// Inserting the description first and then the message at index 0 keeps the message
			// above its description, matching the order used when appending at the bottom.
			if (_top2Bottom)
			{
				Log.Insert(0, desc);
				Log.Insert(0, info);
			}
			else
			{
				Log.Add(info);
				Log.Add(desc);
			}
		}

		public void AppendLog(string message, LogType type)
		{
			AppendLog(message, LogType2Color(type));
		}

		public void AppendLog(string message, string description, LogType type)
		{
			AppendLog(message, description, LogType2Color(type));
		}
	}

	public class LogText
	{
		public string Text { get; set; }
		public string TextColor { get; set; }

		/// <summary>
		/// Text starts as null, and += treats null as empty. The text is built from one tab per
		/// indentation level, then the current time in the local culture's format plus two spaces
		/// if requested, then the text itself. For example, indentation 1, no time and "x" give
		/// "\tx".
		/// </summary>
		public LogText(string text, string color = "Black", bool printDatetime = true, int anyIndentation = 0)
		{
			for (var i = 0; i < anyIndentation; i++)
				Text += "\t";
			Text += (printDatetime ? $"{System.DateTime.Now.ToString()}  " : string.Empty);
			Text += text;
			TextColor = color;
		}
	}
}
