/*
 * Connects dashboard views to the open document and to the patient database. Most methods go
 * through Services.DocumentService and translate between document types (PatientInformation,
 * marker labels, NFMarker2 annotations) and UI DTOs. Annotations refer to a label by its position
 * in the document's marker list, so several methods first resolve a marker name to that index with
 * FindIndex. Patient storage goes through an IPatientService resolved from the Prism container;
 * the two read methods catch errors, show them in a "Database Access Error" message box, and
 * return an empty list or null. Writes of recording information and persistent observations do
 * nothing while IsRecordingMode is true.
 */
using Arction.Wpf.Charting;
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Arction.Control.Markers;
using Nordenix.Arction.Control.Models.Dtos.Markers;
using Nordenix.CoreUtils.Models;
using Nordenix.CoreUtils.NFFile;
using Nordenix.Common.CascadeProcessing;
using MelroTor.Persistence.Interfaces;
using MelroTor.Presenter.Interfaces;
using MelroTor.WPF.Mappings;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NFMarker2 = Nordenix.CoreUtils.NFFile.NFMarker2;

namespace MelroTor.WPF.Models.ViewManagers.Base
{
    public class DashboardViewManager : NFViewManagerBase
    {
        public DashboardViewManager(NFServices services) : base(services)
        {
        }

        /// <summary>
        /// Runs synchronously. Uses the document's patient information when present; otherwise
        /// returns a placeholder patient.
        /// </summary>
        public PatientDto GetPatientInformationAsync(PatientDto current)
        {
            PatientInformation? info = Services.DocumentService.GetPatientInformation();

            if (info != null)
            {
                return new PatientDto
                {
                    BirthDate = info.DateOfBirth,
                    Ethnicity = info.Ethnicity,
                    FirstName = info.FirstName,
                    Gender = info.Gender.ToEnum<GenderType>(),
                    Handedness = info.Handedness.ToEnum<HandednessType>(),
                    LastName = info.LastName,
                    Id = info.PatientId,
                    TreatmentPlan = info.TreatmentPlan
                };
            }

            // Placeholder: every text field is "Unknown", Id is 0, the birth date is fixed, gender
            // female and handedness right.
            return new PatientDto
            {
                BirthDate = new DateTime(2000, 1, 1),
                Ethnicity = "Unknown",
                FirstName = "Unknown",
                Gender = GenderType.Female,
                Handedness = HandednessType.Right,
                LastName = "Unknown",
                Id = 0,
                TreatmentPlan = "Unknown"
            };
        }

        public void ShowAllChannelData()
        {
            Services.DocumentService.ShowAllChannelData();
        }

        /// <summary>
        /// Turns each view-selected marker model into its position in the document's label list by
        /// name. A name with no matching label yields -1, which is passed on unchanged. Example:
        /// labels [Clean, Eyes, Boundary] with Eyes and Boundary selected gives [1, 2]. The result
        /// and the boundary indices come from ShowOnlySelectedMarkers.
        /// </summary>
        public bool ShowOnlySelectedMarkers(List<MarkerModel> markerModelList, out List<MarkerBoundaryIndiceModel> boundaryIndices)
        {
            NFMarkerLabelList markerLabelList = Services.DocumentService.GetMarkers();

            //From Marker Models, get only Indexes of Markers that are selected.
            var indices = markerModelList.Where(x => x.IsViewSelected).Select(x => markerLabelList.FindIndex(y => y.Name == x.Name)).ToList();
            // The indices are wrapped in an EquatableList before they go to the document service.
            EquatableList<int> selectedIndices = new EquatableList<int>(indices);

            return Services.DocumentService.ShowOnlySelectedMarkers(selectedIndices, out boundaryIndices);
        }

