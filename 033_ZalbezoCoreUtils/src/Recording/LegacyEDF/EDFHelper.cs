/*
 * Reads EDF and EDF+ recordings into an EDFFile holding physical values per channel, writes them
 * back with an optional annotation signal, and writes a score file that holds only annotations.
 * Reading takes one of two paths: a binary file parsed from its fixed-width ASCII header and then
 * its interleaved 16-bit records, or three tab-separated text files whose names differ only in the
 * word header, signal or data. Both readers map digital to physical values by linear scaling from
 * each channel's minima and maxima, and SaveEDF applies the inverse. SaveEDF appends an annotation
 * channel to the caller's EDFFile only while writing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Recording.EDFLib;
using Zalbezo.CoreUtils.Recording.EDFLib.Annotation;

namespace Zalbezo.CoreUtils.Recording.LegacyEDF
{
    public static class EDFHelper
    {
        /// <summary>
        /// Stamps StartDate as dd.mm.yy and StartTime as hh.mm.ss, the dot-separated forms the
        /// header stores, from the local clock; Substring(2) keeps only the last two digits of the
        /// year.
        /// </summary>
        public static void SetEDFDateTime(ref EDFFile oFileInfo)
        {
            oFileInfo.StartDate = DateTime.Now.Day.ToString("00") + "." + DateTime.Now.Month.ToString("00") +
                                  "." + DateTime.Now.Year.ToString().Substring(2);
            oFileInfo.StartTime = DateTime.Now.Hour.ToString("00") + "." + DateTime.Now.Minute.ToString("00") + "." + DateTime.Now.Second.ToString("00");
        }

        /// <summary>
        /// Only the literal format strings EDF and dat take the binary path; any other value treats
        /// filename as the header file of the text trio, and the method returns null when its
        /// signal or data file is absent.
        /// </summary>
        public static EDFFile RetrieveEDFFileInfo(string filename, string format)
        {
            int currByte = 0;
            var fileInfo = new EDFFile { FileName = filename };
            if (format == "EDF" || format == "dat")
            {
                // Both the reader and the stream are closed in the finally block, so a parse
                // exception still releases the file before it propagates.
                FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fs);

                try
                {
                    //Read EDF File header
                    byte[] bytesToConvert = br.ReadBytes(256);
                    // The first 256 bytes are the fixed header, and the offsets below index this
                    // string: version 0-7, patient 8-87, recording 88-167, start date 168-175,
                    // start time 176-183, header size 184-191.
                    string textResult = Encoding.ASCII.GetString(bytesToConvert);
                    fileInfo.Version = textResult.Substring(0, 8).Trim();
                    // Substring(8, 8 + 72) takes the full 80-character patient field; the
                    // recording field likewise spans 80 characters from 88.
                    fileInfo.PatientInfo = textResult.Substring(8, 8 + 72).Trim();
                    fileInfo.RecordInfo = textResult.Substring(88, 8 + 72).Trim();
                    fileInfo.StartDate = textResult.Substring(168, 8).Trim();
                    fileInfo.StartTime = textResult.Substring(176, 8).Trim();
                    // Blank numeric fields are skipped, leaving the property at its default of 0.
                    if (textResult.Substring(184, 8).Trim() != string.Empty)
                    {
                        try
                        {
                            fileInfo.HeaderBytes = Convert.ToInt32(textResult.Substring(184, 8));
                        }
                        catch (Exception)
                        {
                            //Sometimes wrong number representation, such as this: 1536.  or 6400.0
                        }
                    }

                    currByte += 256;

                    //We need to handle decimal number differently in different cultures
                    var decimalFormatInfo = new NumberFormatInfo { NumberDecimalSeparator = "." };

                    // Bytes 192-235 are the reserved field; only an exact EDF+C or EDF+D after
                    // trimming marks the file as EDF+, with D also marking records as
                    // discontinuous, so any extra text leaves IsEDFPlus false.
                    fileInfo.Reserved = textResult.Substring(192, 44).Trim();
                    fileInfo.IsEDFPlus = fileInfo.Reserved.Equals("EDF+C") || fileInfo.Reserved.Equals("EDF+D");
                    if (fileInfo.IsEDFPlus)
                    {
                        fileInfo.IsDiscontinuous = fileInfo.Reserved.Equals("EDF+D");
                       
                    }

                    // RecordCount has no catch, so a non-numeric value throws out of the method;
                    // surrounding padding spaces are accepted by integer parsing.
                    if (textResult.Substring(236, 8).Trim() != string.Empty)
                        fileInfo.RecordCount = Convert.ToInt32(textResult.Substring(236, 8));

                    if (textResult.Substring(244, 8).Trim() != string.Empty)
                    {
                        try
                        {
                            // Invariant culture makes the dot the decimal separator whatever the
                            // machine's culture, so 0.5 reads as half a second.
                            fileInfo.Duration = Convert.ToDecimal(textResult.Substring(244, 8), CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                            //Sometimes in the record for this field we have: "34       "
                            fileInfo.Duration = 0;
                        }
                    }

                    // Bytes 252-255 hold the signal count, which sizes every per-signal block that
                    // follows; a blank count reads no channels, and each record then reads
                    // nothing.
                    if (textResult.Substring(252, 4).Trim() != string.Empty)
                        fileInfo.NumberOfSignals = Convert.ToInt32(textResult.Substring(252, 4));

                    fileInfo.Channels = new List<Channel>();
                    // After the fixed part, per-signal fields are stored field by field rather
                    // than channel by channel: all 16-byte labels, then all 80-byte transducers,
                    // then all 8-byte dimensions and so on, so each loop must cover every channel
                    // before the next field starts.
                    for (var count = 0; count < fileInfo.NumberOfSignals; count++)
                    {
                        var channel = new Channel();
                        bytesToConvert = br.ReadBytes(16);
                        currByte += 16;
                        textResult = Encoding.ASCII.GetString(bytesToConvert);
                        channel.Name = textResult.Trim();
                        fileInfo.Channels.Add(channel);
                    }

                    foreach (var item in fileInfo.Channels)
                    {
                        bytesToConvert = br.ReadBytes(80);
                        currByte += 80;
                        textResult = Encoding.ASCII.GetString(bytesToConvert);
                        item.Transducer = textResult.Trim();
                    }
                    foreach (var item in fileInfo.Channels)
                    {
                        bytesToConvert = br.ReadBytes(8);
                        currByte += 8;
                        textResult = Encoding.ASCII.GetString(bytesToConvert);
                        item.PhysicalDimension = textResult.Trim();
                    }
                    // Minimum and maximum strings are parsed with a dot separator whatever the
                    // current culture; blank entries keep 0.
                    foreach (var item in fileInfo.Channels)
                    {
                        bytesToConvert = br.ReadBytes(8);
                        currByte += 8;
                        textResult = Encoding.ASCII.GetString(bytesToConvert).Trim();
                        if (textResult != string.Empty)
                        {
                            item.PhysicalMinimum = Convert.ToDouble(textResult, decimalFormatInfo);
                        }
                    }
                    foreach (var item in fileInfo.Channels)
                    {
                        bytesToConvert = br.ReadBytes(8);
                        currByte += 8;
                        textResult = Encoding.ASCII.GetString(bytesToConvert).Trim();
                        if (textResult != string.Empty)
                        {
                            item.PhysicalMaximum = Convert.ToDouble(textResult, decimalFormatInfo);
                        }
                    }
                    foreach (var item in fileInfo.Channels)
                    {
                        bytesToConvert = br.ReadBytes(8);
                        currByte += 8;
                        textResult = Encoding.ASCII.GetString(bytesToConvert).Trim();
                        if (textResult != string.Empty)
                            item.DigitalMinimum = Convert.ToDouble(textResult, decimalFormatInfo);
                    }
                    foreach (var item in fileInfo.Channels)
                    {
                        bytesToConvert = br.ReadBytes(8);
                        currByte += 8;
                        textResult = Encoding.ASCII.GetString(bytesToConvert).Trim();
                        if (textResult != string.Empty)
                            item.DigitalMaximum = Convert.ToDouble(textResult, decimalFormatInfo);
                    }

                    foreach (var item in fileInfo.Channels)
                    {
                        bytesToConvert = br.ReadBytes(80);
                        currByte += 80;
                        textResult = Encoding.ASCII.GetString(bytesToConvert);
                        item.Prefiltering = textResult.Trim();
                    }

                    // Samples is the number of 16-bit values this signal supplies to each data
                    // record; it drives both the size check and the read loops below.
                    foreach (var item in fileInfo.Channels)
                    {
                        bytesToConvert = br.ReadBytes(8);
                        currByte += 8;
                        textResult = Encoding.ASCII.GetString(bytesToConvert).Trim();
                        if (textResult != string.Empty)
                            item.Samples = Convert.ToInt32(textResult);
                    }

                    //Reserved fields
                    foreach (var item in fileInfo.Channels)
                    {
                        // These 32-byte fields end the header, so afterwards the stream sits at
                        // the first data record, 256 + 256 × signals bytes in; HeaderBytes is
                        // never used to seek.
                        bytesToConvert = br.ReadBytes(32);
                        textResult = Encoding.ASCII.GetString(bytesToConvert);
                        item.Reserved = textResult.Trim();
                    }

                    //Size of one data record in bytes, checked against the data actually present in the file
                    long recordBytes = 0;
                    // Each sample takes two bytes, so signals with 256 and 100 samples give a
                    // 712-byte record; the long cast keeps large counts from overflowing int, and
                    // a negative count aborts the read.
                    foreach (var item in fileInfo.Channels)
                    {
                        if (item.Samples < 0)
                        {
                            throw new InvalidDataException("Invalid number of samples in EDF header.");
                        }
                        recordBytes += (long)item.Samples * 2;
                    }

                    // The check runs only when the header declares records and a non-zero record
                    // size; a RecordCount of 0 or -1 skips it, and the data loop then reads
                    // nothing.
                    if (fileInfo.RecordCount > 0 && recordBytes > 0)
                    {
                        long dataBytes = fs.Length - fs.Position;
                        if (recordBytes > dataBytes)
                        {
                            throw new InvalidDataException("EDF data record size exceeds file length.");
                        }
                        // Ceiling division counts a trailing partial record as available: with
                        // 1000 data bytes and 300-byte records, (1000 + 299) / 300 = 4, so
                        // RecordCount is capped at 4 and the short final record ends through the
                        // EndOfStreamException handlers below.
                        long availableRecords = (dataBytes + recordBytes - 1) / recordBytes;
                        if (fileInfo.RecordCount > availableRecords)
                        {
                            fileInfo.RecordCount = (int)availableRecords;
                        }
                    }

                    //Conversion factor: Physical units (given in Header) are related to discrete units via linear scaling
                    var conversionFactor = new double[fileInfo.NumberOfSignals];

                    //Compute conversion factor for each signal/ch
                    int iIndex = 0;
                    // One factor per channel in header order, indexed in step with jIndex in the
                    // data loop; physical -500 to 500 over digital -2048 to 2047 gives 1000 / 4095
                    // ≈ 0.2442.
                    foreach (var item in fileInfo.Channels)
                    {
                        conversionFactor[iIndex] = (item.PhysicalMaximum - item.PhysicalMinimum) /
                                                   (item.DigitalMaximum - item.DigitalMinimum);
                        iIndex++;
                    }

                    // Read Data
                    for (int i = 0; i < fileInfo.RecordCount; i++)
                    {
                        // Records are interleaved: within record i, each channel in header order
                        // supplies its Samples values before the next begins, so jIndex must
                        // advance for every channel, annotation channels included, to stay aligned
                        // with conversionFactor.
                        int jIndex = 0;
                        foreach (var channel in fileInfo.Channels)
                        {
                            // A channel counts as annotations only by the exact label EDF
                            // Annotations; its Samples * 2 bytes per record are kept raw and
                            // parsed into one RecordTALList per record.
                            if (channel.Name == "EDF Annotations")
                            {
                                int nBytes = channel.Samples * 2;
                                var eventAnnotation = new byte[nBytes];
                                // If the file ends early, the loop stops and the rest of the
                                // buffer stays zero; the partial record is still parsed and added.
                                for (int j = 0; j < nBytes; j++)
                                {
                                    try
                                    {
                                        eventAnnotation[j] = br.ReadByte();
                                    }
                                    catch (EndOfStreamException)
                                    {
                                        break;
                                    }
                                }
                                // The list is created at the first annotation record, so
                                // EDFAnnotations stays null for a file with no annotation signal.
                                if (fileInfo.EDFAnnotations == null)
                                {
                                    fileInfo.EDFAnnotations = new EDFTALList(fileInfo.RecordCount);
                                }
                                fileInfo.EDFAnnotations.Add(RecordTALList.FromRecordRawData(eventAnnotation));
                            }
                            else
                            {
                                if (channel.Data == null)
                                {
                                    // Allocated once per channel at the first record, sized for
                                    // every record using RecordCount after the cap above.
                                    channel.Data = new double[channel.Samples * fileInfo.RecordCount];
                                }
                                // Record i fills indices i * Samples through (i + 1) * Samples -
                                // 1; with Samples 256 and i = 2 that is 512 to 767.
                                for (int j = (i) * (channel.Samples); j < channel.Samples * (i + 1); j++)
                                {
                                    try
                                    {
                                        short temp = br.ReadInt16();
                                        // ReadInt16 reads little-endian; with the ranges above,
                                        // digital 0 gives (0 + 2048) * 0.2442 - 500 ≈ 0.12.
                                        channel.Data[j] = (temp - channel.DigitalMinimum) * conversionFactor[jIndex] + channel.PhysicalMinimum;
                                    }

                                    catch (EndOfStreamException)
                                    {
                                        // Running out of data ends only this channel's share of
                                        // the record; later channels and records also hit the end
                                        // at once and stop, so their remaining values stay 0.
                                        break;
                                    }
                                }
                            }

                            jIndex++;
                        }
                    }
                }
                finally
                {
                    br.Close();
                    fs.Close();
                }
            }

            else
            {
                // In the text form, filename must be the header file; the signal and data file
                // names are derived from it.
                if (!EDF_ASCII_Files_Exist(filename))
                {
                    return null;
                }

                string tempString;
                //Read header txt file
                TextReader tr = new StreamReader(filename);

                try
                {
                    // The first line of each text file is skipped; header values come from the
                    // second line only.
                    tr.ReadLine(); //First line

                    tempString = tr.ReadLine();
                    // A missing or empty second line leaves every header property unset; otherwise
                    // the line needs at least ten tab-separated columns: version, patient,
                    // recording, date, time, header bytes, reserved, record count, duration and
                    // signal count.
                    if (tempString != string.Empty && tempString != null)
                    {
                        var v = tempString.Split('\t');
                        fileInfo.Version = v[0];
                        fileInfo.PatientInfo = v[1];
                        fileInfo.RecordInfo = v[2];
                        fileInfo.StartDate = v[3];
                        fileInfo.StartTime = v[4];
                        // Integer columns go through Convert.ToInt16, so a value above 32767
                        // throws OverflowException; Duration is parsed with the current culture,
                        // unlike the binary path.
                        if (v[5] != string.Empty)
                            fileInfo.HeaderBytes = Convert.ToInt16(v[5]);
                        fileInfo.Reserved = v[6];
                        if (v[7] != string.Empty)
                            fileInfo.RecordCount = Convert.ToInt16(v[7]);

                        if (v[8] != string.Empty)
                            fileInfo.Duration = Convert.ToDecimal(v[8]);
                        if (v[9] != string.Empty)
                            fileInfo.NumberOfSignals = Convert.ToInt16(v[9]);
                    }
                }
                finally
                {
                    tr.Close();
                }

                #region Read signal txt file

                // Channels come from the signal file, one per line after the first, so their
                // number follows the file's line count, not NumberOfSignals.
                fileInfo.Channels = new List<Channel>();

                tr = new StreamReader(filename.Replace("header", "signal"));

                try
                {
                    tr.ReadLine();

                    while ((tempString = tr.ReadLine()) != null)
                    {
                        var ns = new Channel();
                        var v = tempString.Split('\t');
                        ns.Name = v[0];
                        ns.Transducer = v[1];
                        ns.PhysicalDimension = v[2];
                        // This file lists the physical maximum before the minimum, and the digital
                        // maximum before the minimum, unlike the order of the binary header.
                        if (v[3] != string.Empty)
                            ns.PhysicalMaximum = Convert.ToDouble(v[3]);
                        if (v[4] != string.Empty)
                            ns.PhysicalMinimum = Convert.ToDouble(v[4]);
                        if (v[5] != string.Empty)
                            ns.DigitalMaximum = Convert.ToInt16(v[5]);
                        if (v[6] != string.Empty)
                            ns.DigitalMinimum = Convert.ToInt16(v[6]);
                        ns.Prefiltering = v[7];
                        if (v[8] != string.Empty)
                            ns.Samples = Convert.ToInt16(v[8]);
                        ns.Reserved = v[8];

                        fileInfo.Channels.Add(ns);
                    }
                }
                finally
                {
                    tr.Close();
                }

                #endregion

                #region Read data txt file

                // The data file is read channel by channel: each channel takes RecordCount *
                // Samples consecutive lines with the value in the second column, so lines must be
                // grouped by channel in signal-file order.
                tr = new StreamReader(filename.Replace("header", "data"));

                try
                {
                    tr.ReadLine();

                    foreach (var item in fileInfo.Channels)
                    {
                        // Same digital-to-physical scaling as the binary path.
                        double conversionFactor = (item.PhysicalMaximum - item.PhysicalMinimum) /
                                                  (item.DigitalMaximum - item.DigitalMinimum);

                        if (item.Data == null)
                        {
                            item.Data = new double[fileInfo.RecordCount * item.Samples];
                        }

                        for (var i = 0; i < fileInfo.RecordCount * item.Samples; i++)
                        {
                            tempString = tr.ReadLine();
                            // End of file stops only the current channel; later channels then read
                            // null at once and keep zeros.
                            if (tempString == null)
                            {
                                break;
                            }

                            var sa = tempString.Split('\t');
                            // An empty second column leaves that sample at 0; results are rounded
                            // to one decimal, so 0.1221 becomes 0.1.
                            if (sa[1] != string.Empty)
                                item.Data[i] = Math.Round((Convert.ToInt16(sa[1]) - item.DigitalMinimum) * conversionFactor + item.PhysicalMinimum, 1);
                        }
                    }
                }
                finally
                {
                    tr.Close();
                }

                #endregion
            }

            return fileInfo;
        }

        /// <summary>
        /// Derives the sibling names by replacing every occurrence of header in the path, so
        /// rec_header.txt gives rec_signal.txt and rec_data.txt, and needs both to exist; the
        /// header file itself is not checked here.
        /// </summary>
        private static bool EDF_ASCII_Files_Exist(string filename)
        {
            string EDF_ASCII_Signal_filename = filename.Replace("header", "signal");
            string EDF_ASCII_Data_filename = filename.Replace("header", "data");
            return File.Exists(EDF_ASCII_Signal_filename) && File.Exists(EDF_ASCII_Data_filename);
        }

        /// <summary>
        /// Save eeg file info into EDF file.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="edfInfo"></param>
        /// <param name="tALList"></param>
        public static void SaveEDFPlusScoreFile(string filePath, EDFInfo edfInfo, EDFTALList tALList)
        {
            // Writes a whole EDF+C file with one data record and one annotation signal; the sample
            // count is known only after the annotations are written, so its field is skipped and
            // filled in last. FileMode.Create overwrites any existing file.
            using (var bw = new BinaryWriter(new FileStream(filePath, FileMode.Create)))
            {
                // Header text goes out as chars, one byte each for ASCII under the writer's
                // default UTF-8 encoding; the fixed seeks to 472 and 480 assume every field fills
                // exactly its width, so patient and recording text must be at most 80 characters,
                // and date and time at most 8.
                bw.Write("0".PadRight(8).ToCharArray());
                bw.Write(edfInfo.PatientInfo.PadRight(80).ToCharArray()); // local patient identification
                bw.Write(edfInfo.RecordInfo.PadRight(80).ToCharArray()); // local recording identification
                bw.Write(edfInfo.StartDate.PadRight(8).ToCharArray()); // startdate of recording (dd.mm.yy)
                bw.Write(edfInfo.StartTime.PadRight(8).ToCharArray()); // starttime of recording (hh.mm.ss)
                bw.Write("512".PadRight(8).ToCharArray()); // number of bytes in header record 
                bw.Write("EDF+C".PadRight(44).ToCharArray()); // reserved
                bw.Write("1".PadRight(8).ToCharArray()); //number of data records (-1 if unknown)

                // duration of a data record, in seconds
                bw.Write("0".PadRight(8).ToCharArray());

                bw.Write("1".PadRight(4).ToCharArray()); // number of signals (ns)

                //ns * labels (e.g. EEG Fpz-Cz or Body temp) (left justified)

                bw.Write("EDF Annotations".PadRight(16).ToCharArray());
                bw.Write(" ".PadRight(80).ToCharArray());

                bw.Write(" ".PadRight(8).ToCharArray()); //physical dimension (e.g. uV or degreeC) (left justified)
                bw.Write("0".PadRight(8).ToCharArray()); //physical minimum (e.g. -500 or 34) (right justified)
                bw.Write("1".PadRight(8).ToCharArray()); //physical maximum (e.g. 500 or 40) (right justified)
                bw.Write("-32768".PadRight(8).ToCharArray()); //digital minimum (e.g. -2048) (right justified)
                bw.Write("32767".PadRight(8).ToCharArray()); //digital maximum (e.g. 2047) (right justified)
                // After this field the stream is at byte 472; the 8-byte samples field that
                // follows is skipped by seeking to 480 and written last, and the reserved field
                // then ends the header at 512.
                bw.Write(" ".PadRight(80).ToCharArray()); //prefilering (e.g. HP 0.1Hz LP 75Hz) (left justified)

                //number of samples in each data record
                bw.Seek(480, SeekOrigin.Begin);

                //reserved
                bw.Write(" ".PadRight(32).ToCharArray());

                //number of samples in each record

                int bufferSize = 5;

                // bufferSize counts data bytes written, starting at 5 for the opening time-keeping
                // entry: +0, then 0x14, 0x14 and 0x00.
                Byte zeroByte = 0x00;
                byte annotationSeparator = 0x14; // DEC-20
                byte durationSeparator = 0x15; // DEC-21
                string str = "+0";
                byte[] bytes = Encoding.ASCII.GetBytes(str);
                bw.Write(bytes);
                bw.Write(annotationSeparator);
                bw.Write(annotationSeparator);
                bw.Write(zeroByte);

                // Annotations from every list go into the single record; each becomes +onset,
                // 0x15, duration, 0x14, then each text followed by 0x14 and 0x00, with numbers in
                // invariant format.
                foreach (var annotationsList in tALList)
                {
                    foreach (var annotation in annotationsList)
                    {
                        bytes = Encoding.ASCII.GetBytes("+" + (annotation.Onset.ToString(CultureInfo.InvariantCulture)));
                        bw.Write(bytes);
                        bufferSize += 1 + annotation.Onset.ToString(CultureInfo.InvariantCulture).Length;
                        bw.Write(durationSeparator);
                        bufferSize += 1;
                        bytes = Encoding.ASCII.GetBytes(annotation.Duration.ToString(CultureInfo.InvariantCulture));
                        bw.Write(bytes);
                        bufferSize += annotation.Duration.ToString(CultureInfo.InvariantCulture).Length;

                        bw.Write(annotationSeparator);
                        bufferSize++;
                        foreach (var ann in annotation.Annotations)
                        {
                            bytes = Encoding.ASCII.GetBytes(ann);
                            bw.Write(bytes);
                            bufferSize += ann.Length;
                            bw.Write(annotationSeparator);
                            bw.Write(zeroByte);
                            bufferSize += 2;
                        }
                    }
                }

                // The signal counts 2-byte samples, so an odd total gets one zero pad byte; +0
                // plus one annotation at onset 12.5, duration 3 and text A gives 5 + 5 + 1 + 1 + 1
                // + 1 + 2 = 16 bytes, no pad, and 8 samples.
                if (bufferSize % 2 == 1)
                {
                    bufferSize++;
                    bw.Write(zeroByte);
                }

                // Seeking back fills the skipped samples field at 472 with bufferSize / 2,
                // left-justified in 8 characters.
                bw.Seek(472, SeekOrigin.Begin);
                bw.Write((bufferSize / 2).ToString().PadRight(8).ToCharArray()); //number of samples in each data record
            }
        }

        /// <summary>
        /// Save EDF file and insert tALList to end of the file.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="oFileInfo"></param>
        /// <param name="tALList"></param>
        public static void SaveEDF(string filename, EDFFile oFileInfo, EDFTALList tALList = null)
        {
            // The file is created or truncated before anything else, so if a later step throws,
            // whatever was written so far remains on disk.
            FileStream fs = new FileStream(filename, FileMode.Create);

            // Record duration is cut to whole seconds and only sets the offsets of annotation
            // records: Duration 30 gives +0, +30, +60 for records 0 to 2.
            var epochLength = (int)oFileInfo.Duration;

            Channel annotationChannel = null;
            // With annotations, an extra channel is appended while writing; its Samples comes from
            // GetMaxAnnotationSample and fixes the Samples * 2 bytes each record reserves for
            // annotation text.
            if (tALList != null)
            {
                annotationChannel = new Channel
                {
                    Name = "EDF Annotations",
                    Transducer = string.Empty,
                    PhysicalDimension = string.Empty,
                    PhysicalMinimum = 0,
                    PhysicalMaximum = 1,
                    DigitalMinimum = -32768,
                    DigitalMaximum = 32767,
                    Prefiltering = string.Empty,
                    Reserved = string.Empty,
                    // number of samples in each record
                    Samples = EDFTALListHelper.GetMaxAnnotationSample(tALList),
                };
                // NumberOfSignals must equal Channels.Count on entry and is kept in step here,
                // because it both goes into the header and sizes conversionFactor, which is
                // indexed once per channel.
                oFileInfo.Channels.Add(annotationChannel);
                oFileInfo.NumberOfSignals++;
            }

            // 256 fixed bytes plus 256 per channel, annotation channel included; three signals
            // plus annotations give 256 + 4 * 256 = 1280.
            oFileInfo.HeaderBytes = 256 + 256 * oFileInfo.Channels.Count;

            BinaryWriter bw = new BinaryWriter(fs);

            try
            {
                bw.Write(oFileInfo.Version.PadRight(8).ToCharArray());
                // Patient and recording text are padded and then cut to exactly 80 characters.
                bw.Write(oFileInfo.PatientInfo.PadRight(80).Substring(0, 80).ToCharArray());
                bw.Write(oFileInfo.RecordInfo.PadRight(80).Substring(0, 80).ToCharArray());
                bw.Write(oFileInfo.StartDate.PadRight(8).ToCharArray());
                bw.Write(oFileInfo.StartTime.PadRight(8).ToCharArray());
                bw.Write(oFileInfo.HeaderBytes.ToString().PadRight(8).ToCharArray());
                // A reserved value already starting with EDF+ is kept; anything else, null
                // included, gets EDF+C prepended, so null yields EDF+C and padding.
                bw.Write((oFileInfo.Reserved != null && oFileInfo.Reserved.StartsWith("EDF+") ? oFileInfo.Reserved : "EDF+C " + oFileInfo.Reserved).PadRight(44).ToCharArray());
                bw.Write(oFileInfo.RecordCount.ToString().PadRight(8).ToCharArray());
                // Invariant formatting writes a dot separator, matching the invariant parse in
                // RetrieveEDFFileInfo.
                bw.Write(oFileInfo.Duration.ToString(CultureInfo.InvariantCulture).PadRight(8).ToCharArray());
                bw.Write(oFileInfo.NumberOfSignals.ToString().PadRight(4).ToCharArray());
                // Per-signal fields are written field by field across all channels, the same order
                // RetrieveEDFFileInfo reads them; labels are cut to 16 characters.
                foreach (var item in oFileInfo.Channels)
                    bw.Write(item.Name.PadRight(16).Substring(0, 16).ToCharArray());
                foreach (var item in oFileInfo.Channels)
                    bw.Write(item.Transducer.PadRight(80).ToCharArray());
                foreach (var item in oFileInfo.Channels)
                    bw.Write(item.PhysicalDimension.PadRight(8).ToCharArray());
                foreach (var item in oFileInfo.Channels)
                    bw.Write(FormattingHelper.ToFixedLengthString(item.PhysicalMinimum, 8).ToCharArray());
                foreach (var item in oFileInfo.Channels)
                    bw.Write(FormattingHelper.ToFixedLengthString(item.PhysicalMaximum, 8).ToCharArray());
                foreach (var item in oFileInfo.Channels)
                    bw.Write(FormattingHelper.ToFixedLengthString(item.DigitalMinimum, 8).ToCharArray());
                foreach (var item in oFileInfo.Channels)
                    bw.Write(FormattingHelper.ToFixedLengthString(item.DigitalMaximum, 8).ToCharArray());
                // Null or empty prefiltering and reserved text are replaced by blanks so PadRight
                // is never called on null.
                foreach (var item in oFileInfo.Channels)
                    bw.Write(string.IsNullOrEmpty(item.Prefiltering) ? " ".PadRight(80).ToCharArray() : item.Prefiltering.PadRight(80).ToCharArray());
                foreach (var item in oFileInfo.Channels)
                    bw.Write(item.Samples.ToString().PadRight(8).ToCharArray());
                foreach (var item in oFileInfo.Channels)
                    bw.Write(string.IsNullOrEmpty(item.Reserved) ? " ".PadRight(32).ToCharArray() : item.Reserved.PadRight(32).ToCharArray());

                // The factor is the inverse of the reader's, digital units per physical unit; a
                // zero physical range gives 0, so every sample is written as DigitalMinimum
                // instead of dividing by zero. Physical -500 to 500 over digital -2048 to 2047
                // gives 4.095.
                var conversionFactor = new double[oFileInfo.NumberOfSignals];
                //Compute conversion factor for each signal/ch
                int index = 0;
                foreach (var item in oFileInfo.Channels)
                {
                    if (Math.Abs(item.PhysicalMaximum - item.PhysicalMinimum) < double.Epsilon)
                    {
                        conversionFactor[index] = 0;
                    }
                    else
                    {
                        conversionFactor[index] = (item.DigitalMaximum - item.DigitalMinimum) /
                                                  (item.PhysicalMaximum - item.PhysicalMinimum);
                    }

                    index++;
                }

                // Write data
                for (int i = 0; i < oFileInfo.RecordCount; i++)
                {
                    // Each record writes every channel in Channels order, the interleaving the
                    // reader expects; channel.Data must hold at least RecordCount * Samples values
                    // for every non-annotation channel.
                    int jIndex = 0;
                    foreach (var channel in oFileInfo.Channels)
                    {
                        if (channel.Name != "EDF Annotations")
                        {
                            for (int j = (i) * (channel.Samples); j < channel.Samples * (i + 1); j++)
                            {
                                // Convert.ToInt16 rounds to the nearest integer, halves to even,
                                // and throws OverflowException outside -32768 to 32767; physical 0
                                // gives (0 + 500) * 4.095 - 2048 = -0.5, written as 0 in
                                // little-endian order.
                                short temp =
                                    Convert.ToInt16((channel.Data[j] - channel.PhysicalMinimum) *
                                                    conversionFactor[jIndex] + channel.DigitalMinimum);
                                bw.Write(temp);
                            }
                        }
                        else
                        {
                            // Each annotation record opens with a time-keeping entry, +offset then
                            // 0x14, 0x14 and 0x00, followed by the annotations GetEpochEDFTALLists
                            // returns for record i.
                            var epochOffset = (i) * epochLength;
                            var epochTALList = EDFTALListHelper.GetEpochEDFTALLists(tALList, i, epochLength);

                            Byte zeroByte = 0x00;
                            byte annotationSeparator = 0x14; // DEC-20
                            byte durationSeparator = 0x15; // DEC-21
                            string str = "+";
                            byte[] bytes = Encoding.ASCII.GetBytes(str);
                            bw.Write(bytes);

                            // bufferSize counts the bytes written in this record: 1 for the plus
                            // sign, the offset digits, then 3 separator bytes, so offset 60 gives
                            // 6.
                            int bufferSize = 1;
                            str = epochOffset.ToString();
                            bytes = Encoding.ASCII.GetBytes(str);
                            bw.Write(bytes);
                            bufferSize += str.Length;
                            bw.Write(annotationSeparator);
                            bw.Write(annotationSeparator);
                            bw.Write(zeroByte);
                            bufferSize += 3;

                            // Each annotation uses the same layout as the score file: +onset,
                            // 0x15, duration, 0x14, then each text followed by 0x14 and 0x00.
                            foreach (var annotation in epochTALList)
                            {
                                bytes =
                                    Encoding.ASCII.GetBytes(
                                        "+" + (annotation.Onset.ToString(CultureInfo.InvariantCulture)));
                                bw.Write(bytes);
                                bufferSize += 1 + annotation.Onset.ToString(CultureInfo.InvariantCulture).Length;
                                bw.Write(durationSeparator);
                                bufferSize += 1;
                                bytes =
                                    Encoding.ASCII.GetBytes(annotation.Duration.ToString(CultureInfo.InvariantCulture));
                                bw.Write(bytes);
                                bufferSize += annotation.Duration.ToString(CultureInfo.InvariantCulture).Length;

                                bw.Write(annotationSeparator);
                                bufferSize++;
                                foreach (var ann in annotation.Annotations)
                                {
                                    bytes = Encoding.ASCII.GetBytes(ann);
                                    bw.Write(bytes);
                                    bufferSize += ann.Length;
                                    bw.Write(annotationSeparator);
                                    bw.Write(zeroByte);
                                    bufferSize += 2;
                                }
                            }

                            // The rest of the channel's Samples * 2 bytes is zero-filled; 40
                            // samples with 26 bytes written leave 54 zero bytes.
                            var emptyArraySize = channel.Samples * 2 - bufferSize;
                            if (emptyArraySize > 0)
                            {
                                for (int j = 0; j < emptyArraySize; j++)
                                {
                                    bw.Write(zeroByte);
                                }
                            }
                        }

                        jIndex++;
                    }
                }
            }
            finally
            {
                // Restores the caller's channel list and signal count whether or not writing
                // succeeded.
                if (annotationChannel != null)
                {
                    oFileInfo.Channels.Remove(annotationChannel);
                    oFileInfo.NumberOfSignals--;
                }
                // Disposing the writer also closes the FileStream it wraps.
                bw?.Dispose();
            }
        }
    }
}
