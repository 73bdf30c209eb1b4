/*
 * Reads and writes a 19-channel EEG recording as a text header followed by four-byte float
 * samples. ToFile renders MetaData as tab-separated label and value lines in ASCII, puts their own
 * byte count in the first line, then writes each sample frame with every value's bytes reversed.
 * FromFile reads the header text to fill NfBMetaData and get the header size. It then reopens the
 * file in binary, skips that many bytes and rebuilds one float array per channel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Text;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.CoreUtils.NFFile
{
    public class NfeOrNfbFile
    {

        /// <summary>
        /// One array per channel, indexed by sample. Writing uses the first 19 arrays and takes the
        /// sample count from Data[0].
        /// </summary>
        public List<float[]> Data { get; set; }

        public NfBMetaData MetaData { get; set; }

        private string _getHeader(int headerSize = 0)
        {
            // D4 pads the size to four digits, so the header has the same length whether it holds
            // 0 or the real size, as long as the size stays under 10000.
            string header = string.Format("Header Bytes\t{0:D4}\r\n", headerSize);
            header += "NordeNix EEG Data Format\t1\r\n";
            header += "Patient Name \t" + MetaData.PatientName + "\r\n";
            header += string.Format("ID \t{0}\r\n", MetaData.PatientId);
            header += "Sex \t" + MetaData.Sex + "\r\n";
            header += string.Format(CultureInfo.InvariantCulture, "DOB \t{0}\r\n", MetaData.DOB);
            header += "Handedness \t" + MetaData.Handedness + "\r\n";
            header += "Ethnicity \t" + MetaData.Ethnicity + "\r\n";
            header += "Diagnosis \t" + MetaData.Diagnosis + "\r\n";
            header += "Recording Type  \t" + MetaData.RecordingType + "\r\n";
            header += "Eyes Open/Closed  \t" + MetaData.EyesOpenClosed + "\r\n";
            header += "Clinician  \t" + MetaData.Clinician + "\r\n";
            header += "Technician  \t" + MetaData.Technician + "\r\n";
            header += "Comments  \t" + MetaData.Comments + "\r\n";
            header += "Video Filter Order  \t" + MetaData.VideoFilterOrder + "\r\n";
            header += "Video Filter FL  \t" + MetaData.VideoFilterFL + "\r\n";
            header += "Video Filter FH  \t" + MetaData.VideoFilterFH + "\r\n";
            header += "Notch Filter Enabled  \t" + MetaData.NotchFilterEnabled + "\r\n";
            header += "Notch Filter Order  \t" + MetaData.NotchFilterOrder + "\r\n";
            header += "Notch Filter FL  \t" + MetaData.NotchFilterFL + "\r\n";
            header += "Notch Filter FH  \t" + MetaData.NotchFilterFH + "\r\n";

            var ciUs = CultureInfo.CreateSpecificCulture("en-US");
            // Date is the en-US long date and Time a 12-hour clock with AM/PM. FromFile joins the
            // two with a comma and parses them with the same culture.
            header += "Date \t" + MetaData.RecordingDateTime.ToString("D", ciUs) + "\r\n";
            header += "Time \t" + MetaData.RecordingDateTime.ToString("h:mm:ss tt", ciUs) + "\r\n";
            // Assumes 256 samples per second and rounds down twice: 100000 samples give 390 whole
            // seconds and 6 whole minutes.
            int nrOfMins = (Data[0].Length / 256) / 60;
            header += string.Format("Recording Length (mins) \t{0}\r\n", nrOfMins);
            header += "Sample Rate (Samples/sec) \t256\r\n";
            header += "Number of Channels \t19\r\n";

            return header;
        }

        public void ToFile(string filePath)
        {
            // The first header, built with size 0, only measures the length. The second header
            // writes that length into its own first line, and since both have the same length the
            // value matches the bytes written: 612 becomes 0612.
            int headerSizeBytes = _getHeader().Length; // figure out the header size
            string headerWithSize = _getHeader(headerSizeBytes);

            // ASCII gives one byte per character, so the character count above equals the byte
            // count; characters outside ASCII are written as '?'.
            byte[] headerAsBytes = Encoding.ASCII.GetBytes(headerWithSize);

            // Disposing the BinaryWriter also closes this stream.
            var rawFile = File.Open(filePath, FileMode.Create);
            using (BinaryWriter writer = new BinaryWriter(rawFile))
            {
                writer.Write(headerAsBytes);

                // Frames are written sample by sample, all 19 channels of sample 0 and then of
                // sample 1, at 76 bytes per frame. Every channel needs at least Data[0].Length
                // values.
                int dataLength = Data[0].Length;

                for (int i = 0; i < dataLength; i++)
                {
                    for (int j = 0; j < 19; j++)
                    {
                        // GetBytes yields the machine's byte order, and writing index 3 down to 0
                        // reverses it; FromFile reverses it again when reading.
                        byte[] dataAsArray = BitConverter.GetBytes(Data[j][i]);
                        // the bytes of each value are stored in reverse order in the binary data.
                        for (int k = 0; k <= 3; k++)
                        {
                            writer.Write(dataAsArray[3 - k]);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Failures while reading the header, including a missing file, surface as a
        /// FormatException that keeps the cause as its inner exception. Errors while reading the
        /// binary samples are not wrapped.
        /// </summary>
        public static NfeOrNfbFile FromFile(string filePath)
        {
            int headerSize;

            char[] delimiter = new char[] { '\t' };

            var metaData = new NfBMetaData();

            try
            {
                using (StreamReader file = new StreamReader(filePath))
                {
                    string line = file.ReadLine();
                    if (line.IsNullOrEmpty())
                    {
                        throw new FormatException("Not an nfb or nfe file.");
                    }

                    String[] lineFields = line?.Split(delimiter);

                    // Reads the next line and returns its second tab-separated field, or an empty
                    // string when the file has ended or the line has no tab. Fields must therefore
                    // be read in exactly the order ToFile writes them.
                    string ReadNextStringField()
                    {
                        line = file.ReadLine();
                        lineFields = line?.Split(delimiter);
                        if (lineFields.IsNullOrEmpty())
                        {
                            return "";
                        }
                        if (lineFields.Length < 2)
                        {
                            return "";
                        }
                        return lineFields?[1];
                    }

                    if (lineFields.IsNullOrEmpty())
                    {
                        throw new FormatException("Not an nfb or nfe file.");
                    }
                    if (!lineFields[0].Equals("Header Bytes", StringComparison.InvariantCultureIgnoreCase))
                    {
                        throw new FormatException("Not an nfb or nfe file. first item after split is: " + lineFields[0]);
                    }
                    // headerSize is the byte offset where sample data starts.
                    headerSize = int.Parse(lineFields[1]);

                    // Ignore this line.
                    file.ReadLine();


                    metaData.PatientName = ReadNextStringField();

                    // The ID line is read directly so it can be parsed as an int; PatientId stays
                    // 0 when the field is not a number.
                    line = file.ReadLine();
                    lineFields = line?.Split(delimiter);
                    if (int.TryParse(lineFields?[1], out int id))
                    {
                        metaData.PatientId = id;
                    }

                    metaData.Sex = ReadNextStringField();

                    string dob = ReadNextStringField();
                    DateTime bdate;
                    // DOB is tried as en-US, then as fr-FR, and falls back to a fixed default date
                    // when both fail.
                    try
                    {
                        bdate = Convert.ToDateTime(dob, new CultureInfo("en-US"));
                    }
                    catch (FormatException)
                    {
                        try
                        {
                            bdate = Convert.ToDateTime(dob, new CultureInfo("fr-FR"));
                        }
                        catch (FormatException)
                        {
                            bdate = new DateTime(2000, 1, 1);
                        }
                    }

                    metaData.DOB = bdate;
                    metaData.Handedness = ReadNextStringField();
                    metaData.Ethnicity = ReadNextStringField();
                    metaData.Diagnosis = ReadNextStringField();
                    metaData.RecordingType = ReadNextStringField();
                    metaData.EyesOpenClosed = ReadNextStringField();
                    metaData.Clinician = ReadNextStringField();
                    metaData.Technician = ReadNextStringField();
                    metaData.Comments = ReadNextStringField();
                    metaData.VideoFilterOrder = ReadNextStringField();
                    metaData.VideoFilterFL = ReadNextStringField();
                    metaData.VideoFilterFH = ReadNextStringField();
                    metaData.NotchFilterEnabled = ReadNextStringField();
                    metaData.NotchFilterOrder = ReadNextStringField();
                    metaData.NotchFilterFL = ReadNextStringField();
                    metaData.NotchFilterFH = ReadNextStringField();
                    string dateStr = ReadNextStringField();
                    string timeStr = ReadNextStringField();
                    // Parsed with the en-US culture used when writing; if it fails, RecordingDateTime
                    // keeps its default value.
                    if (DateTime.TryParse(dateStr + ", " + timeStr, CultureInfo.CreateSpecificCulture("en-US"), DateTimeStyles.None, out var dateTime))
                    {
                        metaData.RecordingDateTime = dateTime;
                    }


                }
            }
            catch (Exception ex)
            {
                throw new FormatException("Nfb/nfe file format error:" + ex.Message, ex);
            }

            var rawData = new byte[4];

            var rawFile = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            using (BinaryReader reader = new BinaryReader(rawFile))
            {
                // Counts whole frames only: a 700-byte header and a file length of 700 + 76*512 +
                // 10 give 512 samples per channel, and the trailing 10 bytes are ignored.
                long dataCount = (reader.BaseStream.Length - headerSize) / 76;

                for (int i = 0; i < headerSize; i++)
                {
                    reader.ReadByte();
                }

                var data = new List<float[]>(19);

                for (int i = 0; i < 19; i++)
                {
                    data.Add(new float[dataCount]);
                }

                for (int i = 0; i < dataCount; i++)
                {
                    for (int j = 0; j < 19; j++)
                    {
                        // Filling rawData from index 3 down undoes the reversal done by ToFile
                        // before BitConverter reads the float.
                        for (int k = 3; k >= 0; k--)
                        {
                            rawData[k] = reader.ReadByte();
                        }

                        float dataPoint = BitConverter.ToSingle(rawData, 0);

                        data[j][i] = dataPoint;
                    }
                }

                return new NfeOrNfbFile()
                {
                    Data = data,
                    MetaData = metaData,
                };

            }

        }


    }
}
