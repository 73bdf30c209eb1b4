/*
 * Holds z-score cut-off ranges, one per qEEG variable type, and builds the default list for either
 * value of fReward.
 */
using System.Collections.Generic;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.Common.DataTypes.Biofeedback.StaticMIDIMapper
{
    public class CutoffSetting
    {
        public QEEGSpecialVariableType VarType { get; set; }
        public double ZCutOffMin { get; set; }
        public double ZCutOffMax { get; set; }

        /// <summary>
        /// Copies all three values into a new object, so edits to the copy leave the original
        /// unchanged.
        /// </summary>
        public CutoffSetting Clone()
        {
            return new CutoffSetting()
            {
                VarType = VarType,
                ZCutOffMax = ZCutOffMax,
                ZCutOffMin = ZCutOffMin
            };
        }
    }

    public class CutoffSettings
    {
        public List<CutoffSetting> Settings { get; set; }
        /// <summary>
        /// Returns a new list of five settings, one each for MagV, RelV, PKF, SCC and PH in that
        /// order. With fReward true, every minimum is -4 and the maxima are 1 for MagV and RelV, 2
        /// for PKF, and 4 for SCC and PH. With fReward false, every range is -0.5 to 4.
        /// </summary>
        public static CutoffSettings GetDefault(bool fReward)
        {
            var ret = new CutoffSettings();
            ret.Settings = new List<CutoffSetting>();
            if (fReward)
            {
                ret.Settings.Add(new CutoffSetting() { VarType = QEEGSpecialVariableType.MagV, ZCutOffMax = 1, ZCutOffMin = -4 });
                ret.Settings.Add(new CutoffSetting() { VarType = QEEGSpecialVariableType.RelV, ZCutOffMax = 1, ZCutOffMin = -4 });
                ret.Settings.Add(new CutoffSetting() { VarType = QEEGSpecialVariableType.PKF, ZCutOffMax = 2, ZCutOffMin = -4 });
                ret.Settings.Add(new CutoffSetting() { VarType = QEEGSpecialVariableType.SCC, ZCutOffMax = 4, ZCutOffMin = -4 });
                ret.Settings.Add(new CutoffSetting() { VarType = QEEGSpecialVariableType.PH, ZCutOffMax = 4, ZCutOffMin = -4 });
            } else
            {
                ret.Settings.Add(new CutoffSetting() { VarType = QEEGSpecialVariableType.MagV, ZCutOffMax = 4, ZCutOffMin = -.5 });
                ret.Settings.Add(new CutoffSetting() { VarType = QEEGSpecialVariableType.RelV, ZCutOffMax = 4, ZCutOffMin = -.5 });
                ret.Settings.Add(new CutoffSetting() { VarType = QEEGSpecialVariableType.PKF, ZCutOffMax = 4, ZCutOffMin = -.5 });
                ret.Settings.Add(new CutoffSetting() { VarType = QEEGSpecialVariableType.SCC, ZCutOffMax = 4, ZCutOffMin = -.5 });
                ret.Settings.Add(new CutoffSetting() { VarType = QEEGSpecialVariableType.PH, ZCutOffMax = 4, ZCutOffMin = -.5 });
            }
            return ret;
        }
    }
}
