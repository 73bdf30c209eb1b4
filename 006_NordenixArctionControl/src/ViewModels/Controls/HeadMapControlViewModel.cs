using Zalbezo.Common.ViewModels.Base;
using Nordenix.Arction.Control.BrainModel;
using Nordenix.Arction.Control.Models.Enums;
using Nordenix.Arction.Control.QCheck;
using Nordenix.CoreUtils.QCheck;
using System;
using System.Collections.Generic;

namespace Nordenix.Arction.Control.ViewModels.Controls
{
    /// <summary>
    /// ViewModel for the <see cref="HeadMapControl"/>.
    /// </summary>
    public class HeadMapControlViewModel : BaseViewModel
    {
        #region Data Members
        
        /// <summary>
        /// Shared by every instance and rebuilt on each QCheck construction, so the lists always
        /// reflect the last call to _createChannels.
        /// </summary>
        private static QCheckChannelList _channelsA;
        private static QCheckChannelList _channelsB;

        #endregion
        #region Events

        public event EventHandler? ChartLoadedEvent;

        #endregion
        #region Properties

        /// <summary>
        /// Gets the <see cref="QCheckControlViewModel"/> nested object.
        /// </summary>
        public QCheckControlViewModel QCheckControlViewModel { get; }

        /// <summary>
        /// Gets the <see cref="BrainModelControlViewModel"/> nested object.
        /// </summary>
        public BrainModelControlViewModel BrainModelControlViewModel { get; }

        /// <summary>
        /// Gets whether the <see cref="QCheckControl"/> is visible.
        /// </summary>
        public bool IsQCheckControlVisible { get; }

        /// <summary>
        /// Gets whether the <see cref="BrainModelControl"/> is visible.
        /// </summary>
        public bool IsBrainModelControlVisible { get; }

        #endregion
        #region Constructors

