/*
 * Reads the header of a smart EEG recording and then pulls fixed-size signal packets from the
 * stream that follows it. ReadHeader must run first. It stores the stream, tells the extended
 * (customized) header layout from the standard one, and copies the header into hdrex or hdr. It
 * then scans a probe window for the first valid packet delimiter to learn the packet type, size,
 * sampling frequency and device version, and leaves the stream at that packet. ReadPacketSignal,
 * GetPackageCount and ReadFooterSection all rely on that stored stream and packet size. The header
 * properties forward to hdrex or hdr according to Mode, and GetHeaderData rebuilds header bytes
 * from the base structure plus any extended data blocks.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Ralvidor.Essentials.Smart
{

    /// <summary>
    /// Класс для работы с файлами smart
    /// </summary>
    public class SmartEEGFile
    {
        /// <summary>
        /// Size of the buffer the header is read into. ReadHeader rejects any stream shorter than
        /// this, and treats a header longer than this as unknown.
        /// </summary>
        static int SampleHeaderLength = 8192;
        /// <summary>
        /// Number of leading bytes read before the header layout is known. Both signature checks
        /// see only these bytes, and a header shorter than this is rejected.
        /// </summary>
        static int TestSignatureReadLength = 20;
        /// <summary>
        /// Size of the probe window read right after the header. The first packet delimiter must
        /// start within its first 508 bytes, because idx + 5 may not exceed 512.
        /// </summary>
        static int TestDataPackageReadLength = 512;

        /// <summary>
        /// Недостаточная длина файла
        /// </summary>
        public const string ExceptionMessage_SmartHeader_SignatureLow = "SmartHeader_SignatureLow";
        /// <summary>
        /// Неизвестная подпись
        /// </summary>
        public const string ExceptionMessage_SmartHeader_SignatureUnknown = "SmartHeader_SignatureUnknown";
        /// <summary>
        /// Недостаточно данных сигнала
        /// </summary>
        public const string ExceptionMessage_SmartHeader_SignalDataLow = "SmartHeader_SignalDataLow";
        /// <summary>
        /// В данных не найдены начальные разделители пересылки пакетов
        /// </summary>
        public const string ExceptionMessage_SmartHeader_SignalDelimiterSearchError = "SmartHeader_SignalDelimiterSearchError";
        /// <summary>
        /// Неправильный размер данных
        /// </summary>
        public const string ExceptionMessage_SmartHeader_SignalInvalidDataSize = "SmartHeader_SignalInvalidDataSize";
        /// <summary>
        /// Неизвестный тип пакета
        /// </summary>
        public const string ExceptionMessage_SmartHeader_SignalPacketTypeUnknown = "SmartHeader_SignalPacketTypeUnknown";
        /// <summary>
        /// Пакетный сигнал исчерпал лимит глубины
        /// </summary>
        public const string ExceptionMessage_SmartHeader_SignalPacket_DepthLimit = "Smart_SignalPacket_DepthLimit";
        /// <summary>
        /// Конец файла
        /// </summary>
        public const string ExceptionMessage_SmartHeader_SignalPacket_EndOfFile = "Smart_SignalPacket_EndOfFile";
        /// <summary>
        /// Полный блок FF
        /// </summary>
        public const string ExceptionMessage_SmartHeader_SignalPacket_FullFFBlock = "Smart_SignalPacket_FullFFBLock";


        /// <summary>
        /// Packet type found by ReadHeader; nothing else in this class writes it.
        /// </summary>
        SmartConst.PacketType SignalPacketType;
        /// <summary>
        /// Defaults to 250. Each ReadHeader resets it to 250 before the packet type may raise it to
        /// 500 or 2000.
        /// </summary>
        int samplingFrequency = 250;
        /// <summary>
        /// Byte count that ElectrodeBitArray gives for the device version detected by ReadHeader;
        /// it stays 0 until then.
        /// </summary>
        public int DataChipCount = 0;
        /// <summary>
        /// Stays 1 unless the packet type is one of the x2 or x8 variants, which set 2 or 8.
        /// </summary>
        int resolution = 1;
        /// <summary>
        /// Stream handed to ReadHeader and kept for later packet, footer and count reads. No member
        /// of this class closes it, and ReadPacketSignal and ReadFooterSection both move its
        /// position.
        /// </summary>
        System.IO.Stream stream = null;

        /// <summary>
        /// Standard header layout; filled by SetHeaderData and used by the properties whenever Mode
        /// is not extended.
        /// </summary>
        SmartFileHeader hdr;
        /// <summary>
        /// Extended header base layout; used whenever Mode.IsExtended() is true.
        /// </summary>
        SmartFileHeaderEx hdrex;
        /// <summary>
        /// Extended blocks in header order. It is null until a block is parsed or added, and each
        /// extended ReadHeader sets it to null again, so blocks added earlier with
        /// AddExtendedDataBlock are dropped.
        /// </summary>
        List<ExtendedDataBlock> ExtDataBlockList = null;
        /// <summary>
        /// Length of the trailing block examined by ReadFooterSection.
        /// </summary>
        int FooterSectionLength = 512;


        /// <summary>
        /// The mode given here only applies until ReadHeader, which replaces it with the detected
        /// one.
        /// </summary>
        public SmartEEGFile(SmartHeaderMode Mode)
        {
            this.Mode = Mode;
            DeviceVersion = 0;
        }
        /// <summary>
        /// Same as passing SmartHeaderMode.DoesNotMatter.
        /// </summary>
        public SmartEEGFile()
        {
            Mode = SmartHeaderMode.DoesNotMatter;
            DeviceVersion = 0;
        }

        /// <summary>
        /// Set by a constructor, then set to Customized or Standard by ReadHeader depending on
        /// which signature matched.
        /// </summary>
        public SmartHeaderMode Mode { get; private set; }
        /// <summary>
        /// Set from the packet type during ReadHeader; 0 before that.
        /// </summary>
        public int DeviceVersion { get; private set; }

        /// <summary>
        /// Samples per second implied by the packet type, e.g. 500 for PACK_SIGNALS_24x2.
        /// </summary>
        public int SamplingFrequency
        {
            get { return samplingFrequency; }
            private set { samplingFrequency = value; }
        }

        /// <summary>
        /// Кратность частоты дискретизации
        /// </summary>
        public int Resolution
        {
            get { return resolution; }
            private set { resolution = value; }
        }
        /// <summary>
        /// Размер потокового пакета данных
        /// </summary>
        public int SignalPacketDataSize { get; private set; }
        /// <summary>
        /// Full packet length, set by ReadHeader to SignalPacketDataSize + 6, e.g. 81 + 6 = 87 for
        /// PACK_SIGNALS. It stays 0 until then, and while it is 0 ReadPacketSignal returns null.
        /// </summary>
        public int SignalPacketSize { get; private set; }
        /// <summary>
        /// Размер заголовка
        /// </summary>
        public int HeaderSize { get; private set; }



        /// <summary>
        /// Returns false only for a null stream; every other failure throws an Exception whose
        /// message is one of the constants above. Reading starts at the stream's current position,
        /// and on success the stream is left at the first packet delimiter.
        /// </summary>
        public bool ReadHeader(System.IO.Stream stream)
        {
            if (stream == null)
                return false;
            this.stream = stream;
            // One buffer serves both reads: first the 20 test bytes, then the rest of the header
            // directly after them.
            byte[] Header = new byte[SampleHeaderLength];
            // The whole stream must hold at least 8192 bytes, even when the header itself is
            // shorter.
            if (SampleHeaderLength > stream.Length)
                throw (new Exception(ExceptionMessage_SmartHeader_SignatureLow));
            // Only these first 20 bytes are read before the layout is decided; the extended check
            // may also report where its signature starts and the full header length.
            stream.Read(Header, 0, TestSignatureReadLength);

            int SignatureStartIndex = -1;
            int HeaderSizeTmp = -1;
            // The extended signature is tried first; the standard signature is then checked at
            // offset 4 of the same bytes.
            if (SmartFileHeaderEx.IsSignature(Header, ref SignatureStartIndex, ref HeaderSizeTmp))
            {
                Mode = SmartHeaderMode.Customized;
                HeaderSize = HeaderSizeTmp;
            }
            else if (SmartFileHeader.IsSignature(Header, 4))
            {
                Mode = SmartHeaderMode.Standard;
                // The standard header length is the marshalled size of SmartFileHeader.
                HeaderSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(SmartFileHeader));
            }
            if (SignatureStartIndex == -1 || HeaderSize <= 0)
                throw (new Exception(ExceptionMessage_SmartHeader_SignatureUnknown));
            // The second read appends to Header after the first 20 bytes, so HeaderSize must lie
            // between 20 and 8192.
            if (HeaderSize < TestSignatureReadLength || HeaderSize > Header.Length)
                throw (new Exception(ExceptionMessage_SmartHeader_SignatureUnknown));
            // After this read the stream sits just past the header, which is where the packet
            // probe begins.
            stream.Read(Header, TestSignatureReadLength, HeaderSize - TestSignatureReadLength);
            SetHeaderData(Header, HeaderSize);

            // Remembered so the stream can be rewound to the packet start after the 512-byte probe
            // read has moved it on.
            long OriginalPosition = stream.Position;

            //Читаем проверочный пакет с данными
            byte[] DataPackageArr = new byte[TestDataPackageReadLength];
            // The probe needs 512 bytes after the header; a shorter stream throws SignalDataLow.
            if (stream.Position + DataPackageArr.Length > stream.Length)
                throw (new Exception(ExceptionMessage_SmartHeader_SignalDataLow));

            stream.Read(DataPackageArr, 0, DataPackageArr.Length);

            //Поиск начала и типа потокового пакета данных
            int DeviceVersion = 0;
            // These locals shadow the members of the same names, and the members are written only
            // after a packet is found. A throw therefore keeps the earlier DeviceVersion, type and
            // sizes, while SamplingFrequency and Resolution have already been reset below.
            SmartConst.PacketType SignalPacketType = SmartConst.PacketType.PACK_UNKNOWN;
            int SignalPacketDataSize = 0;
            int StartIndex = 0;
            int idx = 0;
            SamplingFrequency = 250;
            Resolution = 1;
            // Scans byte by byte for a START_DELIMITER followed by four descriptor bytes: the
            // type, a byte at offset 2, a byte at offset 3 that must match the expected data size,
            // and a checksum. A delimiter whose checksum fails is treated as ordinary data, and
            // the scan moves on by one byte.
            while (true)
            {
                if (idx + 5 > DataPackageArr.Length)
                    throw (new Exception(ExceptionMessage_SmartHeader_SignalDelimiterSearchError));

                byte SyncByte = DataPackageArr[idx];
                if (SyncByte == SmartConst.START_DELIMITER)
                {
                    byte SignalPacketTypeTmp = DataPackageArr[idx + 1];
                    byte SignalPacketDataSizeTmp = DataPackageArr[idx + 2];
                    byte SignalPacketModeTmp = DataPackageArr[idx + 3];
                    byte SignalPacketCheckSumTmp = DataPackageArr[idx + 4];
                    // The checksum is the sum of the three descriptor bytes cut to one byte, e.g.
                    // 0x0A + 0x51 + 0xC0 = 0x11B gives 0x1B.
                    byte CheckSum = (byte)(SignalPacketTypeTmp + SignalPacketDataSizeTmp + SignalPacketModeTmp);
                    if (SignalPacketCheckSumTmp == CheckSum)
                    {
                        SignalPacketType = (SmartConst.PacketType)SignalPacketTypeTmp;
                        // Each accepted type sets the data size and the device version; the x2 and
                        // x8 variants also set the sampling frequency and its multiple. The listed
                        // 8, 16 and 6 types and any other value throw.
                        switch (SignalPacketType)
                        {
                            case SmartConst.PacketType.PACK_SIGNALS:
                                SignalPacketDataSize = 81;
                                if (SignalPacketModeTmp != SignalPacketDataSize)
                                    throw (new Exception(ExceptionMessage_SmartHeader_SignalInvalidDataSize));
                                DeviceVersion = 92;
                                break;
                            case SmartConst.PacketType.PACK_SIGNALSBTEX:
                                SignalPacketDataSize = 106;
                                if (SignalPacketModeTmp != SignalPacketDataSize)
                                    throw (new Exception(ExceptionMessage_SmartHeader_SignalInvalidDataSize));
                                DeviceVersion = 94;
                                break;
                            case SmartConst.PacketType.PACK_SIGNALS_24:
                                SignalPacketDataSize = 81;
                                if (SignalPacketModeTmp != SignalPacketDataSize)
                                    throw (new Exception(ExceptionMessage_SmartHeader_SignalInvalidDataSize));
                                DeviceVersion = 93;
                                break;
                            case SmartConst.PacketType.PACK_SIGNALS_32:
                                SignalPacketDataSize = 106;
                                if (SignalPacketModeTmp != SignalPacketDataSize)
                                    throw (new Exception(ExceptionMessage_SmartHeader_SignalInvalidDataSize));
                                DeviceVersion = 96;
                                break;
                            case SmartConst.PacketType.PACK_SIGNALS_24x2:
                                SamplingFrequency = 500;
                                Resolution = 2;
                                SignalPacketDataSize = 153;
                                if (SignalPacketModeTmp != SignalPacketDataSize)
                                    throw (new Exception(ExceptionMessage_SmartHeader_SignalInvalidDataSize));
                                DeviceVersion = 93;
                                break;
                            case SmartConst.PacketType.PACK_SIGNALS_32x2:
                                SamplingFrequency = 500;
                                Resolution = 2;
                                SignalPacketDataSize = 202;
                                if (SignalPacketModeTmp != SignalPacketDataSize)
                                    throw (new Exception(ExceptionMessage_SmartHeader_SignalInvalidDataSize));
                                DeviceVersion = 96;
                                break;
                            case SmartConst.PacketType.PACK_SIGNALS_64://64x1
                                SignalPacketDataSize = 202;
                                if (SignalPacketModeTmp != SignalPacketDataSize)
                                    throw (new Exception(ExceptionMessage_SmartHeader_SignalInvalidDataSize));
                                DeviceVersion = 98;
                                break;
                            case SmartConst.PacketType.PACK_SIGNALS_64x8:
                                SamplingFrequency = 2000;
                                Resolution = 8;
                                SignalPacketDataSize = 1546;
                                // Unlike the other types, this one requires 10 in the size byte
                                // rather than its data size of 1546; ReadPacketSignal also accepts
                                // 10 there.
                                if (SignalPacketModeTmp != 10)
                                    throw (new Exception(ExceptionMessage_SmartHeader_SignalInvalidDataSize));
                                DeviceVersion = 98;
                                break;
                            case SmartConst.PacketType.PACK_SIGNALS_8:
                            case SmartConst.PacketType.PACK_SIGNALS_16:
                            case SmartConst.PacketType.PACK_SIGNALS_6:
                            default:
                                throw (new Exception(ExceptionMessage_SmartHeader_SignalPacketTypeUnknown));
                        }
                        // Adding the delimiter offset makes the stream resume exactly at the
                        // packet start, e.g. a delimiter at probe index 3 skips three bytes of the
                        // probe.
                        StartIndex = idx;
                        OriginalPosition += StartIndex;
                        break;
                    }
                }
                idx++;
            }
            // Rewinds from the end of the probe to the packet start found above.
            stream.Position = OriginalPosition;

            this.DeviceVersion = DeviceVersion;
            this.SignalPacketType = SignalPacketType;
            this.SignalPacketDataSize = SignalPacketDataSize;
            // Each packet takes six bytes more than its data, e.g. 202 + 6 = 208 for
            // PACK_SIGNALS_32x2.
            this.SignalPacketSize = SignalPacketDataSize + 6;

            var ChipArr = new ElectrodeBitArray();
            // DataChipCount follows the device version stored just above.
            DataChipCount = ChipArr.GetByteCount(this.DeviceVersion);
            
            return true;
        }

        /// <summary>
        /// Чтение пакета
        /// </summary>
        public PacketSignals ReadPacketSignal(ref int DepthCounter)
        {
            
            // Each failed read recurses with DepthCounter one higher, so a call chain that starts
            // at 0 gives up after 257 reads. The caller owns the counter and passes it by
            // reference.
            if (DepthCounter > 256)
            {
                throw (new Exception(ExceptionMessage_SmartHeader_SignalPacket_DepthLimit));
            }
            // Without a successful ReadHeader there is no stream or packet size, so null is
            // returned.
            if (stream == null)
                return null;
            if (SignalPacketSize <= 0)
                return null;
            byte[] PacketBytes = new byte[SignalPacketSize];
            // A full packet must remain in the stream; with fewer bytes left this throws EndOfFile
            // rather than returning a short packet.
            if (stream.Position > stream.Length - SignalPacketSize)
            {
                throw (new Exception(ExceptionMessage_SmartHeader_SignalPacket_EndOfFile));
            }
            // Kept so resynchronisation can seek relative to where this read began.
            long OriginalPosition = stream.Position;
            int ReadedLength = stream.Read(PacketBytes, 0, PacketBytes.Length);
            PacketSignals Packet = null;
            if (ReadedLength == (SignalPacketSize))
            {
                // The type byte at SmartConst.PacketTypePosition decides whether the block is
                // treated as a signal packet or as filler.
                SmartConst.PacketType ServiceByte = (SmartConst.PacketType)PacketBytes[SmartConst.PacketTypePosition];
                if (SmartConst.IsSignalPacket(ServiceByte))
                {
                    byte SignalPacketLength = PacketBytes[3];
                    // Byte 3 must hold the data size found by ReadHeader, or 10 as for
                    // PACK_SIGNALS_64x8. Any other value discards the packet before any checksum
                    // test.
                    if (SignalPacketLength == SignalPacketDataSize || SignalPacketLength == 10)
                    {
                        // A packet is returned only if it has more than five content bytes, a
                        // valid checksum and valid delimiters; any other packet is set back to
                        // null.
                        bool PacketValid = false;
                        Packet = new PacketSignals(PacketBytes);
                        if (Packet.Contents != null && Packet.Contents.Length > 5)
                        {
                            if (Packet.CheckSumValid())
                            {
                                if (Packet.DelimitersValid())
                                {
                                    PacketValid = true;
                                }
                            }
                        }
                        if (!PacketValid)
                            Packet = null;
                    }
                }
                else
                {
                    // A non-signal block whose bytes from index 1 onward are all 0xFF ends the
                    // signal. Byte 0 is not checked, which matches the layout ReadFooterSection
                    // reads, where byte 0 carries the stop cause.
                    if (PacketBytes[1] == 0xFF)
                    {
                        bool FullFilledBlock = true;
                        for (int i = 1; i < PacketBytes.Length; i++)
                        {
                            if (PacketBytes[i] != 0xFF)
                            {
                                FullFilledBlock = false;
                                break;
                            }
                        }
                        if (FullFilledBlock)
                        {
                            // The counter is cleared before throwing, so the caller can reuse it.
                            DepthCounter = 0;
                            throw (new Exception(ExceptionMessage_SmartHeader_SignalPacket_FullFFBlock));
                        }
                    }
                }
            }
            else
            {
                // A zero-length read returns null at once; a partial read of nonzero length falls
                // through to resynchronisation.
                if (ReadedLength == 0)
                {
                    return null;
                }
            }
            if (Packet == null)
            {
                // Resynchronisation looks for the next START_DELIMITER after byte 0 in the bytes
                // just read and seeks there. For example, a delimiter at offset 40 of an 87-byte
                // read restarts 40 bytes after OriginalPosition; if none is found, the whole block
                // is skipped.
                int newPos = -1;
                for (int i = 1; i < PacketBytes.Length; i++)
                {
                    if (PacketBytes[i] == SmartConst.START_DELIMITER)
                    {
                        newPos = i;
                        break;
                    }
                }
                if (newPos != -1)
                {
                    stream.Position = OriginalPosition + newPos;
                }
                else
                    stream.Position = OriginalPosition + PacketBytes.Length;

                DepthCounter++;
                // Each retry recurses, so the DepthCounter check at the top is what bounds the
                // depth.
                return ReadPacketSignal(ref DepthCounter);
            }
            else
                return Packet;
        }



        //EXTENDED HEADER

        /// <summary>
        /// Добавляем блок данных
        /// </summary>
        public void AddExtendedDataBlock(ExtendedDataBlock block)
        {
            // At most one block per BlockType is kept. An existing block of the same type is
            // removed and the new one appended, so replacing a block also moves it to the end of
            // the header order.
            if (ExtDataBlockList == null)
                ExtDataBlockList = new List<ExtendedDataBlock>();
            ExtendedDataBlock Entry = null;
            foreach (var item in ExtDataBlockList)
            {
                if (item.BlockType == block.BlockType)
                {
                    Entry = item;
                    break;
                }
            }
            if (Entry != null)
                ExtDataBlockList.Remove(Entry);
            ExtDataBlockList.Add(block);
        }
        /// <summary>
        /// Количество расширенных блоков
        /// </summary>
        public int ExtendedDataBlockCount
        {
            get
            {
                // A null list and an empty list both give 0.
                if (ExtDataBlockList != null)
                    if (ExtDataBlockList.Count > 0)
                        return ExtDataBlockList.Count;
                return 0;
            }
        }
        /// <summary>
        /// Получить данные
        /// </summary>
        public ExtendedDataBlock GetExtendedDataBlock(int Index)
        {
            if (ExtDataBlockList == null)
                return null;
            // An index out of range returns null instead of throwing.
            if (Index >= 0 && Index < ExtendedDataBlockCount)
                return ExtDataBlockList[Index];
            return null;
        }

        /// <summary>
        /// In extended mode the result is the base header followed by extended blocks in list
        /// order, packed while the total stays within HeaderLengthMax. In standard mode it is the
        /// standard header bytes, and HeaderLengthMax is ignored. As a side effect, each block's
        /// Approved flag records whether that block was included.
        /// </summary>
        public byte[] GetHeaderData(int HeaderLengthMax)
        {
            if (Mode.IsExtended())
            {
                var Base = hdrex.GetBaseContents();
                if (ExtDataBlockList != null)
                {
                    int length = Base.Length;
                    // All flags are cleared first, so blocks after an early stop stay marked
                    // false.
                    foreach (var item in ExtDataBlockList)
                        item.Approved = false;
                    // Packing stops at the first block that is empty or would overflow, so later
                    // blocks are dropped even when they would fit. With HeaderLengthMax 1000, a
                    // base of 600 and blocks of 300, 200 and 50 bytes, the first block is approved
                    // (900). The second would reach 1100 and stops the loop, so the 50-byte block
                    // is left out although 950 would fit.
                    foreach (var ExtBlock in ExtDataBlockList)
                    {
                        if (ExtBlock.contents != null && ExtBlock.contents.Length > 0)
                        {
                            if (length + ExtBlock.contents.Length <= HeaderLengthMax)
                            {
                                ExtBlock.Approved = true;
                                length += ExtBlock.contents.Length;
                            }
                            else
                            {
                                ExtBlock.Approved = false;
                                break;
                            }
                        }
                        else
                        {
                            ExtBlock.Approved = false;
                            break;
                        }
                    }
                    // The buffer is sized to exactly the approved total computed above.
                    byte[] Packed = new byte[length];
                    int idx = 0;
                    Base.CopyTo(Packed, idx);
                    idx = Base.Length;
                    foreach (var ExtBlock in ExtDataBlockList)
                    {
                        if (ExtBlock.Approved)
                        {
                            ExtBlock.contents.CopyTo(Packed, idx);
                            idx += ExtBlock.contents.Length;
                        }
                    }
                    return Packed;
                }
                else
                    return Base;
            }
            else
                return hdr.GetContents();
        }

        /// <summary>
        /// Copies the base structure byte by byte from contents into the header's Contents buffer.
        /// In extended mode it then parses the extended blocks that follow, reading no further than
        /// Size, the header length found by ReadHeader, for a block start.
        /// </summary>
        unsafe private void SetHeaderData(byte[] contents, int Size)
        {
            if (Mode.IsExtended())
            {
                int BaseLength = System.Runtime.InteropServices.Marshal.SizeOf(typeof(SmartFileHeaderEx));
                fixed (byte* ptr = hdrex.Contents)
                {
                    for (int i = 0; i < BaseLength; i++)
                        ptr[i] = contents[i];
                };

                //ext blocks
                this.ExtDataBlockList = null;
                // Each block begins with a big-endian 16-bit length that counts the whole block,
                // followed by a type byte at offset 2.
                int Index = BaseLength;
                while (true)
                {
                    // Another block can start only if at least 16 bytes remain, both within Size
                    // and within the buffer.
                    if (Index + 16 > Size || Index + 16 > contents.Length)
                        break;
                    // Example: bytes 0x01 0x2C give 0x012C = 300, so the next block starts 300
                    // bytes later.
                    int ContentLength = (contents[Index] << 8) | (contents[Index + 1]);
                    // A length of 16 or less, a length of 2000 or more, or a block reaching past
                    // the buffer ends the parse. The length is checked against the buffer, not
                    // against Size.
                    if (ContentLength > 16 && ContentLength < 2000 && Index + ContentLength <= contents.Length)
                    {
                        ExtendedBlockType ExtBlockType = (ExtendedBlockType)contents[Index + 2];
                        // Only Commutation, View and PataDataEx blocks are kept. A block of
                        // another type with a valid length is skipped, but Index still advances
                        // past it.
                        switch (ExtBlockType)
                        {
                            case ExtendedBlockType.Commutation:
                            case ExtendedBlockType.View:
                            case ExtendedBlockType.PataDataEx:
                                if (ExtDataBlockList == null)
                                    ExtDataBlockList = new List<ExtendedDataBlock>();
                                ExtendedDataBlock ExtBlock = new ExtendedDataBlock(ExtBlockType);
                                // The stored contents include the block's own length and type
                                // bytes, and GetHeaderData writes them back as they are.
                                ExtBlock.contents = new byte[ContentLength];
                                Array.Copy(contents, Index, ExtBlock.contents, 0, ExtBlock.contents.Length);
                                ExtDataBlockList.Add(ExtBlock);
                                break;

                        }
                    }
                    else
                        break;
                    Index += ContentLength;
                }
            }
            else
            {
                // Standard mode copies only the marshalled size of SmartFileHeader; any header
                // bytes beyond that are not kept.
                int StructLength = System.Runtime.InteropServices.Marshal.SizeOf(typeof(SmartFileHeader));
                fixed (byte* ptr = hdr.Contents)
                {
                    for (int i = 0; i < StructLength; i++)
                        ptr[i] = contents[i];
                };
            }
        }

        /// <summary>
        /// Delegates to whichever header the current Mode selects.
        /// </summary>
        public void UpdateSignature()
        {
            if (Mode.IsExtended())
                hdrex.UpdateSignature();
            else
                hdr.UpdateSignature();
        }
        /// <summary>
        /// Unpacks a 32-bit value laid out as in the FAT/DOS date-time format. Bits 0-4 hold
        /// seconds divided by two, 5-10 minutes, 11-15 hours, 16-20 the day, 21-24 the month and
        /// 25-31 years since 1980. Example: a low 5-bit field of 7 gives 14 seconds.
        /// </summary>
        public static DateTime FileDateTimeToDateTime(uint fdt)
        {
            int Second = ((int)fdt & 0x1F) << 1;
            int Minute = ((int)fdt & 0x7E0) >> 5;
            int Hour = ((int)fdt & 0xF800) >> 11;
            int Day = ((int)fdt & 0x1F0000) >> 16;
            int Month = ((int)fdt & 0x1E00000) >> 21;
            uint Year = (fdt & 0xFE000000) >> 25;
            Year += 1980;
            DateTime tmp;
            // Out-of-range fields, such as a month of 0 or 13, make the DateTime constructor
            // throw, and the current local time is returned instead.
            try
            {
                tmp = new DateTime((int)Year, Month, Day, Hour, Minute, Second);
                return tmp;
            }
            catch (Exception)
            {
            }
            return DateTime.Now;
        }
        /// <summary>
        /// Packs the same layout. Seconds are halved, so odd seconds round down: 37 s is stored as
        /// 18 and reads back as 36. Years outside 1980 to 2107 do not fit the 7-bit year field.
        /// </summary>
        public static uint DateTimeToFileDateTime(DateTime value)
        {
            return (uint)((value.Second / 2) & 0x1F | (value.Minute << 5) & 0x7E0 | (value.Hour << 11) & 0xF800 | (value.Day << 16) & 0x1F0000 |
                (value.Month << 21) & 0x1E00000 | ((value.Year - 1980) << 25) & 0xFE000000);
        }

        /// <summary>
        /// Время
        /// </summary>
        public DateTime HeaderDateTime
        {
            // Like the other header properties, reads and writes go to the extended or the
            // standard header depending on Mode.
            get
            {
                if (Mode.IsExtended())
                    return hdrex.HeaderDateTime;
                else
                    return hdr.HeaderDateTime;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.HeaderDateTime = value;
                else
                    hdr.HeaderDateTime = value;
            }
        }
        /// <summary>
        /// Дата время
        /// </summary>
        public uint FileDateTime
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.FileDateTime;
                else
                    return hdr.FileDateTime;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.FileDateTime = value;
                else
                    hdr.FileDateTime = value;
            }
        }
        public string ExaminationGUIDStr
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.ExaminationGUIDStr;
                else
                    return hdr.ExaminationGUIDStr;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.ExaminationGUIDStr = value;
                else
                    hdr.ExaminationGUIDStr = value;
            }
        }
        public Guid ExaminationGUID
        {
            // A GUID string that is missing or cannot be parsed yields Guid.Empty rather than an
            // exception.
            get
            {

                try
                {
                    if (Mode.IsExtended())
                        return new Guid(hdrex.ExaminationGUIDStr);
                    else
                        return new Guid(hdr.ExaminationGUIDStr);
                }
                catch (Exception)
                {
                    return Guid.Empty;
                }
            }
            // The setter stores the default ToString form: 32 hex digits grouped with hyphens.
            set
            {
                if (Mode.IsExtended())
                    hdrex.ExaminationGUIDStr = value.ToString();
                else
                    hdr.ExaminationGUIDStr = value.ToString();
            }
        }
        public string Name
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.Name;
                else
                    return hdr.Name;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.Name = value;
                else
                    hdr.Name = value;
            }
        }
        public DateTime Born
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.Born;
                else
                    return hdr.Born;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.Born = value;
                else
                    hdr.Born = value;
            }
        }

        /// <summary>
        /// Formats Born with the current culture's short date pattern; any exception gives "-".
        /// </summary>
        public string GetBornString()
        {
            try
            {
                DateTime tmp = this.Born;
                return tmp.ToShortDateString();
            }
            catch (Exception ex)
            {
            }
            return "-";
        }

        public string Gender
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.Gender;
                else
                    return hdr.Gender;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.Gender = value;
                else
                    hdr.Gender = value;
            }
        }
        public string Address
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.Address;
                else
                    return hdr.Address;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.Address = value;
                else
                    hdr.Address = value;
            }
        }
        /// <summary>
        /// Phone exists only in the extended header: in standard mode the getter returns null and
        /// the setter does nothing. Job, Direction, Comment, Doctor and History behave the same
        /// way.
        /// </summary>
        public string Phone
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.Phone;
                else
                    return null;
            }
            set {
                if (Mode.IsExtended())
                    hdrex.Phone = value;
            }
        }
        public string Passport
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.Passport;
                else
                    return hdr.Passport;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.Passport = value;
                else
                    hdr.Passport = value;
            }
        }
        public string Diagnosis
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.Diagnosis;
                else
                    return hdr.Diagnosis;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.Diagnosis = value;
                else
                    hdr.Diagnosis = value;
            }
        }
        public string Job
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.Job;
                else
                    return null;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.Job = value;
            }
        }
        public string Direction
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.Direction;
                else
                    return null;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.Direction = value;
            }
        }
        public string Comment
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.Comment;
                else
                    return null;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.Comment = value;
            }
        }
        public string Doctor
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.Doctor;
                else
                    return null;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.Doctor = value;
            }
        }
        public string History
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.History;
                else
                    return null;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.History = value;
            }
        }

        public string ExamDescription
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.ExamDescription;
                else
                    return hdr.ExamDescription;
            }
            set
            {

                if (Mode.IsExtended())
                    hdrex.ExamDescription = value;
                else
                    hdr.ExamDescription = value;
            }
        }
        /// <summary>
        /// Height and Weight read as -1 outside extended mode, and writes there are ignored.
        /// </summary>
        public float Height
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.Height;
                else
                    return -1;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.Height = value;
            }
        }

        public float Weight
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.Weight;
                else
                    return -1;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.Weight = value;
            }
        }

        /// <summary>
        /// The firmware numbers read as 0 outside extended mode, and writes there are ignored.
        /// </summary>
        public int FirmwareMajor
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.FirmwareMajor;
                else
                    return 0;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.FirmwareMajor = value;
            }
        }

        public int FirmwareMinor
        {
            get
            {
                if (Mode.IsExtended())
                    return hdrex.FirmwareMinor;
                else
                    return 0;
            }
            set
            {
                if (Mode.IsExtended())
                    hdrex.FirmwareMinor = value;
            }
        }

        /// <summary>
        /// Flags live only in the standard header, and the test is for Standard exactly. In any
        /// other mode, DoesNotMatter included, SetFlag does nothing and GetFlag returns false.
        /// </summary>
        public void SetFlag(SmartHeaderFlags flag, bool State)
        {
            if (Mode == SmartHeaderMode.Standard)
                hdr.SetFlag(flag, State);
        }
        public bool GetFlag(SmartHeaderFlags flag)
        {
            if (Mode == SmartHeaderMode.Standard)
                return hdr.GetFlag(flag);
            else
                return false;
        }

        /// <summary>
        /// Reads the last 512 bytes. When bytes 1 to 511 are all 0xFF, byte 0 is returned as the
        /// stop cause; otherwise, or when the stream is 512 bytes or shorter, the result is
        /// STOP_NOT_DETECTED. It uses the stream from ReadHeader and moves the position toward the
        /// end, so a caller still reading packets has to restore the position.
        /// </summary>
        public SmartFileFooterEx ReadFooterSection()
        {
            long Index = stream.Length - this.FooterSectionLength;
            if (Index > 0)
            {
                stream.Position = Index;
                byte[] LastBytes = new byte[this.FooterSectionLength];
                int ReadedLength = stream.Read(LastBytes, 0, LastBytes.Length);
                if (ReadedLength == this.FooterSectionLength)
                {
                    bool FullFFBlock = true;
                    for (int i = 1; i < FooterSectionLength; i++)
                    {
                        if (LastBytes[i] != 0xFF)
                        {
                            FullFFBlock = false;
                            break;
                        }
                    }
                    if (FullFFBlock)
                    {
                        SmartFileFooterEx Footer = new SmartFileFooterEx()
                        {
                            StopCause = (SmartRecordStopCauses)LastBytes[0]
                        };
                        return Footer;
                    }
                }
            }
            return new SmartFileFooterEx(SmartRecordStopCauses.STOP_NOT_DETECTED);
        }

        /// <summary>
        /// Divides the bytes after the header by the packet size with integer division. A
        /// 88,024-byte stream with a 1,024-byte header and 87-byte packets gives 87,000 / 87 =
        /// 1000. It needs ReadHeader first and subtracts neither the offset to the first delimiter
        /// nor a footer block.
        /// </summary>
        public int GetPackageCount()
        {
            long flen = stream.Length;
            long len = flen - this.HeaderSize;
            return (int)(len / SignalPacketSize);
        }



        /// <summary>
        /// Reports only the detected mode and the device version.
        /// </summary>
        public override string ToString()
        {
            StringBuilder SB = new StringBuilder();
            SB.Append("HeaderMode = ");
            SB.Append(Mode);
            SB.Append(" DevVersion = ");
            SB.Append(DeviceVersion);
            return SB.ToString();
        }

    }
}
