using System;
using System.Text;
using System.Xml.Serialization;

namespace Ralvidor.Essentials
{
    //класс содержит информацыю об одном индикаторе (канале) входящих сигналов прибора, т.е. все, 
    //что необходимо знать для операций с данными в этом канале. Т.к. данный класс используется
    //для сериализации, нельзя помечать как non-serializable свойства, не являющиеся параметрами 
    //прибора, такие, как командная' строка от трансляторов XDF, настройки раскладок в XML и некоторе
    //другие. OutputChannelList класс описвает это дополнительно

    [Serializable()]
    public class EmitterDescription
    {
        /// <summary>
        /// Describes one input channel of the device: sampling, sample format, hardware filters and
        /// impedance. The public fields are XML-serialised unless marked XmlIgnore.
        /// </summary>
        public int DeviceIndex;
        public UID UID;//UID parameters are integral because mentioning in a form data
        public string Name;
        public int HardwareIndex;        // index in hardware that reads device
        /// <summary>
        /// The 412 here is only used by the parameterless path, such as deserialisation; the UID
        /// constructor sets it to 0.
        /// </summary>
        public double SamplingFrequency = 412;
        public int Align;         //2, 4, 8;
        public int BytesPerSample;        // 1,2, or 4
        public int BitsPerSample;         // 12, 16 or 32
        /// <summary>
        /// Scale of one raw step. Physical value = raw sample * UnitsPerSample; a 1 means raw
        /// counts.
        /// </summary>
        public float UnitsPerSample;  // defines LSB of an input
        /// <summary>
        /// The filter corners are stored in micro-hertz: 0.5 Hz is stored as 500000.
        /// </summary>
        public double HardLowPass; //uHz
        public double HardHighPass; //uHz
        public double HardNotch; //uHz
        public int FilterSetIndex;
        public int RawDataProcessLevel;         // 'raw' data procedure requirement for an input
        public double TestSignalGainCorrection;
        public ReferentOperationMode RefMode = ReferentOperationMode.Unassigned;
        [XmlIgnore]
        public double AmplitudeValue;//amplitude value( only for UI)
        [XmlIgnore]
        public double ImpedancePreliminaryValue;//предвартительная оценка сопротивления (для работы с UI)
        [XmlIgnore]
        public double ImpedanceResultValue;//окончательная оценка сопротивления

        [XmlIgnore]
        public Calibration.CalEntry CalEntryLink = null;                // линк установочного файла если есть
        [XmlIgnore]
        public bool NeutralAffected = true;//attribute to max color saturation that do not brake device functions

        public EmitterMeasureValueSet DispMsrValues;
        public EmitterMeasureValueSet StatMsrValues;
        //ImpedanceValue inheritance exists in using classes
        //--------------------------------## SYSTEM FIELD-VALUES

        [XmlIgnore]
        public int InfoValue = 0;// это значения sample++ внутри trans.dll задающие для хардвера что значения 'internal' и их надо туда пихать
        [XmlIgnore]
        public int CodingMode = 0; // внутреннее значение в trans.dll кодирования - берется с устройств при Настройке каналов в SetElectrodes - используется для установок ActiveSaved (если уже были установки, а установки отключить нельзя - иначе данные червлены)
        //----------------------------

        public EmitterDescription(UID UID)
        {
            this.UID = UID;
            this.HardwareIndex = -1;
            this.SamplingFrequency = 0;
            this.Align = 0;
            this.RefMode = ReferentOperationMode.Undetermined;
            this.BytesPerSample = 2;
            this.BitsPerSample = 16;
            this.UnitsPerSample = 1;
            this.HardLowPass = 0;
            this.HardHighPass = 0;
            this.HardNotch = 0;
            this.FilterSetIndex = 0;
            this.DeviceIndex = 0;
            this.CalEntryLink = null;
            this.AmplitudeValue = 0;
            // 999 is the starting value before any impedance has been measured.
            this.ImpedancePreliminaryValue = 999;
            this.ImpedanceResultValue = 999;
            this.DispMsrValues = null;
            this.StatMsrValues = null;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Meant for logs and debugging; it prints both impedances, the final one first.
            sb.Append(UID);
            sb.Append(" Name = "); sb.Append(Name);
            sb.Append(" ups= "); sb.Append(UnitsPerSample.ToString());
            sb.Append(" R="); sb.Append(ImpedanceResultValue.ToString() + " " + ImpedancePreliminaryValue.ToString());

            return sb.ToString();
        }
    }
}
