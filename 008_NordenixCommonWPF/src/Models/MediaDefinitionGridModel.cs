/*
 * Wraps a media definition so it can be edited in a grid. Name, file path and video length are
 * plain properties, while Offset raises PropertyChanged so a bound view refreshes after an edit.
 * FromMediaDefinition and ToMediaDefinition copy the same four values in each direction, so a row
 * can be built from a definition, edited, and turned back into a new definition.
 */
using Nordenix.CoreUtils.NFFile;
using System;
using System.ComponentModel;

namespace Nordenix.Common.WPF.Models
{
    public class MediaDefinitionGridModel : INotifyPropertyChanged
    {
        public string Name { get; set; }
        public string FilePath { get; set; }
        public TimeSpan VideoLength { get; set; }

        private double _offset;
        public double Offset
        {
            get => _offset;
            set
            {
                // The event fires only when the value differs, so assigning the same offset again
                // stays silent.
                if(_offset != value) 
                { 
                    _offset = value;
                    OnPropertyChanged(nameof(Offset));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public static MediaDefinitionGridModel FromMediaDefinition(MediaDefinition mediaDefinition)
        {
            return new MediaDefinitionGridModel()
            {
                FilePath = mediaDefinition.FilePath,
                VideoLength = mediaDefinition.VideoLength,
                Offset = mediaDefinition.Offset,
                Name = mediaDefinition.Name,
            };
        }

        public MediaDefinition ToMediaDefinition()
        {
            return new MediaDefinition()
            {
                FilePath = FilePath,
                VideoLength = VideoLength,
                Offset = Offset,
                Name = Name,
            };
        }
    }
}