        /// <summary>
        /// Builds one AnnotationDto per stored annotation and takes its name, abbreviation, color
        /// and kind from the label at that annotation's LabelIndex.
        /// </summary>
        public List<AnnotationDto> GetAnnotations()
        {
            NFAnnotations? nfAnnotation = Services.DocumentService.GetAnnotations();
            // A missing annotation set or marker list is replaced by an empty one, so a document
            // without annotations yields an empty list instead of failing.
            nfAnnotation ??= new NFAnnotations();
            nfAnnotation.NFMarkers ??= new NFMarker2List();
            var markers = Services.DocumentService.GetMarkers();
            var annotationDtos = new List<AnnotationDto>();
            nfAnnotation.NFMarkers.ForEach(x =>
            {
                var marker = markers[x.LabelIndex];
                annotationDtos.Add(new AnnotationDto()
                {
                    Abbreviation = marker.Abbreviation,
                    Color = marker.Color,
                    End = x.End,
                    Name = marker.Name,
                    Start = x.Start,
                    LabelIndex = x.LabelIndex,
                    MarkerType = marker.Type == 1 ? MarkerType.Interval : MarkerType.Event
                });
            });
            return annotationDtos;
        }

        public void ClearAllMarkerData()
        {
            // Finds the boundary label and passes its index to ClearAllAnnotations, or null when
            // the document has no such label.
            int boundaryIndex = Services.DocumentService.GetMarkers().FindIndex(m => m.Name == MarkerConsts.BoundaryMarkerName);
            Services.DocumentService.ClearAllAnnotations(boundaryIndex < 0 ? null : boundaryIndex);
        }

        /// <summary>
        /// Clears the annotations of one label found by name. Does nothing for a null or empty
        /// name, for the boundary marker, or for a name missing from the label list.
        /// </summary>
        public void ClearMarkerData(string markerName)
        {
            if (string.IsNullOrEmpty(markerName))
            {
                return;
            }

            if (markerName.Equals(MarkerConsts.BoundaryMarkerName))
            {
                return;
            }

            var markerIndex = Services.DocumentService.GetMarkers().FindIndex(m => m.Name == markerName);

            if (markerIndex < 0)
            {
                return;
            }

            Services.DocumentService.ClearAnnotationsForLabel(markerIndex);
        }

        //Clears all "Clean" Annotations and creates new ones based on AutoDetect results.
        public void ApplyAutoDetectedCleanIntervals(double[,] intervals)
        {
            // Existing "Clean" annotations are removed before new ones are added, so a repeated
            // run replaces the previous result instead of adding to it.
            int markerLabelIndex = Services.DocumentService.GetMarkerIndex("Clean");
            Services.DocumentService.ClearAnnotationsForLabel(markerLabelIndex);

            // Each row of intervals is one interval: column 0 is the start and column 1 the end.
            // The cast truncates, so the row {120.9, 480.2} becomes Start 120 and End 480. A
            // zero-row array only clears.
            int dimensionLength = intervals.GetLength(0);

            for (int i = 0; i < dimensionLength; i++)
            {
                Services.DocumentService.AddDocumentAnnotation(new Nordenix.CoreUtils.NFFile.NFMarker2()
                {
                    LabelIndex = markerLabelIndex,
                    Start = (int)intervals[i, 0],
                    End = (int)intervals[i, 1]
                });
            }
        }

        /// <summary>
        /// Converts each document label into a MarkerViewModel, keeping list order; IsColorLocked
        /// is left unset.
        /// </summary>
        public List<Models.Dtos.Markers.MarkerViewModel> GetMarkers()
        {
            return Services.DocumentService.GetMarkers().Select(x => new Models.Dtos.Markers.MarkerViewModel()
            {
                Abbreviation = x.Abbreviation,
                Color = x.Color,
                MarkerType = x.Type == 0 ? MarkerType.Event : MarkerType.Interval,
                Name = x.Name
            }).ToList();
        }

        /// <summary>
        /// Builds a fresh label list in the order of the view models and replaces the document's
        /// labels with it. Each label's list position becomes the index that annotations refer to.
        /// </summary>
        private void _updateMarkers(List<Models.Dtos.Markers.MarkerViewModel> markers)
        {
            NFMarkerLabelList markerLabelList = new NFMarkerLabelList();

            markers.ForEach(x =>
            {
                markerLabelList.Add(new NFMarkerLabel()
                {
                    Abbreviation = x.Abbreviation,
                    Color = x.Color,
                    Name = x.Name,
                    Type = x.MarkerType == MarkerType.Interval ? 1 : 0
                });
            });

            Services.DocumentService.UpdateMarkers(markerLabelList);
        }

