/*
 * Supplies the shared state for measure-editing view models: the measure being edited, the item
 * list that supplies selectable items, and the chosen training type. Derived classes fill their
 * own controls in Load and then call base.Load, and they call base.SetMeasure before writing their
 * own fields into the measure.
 */
using Zalbezo.Common.DataTypes.Results;
using Zalbezo.Common.ViewModels.Base;
using Nordenix.Arction.Control.Interfaces;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Feedback.Models;
using Nordenix.Feedback.Models.Enums;

namespace Nordenix.Feedback.ViewModels.MeasureBaseViewModels
{
    public abstract class MeasureBaseViewModel : BaseViewModel
    {
        private TrainingType _selectedTrainingType;

        public abstract string InfoPath { get; }

        public TrainingType SelectedTrainingType
        {
            get => _selectedTrainingType;
            set
            {
                _selectedTrainingType = value;
                OnPropertyChanged("SelectedTrainingType");
            }
        }

        protected IMeasureItemList MeasureItemList { get; }

        /// <summary>
        /// Both values are stored as given, so each derived class decides which measure subtype and
        /// item list are paired.
        /// </summary>
        public MeasureBaseViewModel(IMeasureItemList itemList, MeasureBase measure)
        {
            Measure = measure;
            MeasureItemList = itemList;
        }

        public MeasureBase Measure { get; set; }
       
        public virtual void Load(MeasureLoadModel model)
        {
            SelectedTrainingType = model.TrainingType;
        }

        public virtual Result SetMeasure()
        {
            // Uptrain becomes true only for TrainingType.Uptrain; any other training type writes
            // false.
            Measure.Uptrain = SelectedTrainingType == TrainingType.Uptrain;
            // The base step has no check of its own and always reports success, so derived classes
            // replace this result with their measure's own validation.
            return new Result() {IsSuccessful = true};
        }
    }
}
