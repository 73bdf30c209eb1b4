using Nordenix.Feedback.ViewModels.MeasureBaseViewModels;

namespace Nordenix.Feedback.Models
{
    /// <summary>
    /// One measure editor of the measure window: its view model and the key of the DataTemplate
    /// that DynamicTemplateSelector finds for it.
    /// </summary>
    public class TemplateItem
    {
        public TemplateItem(MeasureBaseViewModel measureBaseViewModel, string templateKey)
        {
            MeasureBaseViewModel = measureBaseViewModel;
            TemplateKey = templateKey;
        }

        public MeasureBaseViewModel MeasureBaseViewModel { get; }
        public string TemplateKey { get; }
    }
}
