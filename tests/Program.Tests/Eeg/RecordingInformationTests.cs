using System.Linq;
using MelroTor.WPF.ViewModels.DocumentDashboards;
using Nordenix.Common.WPF.ViewModels.DiagnosisList;
using Nordenix.CoreUtils.NFFile;
using Prism.Ioc;
using Prism.Unity;
using Program.Tests.Licence;
using Xunit;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Services.Interfaces;

namespace Program.Tests.Eeg
{
    [Collection("Licence settings")] // ContainerLocator is global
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

        /// <summary>
        /// More than three diagnoses are confirmed when one is added; removing one of five read from the recording
        /// asks nothing and removes only that one.
        /// </summary>
        [Fact]
        public void RemovingADiagnosisFromMoreThanThreeAsksNothingAndRemovesOnlyThatOne()
        {
            var messages = new AnsweringMessageBox(CustomDialogResults.No);
            var container = new UnityContainerExtension();
            container.RegisterInstance(typeof(IMessageBoxService), messages);
            ContainerLocator.SetContainerExtension(container);
            var diagnoses = new DiagnosisListComboBoxViewModel();
            var five = diagnoses.DiagnosisTypeList.Skip(2).Take(5).ToList();
            diagnoses.SetSelectedDiagnoses(five);

            diagnoses.SelectedDiagnoses.Remove(five[2]);

            Assert.Empty(messages.Shown);
            Assert.Equal(five.Where(d => d != five[2]), diagnoses.SelectedDiagnoses);
        }
    }
}
