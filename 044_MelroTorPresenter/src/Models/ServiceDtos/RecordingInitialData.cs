/*
 * Carries device type, serial number, recording time and temporary file path for
 * IDocumentService.InsertRecordingData.
 */
using System;

namespace MelroTor.Presenter.Models.ServiceDtos
{
    public class RecordingInitialData
    {
        public string DeviceType { get; set; }
        public string DeviceSerialNumber { get; set; }
        public DateTime RecordingTime { get; set; }
        public string TempFilePath { get; set; }
    }
}
