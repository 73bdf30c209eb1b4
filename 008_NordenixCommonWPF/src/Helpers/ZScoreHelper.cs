/*
 * Decides whether Z-score views can be drawn for a recording, checking in a fixed order: recording
 * flag, condition, gender, output view, montage, then age. The first failing check fills
 * informationText with user instructions and returns false, so only one problem is reported even
 * when several apply. When every check passes, it returns true and informationText keeps its
 * initial value.
 */
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.CoreUtils.NFFile;
using MelroTor.Presenter.Models;

namespace Nordenix.Common.WPF.Helpers;

public static class ZScoreHelper
{
    public static bool GetZScoreAvailabilityForSelectedParameters(out string informationText, bool isQ21Recording, 
        string deviceType, EvaluatedCondition condition, int age, string gender, PolyGraphFilteringAndMontageOptions options)
    {
        // An out parameter must be assigned on every path; this initial text survives only when
        // every check passes.
        informationText = "I can draw!";
        // The device type string is used only in the message; the decision rests on isQ21Recording
        // alone.
        if (!isQ21Recording)
        {
            informationText = $"Z-Score views are only available for recordings recorded by Nordenix Q21 devices. This recording seems to be made by '{deviceType}' device. If you think this recording was made by Q21, then;\n- Close this page,\n- In the Top Menu, go to Recording->Dashboard.\n- In the 'Recording Information' group box, change the device type to the relevant Q21 device,\n- Save the recording,\n- And open this head map page again.";
            return false;
        }

        //Check Evaluation
        if (condition != EvaluatedCondition.EyesOpen && condition != EvaluatedCondition.EyesClosed)
        {
            informationText = $"Z-Scored views are only available for Eyes Closed and Eyes Open conditions.\nThis recording seems to be: '{condition}' condition.\nIf this recording is an Eyes Closed or Eyes Open condition, then;\n- In the top menu, go to Recording->Dashboard.\n- In the 'Recording Information' group box, set the condition to Eyes Open or Eyes Closed condition.\n- Save the recording using Recording->Save,\n- Close and re-open this head maps window.";
            return false;
        }

        //Check Gender

        if (!string.Equals(gender, GenderType.Male.ToString(), StringComparison.InvariantCultureIgnoreCase) &&
            !string.Equals(gender, GenderType.Female.ToString(), StringComparison.InvariantCultureIgnoreCase))
        {
            // Gender is compared case-insensitively with the Male and Female enum names, so "male"
            // passes and any other value, null included, reaches this message.
            informationText = $"Z-Scored views require a valid gender selection (Male or Female).\n\nTo fix this:\n- Go to Recording -> Dashboard.\n- In the 'Recording Information' group box, set Gender to Male or Female.\n- Save the recording using Recording -> Save.\n- Close and re-open this head maps window.";
            return false;
        }

        //Check views
        var outPutView = options.MontageSettings.OutputSetting.OutputView;
        // View C and View C-and-D are rejected here before the montage check runs.
        if (outPutView == ChannelViewType.ViewC || outPutView == ChannelViewType.ViewCAndD)
        {
            informationText = $"Please switch to View-A or View-AAndB to view the Z-Scores.";
            return false;
        }
        
        // Availability depends on both the output view and the montage type, so a montage that
        // passes with one view may fail with another.
        if (!MontageHelper.IsZScoresAvailableForThisMontage(options.MontageSettings.OutputSetting.OutputView, options.MontageSettings.MontageType))
        {
            informationText = $"Please select appropriate montage to view the Z-Scores, and analyze again.";
            return false;
        }

        // A negative age points to a bad recording or birth date, so it gets its own message
        // before the minimum-age check; an age of -2 shows the date-correction steps rather than
        // the too-young text.
        if (age < 0)
        {
            informationText = $"Invalid patient age detected.\nThe recorded age appears to be: '{age}' years old.\nTo correct this, please follow these steps:\n- In the top menu, go to Recording->Dashboard.\n- In the 'Recording Information' group box, verify and correct the date of recording.\n- Alternatively, check the 'Patient Info' section and correct the date of birth.\n- Save the recording using Recording->Save,\n- Close and re-open this head maps window.";
            return false;
        }

        //Check Age
        int minimumAge = 7;
        // With the minimum of 7, an age of 6 stops here and an age of 7 passes.
        if (age < minimumAge)
        {

            informationText =
                $"The age at recording is: '{age}'.\nZ-Scored views are only available for ages {minimumAge} or older.\n";
            return false;
        }

        return true;
    }
}
