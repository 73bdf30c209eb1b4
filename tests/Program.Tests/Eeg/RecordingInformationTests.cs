using System.Linq;
using MelroTor.WPF.ViewModels.DocumentDashboards;
using Nordenix.CoreUtils.NFFile;
using Xunit;

namespace Program.Tests.Eeg
{
    public class RecordingInformationTests
    {
        /// <summary>
        /// The dashboard writes the recording's observations back only when its observations view model says that the
        /// user changed them: those read from the recording are no edit, the user's choice is.
        /// </summary>
        [Fact]
        public void ObservationsReadFromTheRecordingAreNoEditButTheUsersChoiceIs()
        {
            var observations = new PersistentObservationsViewModel();
            var edits = 0;
            observations.SelectedObservationsChangedEvent += (_, _) => edits++;

            observations.SetSelectedObservations(new[] { PersistentObservationType.SaltBridge });
            Assert.Equal(0, edits);
            Assert.True(observations.IsSaltBridgeSelected);

            observations.SelectedObservations.Remove(PersistentObservationType.SaltBridge);
            Assert.Equal(1, edits);
            Assert.False(observations.IsSaltBridgeSelected);

            // A recording without observations clears the choice, again without an edit.
            observations.SelectedObservations.Add(observations.ObservationTypeList.First());
            observations.SetSelectedObservations(null);
            Assert.Equal(2, edits);
            Assert.Empty(observations.SelectedObservations);
        }
    }
}
