/*
 * Holds a task type and an optional file path, raising PropertyChanged when either gets a
 * different value so bound views can refresh.
 */
using System.ComponentModel;
using Nordenix.Common.WPF.Models.Enums;

#nullable enable

namespace SelbeLor.Models
{
    public class TaskFile : INotifyPropertyChanged
    {
        private ERPTaskType  _type;
        public ERPTaskType Type
        {
            get { return _type; }
            set
            {
                // Assigning an equal value raises no event; the string passed must match the
                // property name or bindings won't react.
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

        private string? _filePath;
        public string? FilePath
        {
            get { return _filePath; }
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    OnPropertyChanged("FilePath");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
