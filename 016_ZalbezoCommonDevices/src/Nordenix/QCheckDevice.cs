/*
 * Scans contact voltage and impedance over CAN for Q21 and Zalbezo21 units. The constructor
 * selects the first matching device and fixes error offsets by device type. Each scan sets the
 * drive current through an SPI word transaction and flushes one pending message. For each channel
 * it then writes port A and port C bytes, waits 20 ms, and averages two readings from the SPI
 * ADCs. GetContactVoltage does one SPI request and reply and checks the reply.
 * GetConnectedQCheckDevices probes every online interface with a temporary instance and releases
 * it once its devices are recorded.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Peak.Can.Basic;

namespace Zalbezo.Common.Devices.Nordenix
{
    /// <summary>
    /// Impedance and contact-voltage device for Q21 and Zalbezo21 units; it scans 21 electrodes
    /// through port A and port C switching.
    /// </summary>
    public class QCheckDevice : NordenixCANBUSApiBase, INordenixImpedanceDevice
    {
        /// <summary>
        /// Set only when the constructor finds at least one Q21 or Zalbezo21 device.
        /// </summary>
        readonly NordenixDevice _selectedQCheckDevice;

        /// <summary>
        /// The constructor sets this to 0 V for Zalbezo21 and 0.035 V otherwise. GetImpedance
        /// subtracts it from the averaged contact voltage.
        /// </summary>
        readonly double _voltageError;
        /// <summary>
        /// The constructor sets this to 4000 for Zalbezo21 and 5000 otherwise. GetImpedance
        /// subtracts it before dividing by 1000.
        /// </summary>
        readonly double _impedanceError;

        [Obsolete]
        public static int[] QCheckChannelReOrderIndices;

        /// <summary>
        /// Clamps the request to 0–2.5 V and converts it at 65536 / 5 = 13107.2 counts per volt,
        /// capped at 16383. For example, 0 V gives 0, and 1.25 V gives 16384, which is capped to
        /// 16383. The count goes to the AD5663Current SPI device.
        /// </summary>
        private void SetCurrentDriveVoltage(double dbVoltage)
        {
            const double SpiVoltageFactor = 65_536d / (2 * 2.5);
            const double Spi16BitMaxValue = 16_383d;

            if (dbVoltage > 2.5)
            {
                dbVoltage = 2.5;
            }

            if (dbVoltage < 0)
            {
                dbVoltage = 0;
            }

            var voltage = (short)Math.Min(dbVoltage * SpiVoltageFactor, Spi16BitMaxValue);
            if (voltage > Spi16BitMaxValue)
            {
                voltage = 16_383;
            }

            if (voltage < 0)
            {
                voltage = 0;
            }

            // BitConverter uses host byte order. On a little-endian host, element 1 is the high
            // byte, and _spiWordTransaction sends it first.
            var byteArr = BitConverter.GetBytes(voltage);
            _spiWordTransaction((byte)MiniCheckTrodeSpiDevices.AD5663Current, byteArr);
        }

        /// <summary>
        /// send 16Bit value to SPI word transaction device
        /// </summary>
        /// <param name="byteDeviceNum"></param>
        /// <param name="byteSpiWriteBytes"></param>
        private void _spiWordTransaction(byte byteDeviceNum, IReadOnlyList<byte> byteSpiWriteBytes)
        {
            // Message layout: byte 0 is the SPI device, byte 1 is element 1, byte 2 is element 0,
            // and bytes 3–7 stay zero.
            var canMsgTx = new byte[8];
            canMsgTx[0] = byteDeviceNum;
            canMsgTx[1] = byteSpiWriteBytes[1];
            canMsgTx[2] = byteSpiWriteBytes[0];
            SendMessage(_selectedQCheckDevice, (byte)CANBusMessageTypes.SPIWordTransaction, canMsgTx);
        }

        /// <summary>
        /// Set Port A on QCheck
        /// </summary>
        private void SetPortAByte(byte byteData)
        {
            var canMsgTx = new byte[8];
            canMsgTx[0] = 0; //unused
            canMsgTx[1] = byteData;
            SendMessage(_selectedQCheckDevice, (byte)CANBusMessageTypes.PortAOut, canMsgTx);
        }

        /// <summary>
        /// Set Port C on QCheck
        /// </summary>
        private void SetPortCByte(byte byteData)
        {
            // The only difference from SetPortAByte is byte 0, which is 2 here instead of 0. The
            // message type is the same PortAOut.
            var canMsgTx = new byte[8];
            canMsgTx[0] = 2;
            canMsgTx[1] = byteData;
            SendMessage(_selectedQCheckDevice, (byte)CANBusMessageTypes.PortAOut, canMsgTx);
        }

        /// <summary>
        /// Reads one SPI ADC word and scales it to volts over 3.3 V full scale; AD7680VContact is
        /// doubled on units other than Zalbezo21.
        /// </summary>
        private double GetContactVoltage(MiniCheckTrodeSpiDevices spiDevice)
        {
            // Sending a zero word starts the ADC read. The 20 ms pause comes before the single
            // reply is read. A reply with another message type, or whose DATA[0] is not the
            // requested device, throws.
            var byte2 = new byte[2];
            _spiWordTransaction((byte)spiDevice, byte2);
            Thread.Sleep(20);
            var messageRx = ReceiveSingleMessageFromDevice(_selectedQCheckDevice, out var header, out _);
            if (header.MessageType != CANBusMessageTypes.SPIWordTransaction)
            {
                throw new Exception("Unexpected message: header message type is " + header.MessageType);
            }
            if (messageRx.DATA[0] != (byte)spiDevice)
            {
                throw new Exception("unexpected message: msgRx.DATA[0] is " + messageRx.DATA[0]);
            }

            double activeMiniCheckTrodesCount = 1;
            if (spiDevice == MiniCheckTrodeSpiDevices.AD7680VContact)
            {
                activeMiniCheckTrodesCount = _selectedQCheckDevice.Type == NordenixDeviceType.Zalbezo21 ? 1 : 2;
            }
            // Builds DATA[1] × 256 + DATA[2] on a little-endian host, an unsigned 0–65535 reading.
            // For example, DATA[1] = 0x80 and DATA[2] = 0 give 32768, so 3.3 × 0.5 = 1.65 V, or
            // 3.3 V when the AD7680VContact factor is 2.
            var bytes = new byte[] { 0, messageRx.DATA[1], 0, 0 };
            bytes[0] = messageRx.DATA[2];
            var adVoltageValue = BitConverter.ToInt32(bytes, 0);

            var voltage = Math.Round(activeMiniCheckTrodesCount * 3.3 * (adVoltageValue / 65536d), 5);
            // value is 0 on dev and simulation, workaround to set a minimum value
            if (voltage <= 0)
            {
                // The floor also keeps viSenseVoltage above zero, so the divisor in GetImpedance
                // is never zero.
                voltage = 0.0001;
            }

            return voltage;
        }

        /// <summary>
        /// Holds every Q21 and Zalbezo21 device seen on this interface. GetConnectedQCheckDevices
        /// publishes this list.
        /// </summary>
        List<NordenixDevice> _connectedQCheckDevices { get; }

        /// <summary>
        /// False when no matching device was found. In that case the constructor has already
        /// released the interface and returned without throwing.
        /// </summary>
        private bool _isValid { get; }

        public QCheckDevice(ushort pcanHandle)
            : base(pcanHandle)
        {
            _connectedQCheckDevices = new List<NordenixDevice>();
            foreach (var nordenixDevice in ConnectedDevices)
            {
                if (nordenixDevice.Type == NordenixDeviceType.Q21)
                {
                    _connectedQCheckDevices.Add(nordenixDevice);
                }
                else if (nordenixDevice.Type == NordenixDeviceType.Zalbezo21)
                {
                    _connectedQCheckDevices.Add(nordenixDevice);
                }
            }
            // When no device is found the constructor does not throw. Callers must check _isValid,
            // because _selectedQCheckDevice stays null.
            if (_connectedQCheckDevices.Count <= 0)
            {
                Release();
                _isValid = false;
                return;
            }

            _isValid = true;

            _selectedQCheckDevice = _connectedQCheckDevices[0];
            _voltageError = _selectedQCheckDevice.Type == NordenixDeviceType.Zalbezo21 ? 0 : 0.035;
            _impedanceError = _selectedQCheckDevice.Type == NordenixDeviceType.Zalbezo21 ? 4000d : 5000d;
        }

        /// <summary>
        /// Get Contact Voltage Values
        /// </summary>
        /// <param name="cts"></param>
        /// <returns>array with 21 contact voltages in [V] in value position 1-20. Value 0 has no meaning.</returns>
        public double[,] GetContactVoltages(CancellationTokenSource cts)
        {
            // Drive current is set to zero for the voltage scan.
            SetCurrentDriveVoltage(0);

            // Index i holds channel i for i from 0 to 20. Entries not reached before cancellation
            // stay 0.
            var chResult = new double[21, 1];

            // clear buffer of maybe left over messages from previous commands
            ReceiveSingleMessageFromDevice(_selectedQCheckDevice, out _, out _);

            for (byte i = 0; i < 21; i++)
            {
                if (cts.IsCancellationRequested)
                {
                    return chResult;
                }

                // Channels 0–13 leave port A at 0. Channels 14–20 set port A to (i − 13) × 16,
                // which gives 16 to 112.
                if (i < 14)
                {
                    SetPortAByte(0);
                }
                else
                {
                    SetPortAByte((byte)((i - 13) * 16));
                }

                // Channels 0–6 set port C to i + 1 (1–7), channels 7–13 to (i − 6) × 16 (16–112),
                // and channels 14–20 to 0. For example, i = 9 gives port C 48 and port A 0.
                if (i < 7)
                {
                    SetPortCByte((byte)(i + 1));
                }
                else if (i < 14)
                {
                    SetPortCByte((byte)((i - 6) * 16));
                }
                else
                {
                    SetPortCByte(0);
                }

                // workaround to get two channels used
                Thread.Sleep(20);
                var vContact1Voltage = GetContactVoltage(MiniCheckTrodeSpiDevices.AD7680VContact);
                var vContact2Voltage = GetContactVoltage(MiniCheckTrodeSpiDevices.AD7680VContact);

                // Scales the averaged volts by 1000, subtracts 35, rounds to 3 decimals and clamps
                // at 0. For example, an average of 0.1 gives 100 − 35 = 65.
                chResult[i, 0] = Math.Round((1000 * ((vContact1Voltage + vContact2Voltage) / 2)) - 35, 3);

                if (chResult[i, 0] < 0)
                {
                    chResult[i, 0] = 0;
                }
            }

            return chResult;
        }

        /// <summary>
        /// Get Contact Impedance Values
        /// </summary>
        /// <param name="cts"></param>
        /// <returns>array with 21 impedances in [ohm] in value position 1-20. Value 0 has no meaning.</returns>
        public double[,] GetImpedance(CancellationTokenSource cts)
        {
            // init
            var ch_result = new double[21, 1];
            // Cancelling before start returns all zeros without changing the drive current.
            if (cts.IsCancellationRequested)
            {
                return ch_result;
            }

            // The drive voltage is 1.25 V for Zalbezo21 and 2.5 V for other units; both are capped
            // to 16383 counts by SetCurrentDriveVoltage.
            SetCurrentDriveVoltage(_selectedQCheckDevice.Type == NordenixDeviceType.Zalbezo21 ? 1.25 : 2.5);

            ReceiveSingleMessageFromDevice(_selectedQCheckDevice, out _, out _); // clear buffer of maybe left over messages from previous commands

            // Channels are switched with the same port A and port C map as GetContactVoltages.
            for (byte i = 0; i < 21; i++)
            {
                if (cts.IsCancellationRequested)
                {
                    return ch_result;
                }

                if (i < 14)
                {
                    SetPortAByte(0);
                }
                else
                {
                    SetPortAByte((byte)((i - 13) * 16));
                }

                if (i < 7)
                {
                    SetPortCByte((byte)(i + 1));
                }
                else if (i < 14)
                {
                    SetPortCByte((byte)((i - 6) * 16));
                }
                else
                {
                    SetPortCByte(0);
                }

                // workaround to get two channels for VContact and ViSense used
                Thread.Sleep(20);
                // Contact and sense reads alternate, and each pair is averaged below.
                var vContact1Voltage = GetContactVoltage(MiniCheckTrodeSpiDevices.AD7680VContact);
                var viSense1Voltage = GetContactVoltage(MiniCheckTrodeSpiDevices.AD7680ViSense);
                var vContact2Voltage = GetContactVoltage(MiniCheckTrodeSpiDevices.AD7680VContact);
                var viSense2Voltage = GetContactVoltage(MiniCheckTrodeSpiDevices.AD7680ViSense);

                var vContactVoltage = (vContact1Voltage + vContact2Voltage) / 2;
                var viSenseVoltage = (viSense1Voltage + viSense2Voltage) / 2;

                // The sense voltage is divided by 50000 and used as the divisor. For example, on a
                // Q21 with vContact 0.535 and viSense 2.5: (0.535 − 0.035) / (2.5 / 50000) =
                // 10000. Then (10000 − 5000) / 1000 gives 5, which is rounded to 3 decimals and
                // clamped at 0.
                var impedance = (vContactVoltage - _voltageError) / (viSenseVoltage / 50000);
                ch_result[i, 0] = Math.Round(((impedance - _impedanceError) / 1000), 3);

                if (ch_result[i, 0] < 0)
                {
                    ch_result[i, 0] = 0;
                }
            }
            return ch_result;
        }

        public void Dispose()
        {
            Release();
        }

        /// <summary>
        /// Returns null when no interface is online or no interface has a Q21 or Zalbezo21 device.
        /// The two listed constructor messages are taken to mean no amplifier on that interface.
        /// Any other exception propagates.
        /// </summary>
        public static NordenixDeviceChainList GetConnectedQCheckDevices()
        {
            var pcanHandleList = GetOnlinePcanInterfaces();
            if (pcanHandleList == null || pcanHandleList.Count <= 0)
            {
                return null;
            }

            NordenixDeviceChainList deviceList = null;

            for (var i = 0; i < pcanHandleList.Count; i++)
            {
                QCheckDevice nordenixDevice = null;
                try
                {
                    nordenixDevice = new QCheckDevice(pcanHandleList[i]);
                }
                catch (Exception exception)
                {
                    if (!exception.Message.Equals("Invalid Message Type received. Is the EEG AMP powered on?",
                        StringComparison.InvariantCultureIgnoreCase)
                        && !exception.Message.Equals("Not a Slave message.", StringComparison.InvariantCultureIgnoreCase))
                    {
                        throw;
                    }
                }
                finally
                {
                    // The finally block runs for both success and a swallowed exception. Only
                    // valid instances are recorded, and each is released at once. Invalid
                    // instances released themselves in the constructor.
                    if (nordenixDevice != null && nordenixDevice._isValid)
                    {
                        // The list is created lazily on the first hit, so a null return means
                        // nothing was found.
                        deviceList ??= new NordenixDeviceChainList();
                        deviceList.Add(new NordenixDeviceChain { InterfaceHandle = pcanHandleList[i], Devices = nordenixDevice._connectedQCheckDevices });
                        nordenixDevice.Release();
                    }
                }
            }

            return deviceList;
        }

        public void Switch2ImpedanceMeasurementMode()
        {
            // not implemented
        }
    }
}