        /// <summary>
        /// Creates the view model for the given item selector type.
        /// </summary>
        public HeadMapControlViewModel(ItemSelectorType itemSelectorType)
        {
            // Exactly one of the two nested view models is created; the other stays null, which is
            // why the public methods use null-conditional calls.
            if (itemSelectorType == ItemSelectorType.QCheck)
            {
                IsQCheckControlVisible = true;
                OnPropertyChanged(nameof(IsQCheckControlVisible));

                // Must run before _channelsA is read below, since the static lists are only
                // populated here.
                _createChannels();
                // A deep copy keeps the QCheck view model from mutating the shared static list
                // used by later instances.
                List<QCheckChannel> channels = _channelsA.DeepCopy();
                QCheckControlViewModel = new QCheckControlViewModel(channels, false, false, true);

                // For performance, when all the channels are created and added in the chart. Then we can hide the loading spinner.
                QCheckControlViewModel.OnLoadedEvent += (s, e) => { ChartLoadedEvent?.Invoke(this, EventArgs.Empty); };
            }
            else
            {
                IsBrainModelControlVisible = true;
                OnPropertyChanged(nameof(IsBrainModelControlVisible));

                // For performance, when the model and the rectangles are created.
                // Then we can hide the loading spinner.
                BrainModelControlViewModel = new BrainModelControlViewModel(true);
                BrainModelControlViewModel.OnLoadedEvent += (s, e) => { ChartLoadedEvent?.Invoke(this, EventArgs.Empty); };
            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Creates channels and adds them to the <see cref="_channelsA"/> and <see cref="_channelsB"/> lists.
        /// </summary>
        private static void _createChannels()
        {
            // Only the left side and midline positions are literal; the right side and posterior
            // positions are mirrored from them, so editing one literal moves its mirrored partners
            // too.
            QCheckChannel EEG_Fp1 = new() { Label = "Fp1", X = -30.1, Y = 93.8 };
            QCheckChannel EEG_F7 = new() { Label = "F7", X = -66.4, Y = 53.9 };
            QCheckChannel EEG_F3 = new() { Label = "F3", X = -41, Y = 43.6 };
            QCheckChannel EEG_T3 = new() { Label = "T3", X = -80, Y = 0 };
            QCheckChannel EEG_C3 = new() { Label = "C3", X = -45, Y = 0 };
            QCheckChannel EEG_Fz = new() { Label = "Fz", X = 0, Y = 43.6 };
            // Mirrored across the X axis: Fz at (0, 43.6) gives Pz at (0, -43.6).
            QCheckChannel EEG_Pz = new() { Label = "Pz", X = EEG_Fz.X, Y = (-1) * EEG_Fz.Y };
            QCheckChannel EEG_Cz = new() { Label = "Cz", X = 0, Y = 0 };
            QCheckChannel EEG_T5 = new() { Label = "T5", X = EEG_F7.X, Y = (-1) * EEG_F7.Y };
            // Mirrored through the origin: F7 at (-66.4, 53.9) gives T6 at (66.4, -53.9).
            QCheckChannel EEG_T6 = new() { Label = "T6", X = (-1) * EEG_F7.X, Y = (-1) * EEG_F7.Y };
            QCheckChannel EEG_T4 = new() { Label = "T4", X = (-1) * EEG_T3.X, Y = EEG_T3.Y };
            QCheckChannel EEG_F8 = new() { Label = "F8", X = (-1) * EEG_F7.X, Y = EEG_F7.Y };
            QCheckChannel EEG_P4 = new() { Label = "P4", X = (-1) * EEG_F3.X, Y = (-1) * EEG_F3.Y };
            QCheckChannel EEG_O2 = new() { Label = "O2", X = (-1) * EEG_Fp1.X, Y = (-1) * EEG_Fp1.Y };
            QCheckChannel EEG_O1 = new() { Label = "O1", X = EEG_Fp1.X, Y = (-1) * EEG_Fp1.Y };
            QCheckChannel EEG_C4 = new() { Label = "C4", X = (-1) * EEG_C3.X, Y = EEG_C3.Y };
            QCheckChannel EEG_F4 = new() { Label = "F4", X = (-1) * EEG_F3.X, Y = EEG_F3.Y };
            QCheckChannel EEG_P3 = new() { Label = "P3", X = EEG_F3.X, Y = (-1) * EEG_F3.Y };
            QCheckChannel EEG_Fp2 = new() { Label = "Fp2", X = (-1) * EEG_Fp1.X, Y = EEG_Fp1.Y };

            // The order of this list is the order the channels are passed on, and _channelsB is
            // not included.
            _channelsA = QCheckChannelList.FromList(new List<QCheckChannel>() 
            {EEG_Pz,EEG_Fz,EEG_Cz,EEG_T5,EEG_T6,EEG_T3,EEG_T4,EEG_F8,EEG_F7,EEG_P4,EEG_O2,EEG_O1,EEG_C4,EEG_P3,EEG_C3,EEG_F4,EEG_Fp2,EEG_F3,EEG_Fp1});

            // Intermediate positions are midpoints of neighbouring channels, e.g. Fpz is ((-30.1 +
            // 30.1) / 2, 93.8) = (0, 93.8).
            QCheckChannel EEG_Fpz = new() { Label = "Fpz", X = (EEG_Fp1.X + EEG_Fp2.X) / 2, Y = (EEG_Fp1.Y + EEG_Fp2.Y) / 2 };
            QCheckChannel EEG_AF3 = new() { Label = "AF3", X = (EEG_Fp1.X + EEG_F3.X) / 2, Y = (EEG_Fp1.Y + EEG_F3.Y) / 2 };
            QCheckChannel EEG_AF4 = new() { Label = "AF4", X = (EEG_Fp2.X + EEG_F4.X) / 2, Y = (EEG_Fp2.Y + EEG_F4.Y) / 2 };
            // The extra -4 pushes the point outward past the F7/T3 midpoint, e.g. X = (-66.4 +
            // -80) / 2 - 4 = -77.2.
            QCheckChannel EEG_T9 = new() { Label = "FT9", X = (EEG_F7.X + EEG_T3.X) / 2 - 4, Y = (EEG_F7.Y + EEG_T3.Y) / 2 };
            // The Y uses T3 rather than F3, so FC5 sits at (53.9 + 0) / 2 - 2 = 24.95.
            QCheckChannel EEG_FC5 = new() { Label = "FC5", X = (EEG_F7.X + EEG_F3.X) / 2 - 2, Y = (EEG_F7.Y + EEG_T3.Y) / 2 - 2 };
            QCheckChannel EEG_FC1 = new() { Label = "FC1", X = (EEG_F3.X + EEG_Fz.X) / 2, Y = (EEG_F3.Y + EEG_C3.Y) / 2 };
            QCheckChannel EEG_FC2 = new() { Label = "FC2", X = (EEG_Fz.X + EEG_F4.X) / 2, Y = (EEG_F4.Y + EEG_C4.Y) / 2 };
            QCheckChannel EEG_FC6 = new() { Label = "FC6", X = (EEG_F4.X + EEG_F8.X) / 2 + 2, Y = (EEG_F8.Y + EEG_T4.Y) / 2 - 2 };
            QCheckChannel EEG_T10 = new() { Label = "FT10", X = (EEG_F8.X + EEG_T4.X) / 2 + 4, Y = (EEG_F8.Y + EEG_T4.Y) / 2 };
            QCheckChannel EEG_T7 = new() { Label = "TP9", X = (EEG_T3.X + EEG_T5.X) / 2 - 4, Y = (EEG_T3.Y + EEG_T5.Y) / 2 };
            QCheckChannel EEG_CP5 = new() { Label = "CP5", X = (EEG_T5.X + EEG_P3.X) / 2 - 2, Y = (EEG_T3.Y + EEG_T5.Y) / 2 + 2 };
            QCheckChannel EEG_CP1 = new() { Label = "CP1", X = (EEG_P3.X + EEG_Pz.X) / 2, Y = (EEG_P3.Y + EEG_C3.Y) / 2 };
            QCheckChannel EEG_CP2 = new() { Label = "CP2", X = (EEG_Pz.X + EEG_P4.X) / 2, Y = (EEG_C4.Y + EEG_P4.Y) / 2 };
            QCheckChannel EEG_CP6 = new() { Label = "CP6", X = (EEG_P4.X + EEG_T6.X) / 2 + 2, Y = (EEG_T4.Y + EEG_T6.Y) / 2 + 2 };
            QCheckChannel EEG_T8 = new() { Label = "TP10", X = (EEG_T6.X + EEG_T4.X) / 2 + 4, Y = (EEG_T6.Y + EEG_T4.Y) / 2 };
            QCheckChannel EEG_P3P = new() { Label = "PO3", X = (EEG_O1.X + EEG_P3.X) / 2, Y = (EEG_O1.Y + EEG_P3.Y) / 2 };
            QCheckChannel EEG_P4P = new() { Label = "PO4", X = (EEG_O2.X + EEG_P4.X) / 2, Y = (EEG_O2.Y + EEG_P4.Y) / 2 };
            QCheckChannel EEG_OZ = new() { Label = "Oz", X = (EEG_O1.X + EEG_O2.X) / 2, Y = (EEG_O1.Y + EEG_O2.Y) / 2 };

            // Built for completeness but never copied into a control by this class.
            _channelsB = QCheckChannelList.FromList(new List<QCheckChannel>()
            { EEG_Fpz,EEG_AF3,EEG_AF4,EEG_T9,EEG_FC5,EEG_FC1,EEG_FC2,EEG_FC6,EEG_T10,EEG_T7,EEG_CP5,EEG_CP1,EEG_CP2,EEG_CP6,EEG_T8,EEG_P3P,EEG_P4P,EEG_OZ });
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Sets all bubbles color either with original color or black.
        /// </summary>
        /// <param name="isSelected">
        /// <c>true</c> If it should be red and unselected otherwise.
        /// </param>
        public void SetAllItems(bool isSelected)
        {
            // Forwarded to whichever nested view model exists; the other call is a no-op.
            QCheckControlViewModel?.SetAllBubblesColor(isSelected);
            BrainModelControlViewModel?.SelectAllAreas(isSelected);
        }

        /// <summary>
        /// Sets selected bubble color.
        /// </summary>
        /// <param name="itemName">
        /// Name of the bubble.
        /// </param>
        /// <param name="isSelected">
        /// <c>true</c> If it should be red and unselected otherwise.
        /// </param>
        public void SetSelectedItem(string itemName, bool isSelected)
        {
            QCheckControlViewModel?.SetBubblesColor(itemName, isSelected);
            BrainModelControlViewModel?.SelectArea(itemName, isSelected);
        }

        /// <summary>
        /// Draws a line between two channels.
        /// </summary>
        /// <param name="element1">
        /// Bubble with channel's name.
        /// </param>
        /// <param name="element2">
        /// Bubble with channel's name.
        /// </param>
        public void DrawLine(string element1, string element2)
        {
            // On the brain model a connection is shown by selecting both areas rather than drawing
            // a line.
            QCheckControlViewModel?.DrawLine(element1, element2);

            // Set both areas on brain model
            BrainModelControlViewModel?.SelectArea(element1, true);
            BrainModelControlViewModel?.SelectArea(element2, true);
        }

        /// <summary>
        /// Removes the line if exists.
        /// </summary>
        /// <param name="element1">
        /// Name of the line.
        /// </param>
        /// <param name="element2">
        /// Name of the line.
        /// </param>
        public void RemoveLine(string element1, string element2)
        {
            // Deselects both areas even if one of them is still part of another connection.
            QCheckControlViewModel?.RemoveLine(element1, element2);

            // Clear both areas on brain model
            BrainModelControlViewModel?.SelectArea(element1, false);
            BrainModelControlViewModel?.SelectArea(element2, false);
        }
        
        #endregion
    }

}