        public void UpdateMarkers(int originalMarkersCount, List<Models.Dtos.Markers.MarkerViewModel> markers, Dictionary<int, int> markerIndexChanges)
        {
            // Annotation label indices are remapped before the label list is replaced, so after
            // both steps annotations point at positions in the new list.
            Services.DocumentService.UpdateDocumentAnnotationIndices(markerIndexChanges);
            _updateMarkers(markers);
        }

        /// <summary>
        /// Resolved from the Prism container on every access and never cached.
        /// </summary>
        private IPatientService _patientService => ContainerLocator.Container.Resolve<IPatientService>();
        /// <summary>
        /// Returns all patients. On any exception it shows the message and returns an empty list,
        /// so callers see a failure the same way as an empty table.
        /// </summary>
        public async Task<List<MelroTor.Data.Entities.Patient>> GetPatients()
        {
            IEnumerable<MelroTor.Data.Entities.Patient>? patients;
            try
            {
                patients = await _patientService.GetAllAsync();
            }
            catch (Exception ex)
            {
                Services.MessageBoxService.ShowError(ex.Message, "Database Access Error");
                return new List<Data.Entities.Patient>();
            }
            return patients.ToList();
        }

        /// <summary>
        /// A null dto is ignored. Enums are stored by name through ToString.
        /// </summary>
        public void SetPatientInformationToDocument(PatientDto dto)
        {
            if (dto == null)
            {
                return;
            }
            var info = new PatientInformation()
            {
                DateOfBirth = dto.BirthDate,
                Ethnicity = dto.Ethnicity,
                FirstName = dto.FirstName,
                Gender = dto.Gender.ToString(),
                Handedness = dto.Handedness.ToString(),
                LastName = dto.LastName,
                PatientId = dto.Id,
                TreatmentPlan = dto.TreatmentPlan
            };

            Services.DocumentService.SetPatientInformation(info);
        }
        /// <summary>
        /// This overload, the next one and SetPersistentObservations all return without writing
        /// while in recording mode; the ?. skips the call when there is no document service.
        /// </summary>
        public void SetRecordingInformation(RecordingInformation dto)
        {
            if (IsRecordingMode)
            {
                return;
            }
            Services.DocumentService?.SetRecordingInformation(dto);
        }
        public void SetRecordingInformation(string recordingType, string condition, List<PatientDiagnosisType>? diagnosis)
        {
            if (IsRecordingMode)
            {
                return;
            }
            Services.DocumentService?.SetRecordingInformation(recordingType, condition, diagnosis);
        }

        public void SetPersistentObservations(List<PersistentObservationType>? observations, List<string>? saltBridgeChannels)
        {
            if (IsRecordingMode)
            {
                return;
            }

            Services.DocumentService?.SetPersistentObservations(observations, saltBridgeChannels);
        }

        /// <summary>
        /// Copies the DTO to an entity and sets Id to 0 before saving it as a new row. The same
        /// entity is then mapped back, so any change AddAsync makes to it shows up in the returned
        /// DTO and in the document. Errors from AddAsync are not caught here.
        /// </summary>
        internal async Task<PatientDto> AddPatientAsync(PatientDto patientInformation)
        {
            var patient = patientInformation.MaptoPatient();
            patient.Id = 0;
            await _patientService.AddAsync(patient);
            var dto = patient.MaptoDTO();
            SetPatientInformationToDocument(dto);
            return dto;
        }

        /// <summary>
        /// Matches on exact equality of first name, last name and birth date. A database error is
        /// shown and then handled like no match, so the result is null.
        /// </summary>
        internal async Task<PatientDto?> GetPatientFromDBAsync(string firstName, string lastName, DateTime dateOfBirth)
        {
            MelroTor.Data.Entities.Patient? patient = null;
            try
            {
                patient = await _patientService.GetAsync(x => x.FirstName == firstName && x.LastName == lastName && x.BirthDate == dateOfBirth);
            }
            catch (Exception ex)
            {
                Services.MessageBoxService.ShowError(ex.Message, "Database Access Error");
            }
            if (patient is null)
            {
                return null;
            }
            return patient.MaptoDTO();
        }
    }
}
