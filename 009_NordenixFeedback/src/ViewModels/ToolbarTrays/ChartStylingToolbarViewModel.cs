/*
 * Edits the feedback chart's colour schemas. It loads the chart style model from the view manager
 * and mirrors that model's schema list and the selected schema's channel colours into bindable
 * collections. It writes changes back through the view manager. Every edit goes through
 * StyleChangedHandler or a direct save, and StyleChangedHandler also publishes the selected
 * schema's chart properties to other components. The ChartStyleModel is shared state: creating,
 * switching and deleting schemas change its SelectedSchemaName and Schemas, and the bound
 * collections are then rebuilt from it. The Default and Rainbow schemas are protected from
 * deletion, and IsChangeEnable reports false while one of them is selected.
 */
using Nordenix.Arction.Control.Models.ChartStyles;
using Nordenix.Feedback.Models.Events;
using Nordenix.Feedback.ViewModels.Base;
using Newtonsoft.Json;
using Prism.Commands;
using Syncfusion.Data.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Nordenix.Feedback.ViewModels.ToolbarTrays
{
    /// <summary>
    /// This ViewModel is for Plots change toolbar tray.
    /// User can choose plot and related property will change.
    /// </summary>
    public class ChartStylingToolbarViewModel : NordenixFeedbackViewComponent<Models.ViewManagers.Base.FeedbackViewManagerBase>
    {
        #region ViewModel Properties

        /// <summary>
        /// Backing field for SelectedSchemaName. Writing it directly skips the IsChangeEnable
        /// notification that the property setter raises.
        /// </summary>
        public string _selectedSchemaName;

        /// <summary>
        /// All colors Over Plots are stored here
        /// </summary>
        public ObservableCollection<ChannelInfoViewModel> ChannelColors { get; set; }

        /// <summary>
        /// ChannelColorsA and ChannelColorsB hold the same ChannelInfoViewModel objects as
        /// ChannelColors, split into two groups. A colour edited through either group is the same
        /// object as the one in ChannelColors.
        /// </summary>
        public ObservableCollection<ChannelInfoViewModel> ChannelColorsA { get; set; }

        public ObservableCollection<ChannelInfoViewModel> ChannelColorsB { get; set; }
        /// <summary>
        /// All schemas are stored here
        /// </summary>
        public ObservableCollection<ChartStyleSchema> Schemas { get; set; }

        public string SelectedSchemaName
        {
            get { return _selectedSchemaName; }
            set
            {
                _selectedSchemaName = value;
                // The setter announces only IsChangeEnable, so callers that change the name also
                // raise SelectedSchemaName themselves.
                RaisePropertyChanged(nameof(IsChangeEnable));
            }
        }


        /// <summary>
        /// This command is executed when the style has changed.
        /// </summary>
        public DelegateCommand StyleChanged { get; }

        /// <summary>
        /// Chart properties
        /// </summary>
        public ChartStyleModel ChartProperty { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ChartStylingToolbarViewModel()

        {	  SetDefaults();
            // SetDefaults reads from ViewManager inside the constructor, so the base component
            // must already provide it. The command is created afterwards because SetDefaults never
            // calls it.
            StyleChanged = new DelegateCommand(StyleChangedHandler);
        }

        #endregion

        #region Methods
        private void SetDefaults()
        {
            ChartProperty = ViewManager.GetFeedbackChartStyle();
            SetChannelColors();
            UpdateSchemaList();
            SelectedSchemaName = ChartProperty.SelectedSchemaName;
        }

        public void ChannelColorChanged()
        {
            // The colours are rebuilt into a dictionary keyed by channel name. Two entries with
            // the same name would make ToDictionary throw.
            ChartProperty.GetSelectedSchema().ChartProperty.ChannelColors =
                ChannelColors.ToDictionary(c => c.Name, c => c.Color);
            StyleChangedHandler();
        }

        /// <summary>
        /// Setter of the Channel colors needs to call to update the block
        /// </summary>
        private void SetChannelColors()
        {
            if (ChannelColors == null)
            {
                ChannelColors = new ObservableCollection<ChannelInfoViewModel>();
            }

            ChannelColors.Clear();
            // The collection is cleared and refilled in the dictionary's enumeration order. That
            // order decides which entry lands at each index of the split below.
            foreach (var c in ChartProperty.GetSelectedSchema().ChartProperty.ChannelColors)
            {
               ChannelColors.Add(new ChannelInfoViewModel{Color = c.Value , Name = c.Key});
            }
            if (ChannelColorsA == null)
            {
                ChannelColorsA = new ObservableCollection<ChannelInfoViewModel>();
            }

            if (ChannelColorsB == null)
            {
                ChannelColorsB = new ObservableCollection<ChannelInfoViewModel>();
            }
            ChannelColorsA.Clear();
            ChannelColorsB.Clear();
            // The split needs at least 17 colours, or the indexing throws. Group A gets indexes
            // 0–5, 12, 13 and 16, and group B gets 6–11, 14 and 15. With exactly 17 colours, A
            // ends with 9 entries and B with 8.
            for (int i =0 ; i < 6; i++)
            {
                ChannelColorsA.Add(ChannelColors[i]);
                ChannelColorsB.Add(ChannelColors[6 + i]);
            }

            ChannelColorsA.Add(ChannelColors[12]);
            ChannelColorsA.Add(ChannelColors[13]);
            ChannelColorsB.Add(ChannelColors[14]);
            ChannelColorsB.Add(ChannelColors[15]);
            ChannelColorsA.Add(ChannelColors[16]);


            RaisePropertyChanged(nameof(ChannelColors));
            RaisePropertyChanged(nameof(ChannelColorsA));
            RaisePropertyChanged(nameof(ChannelColorsB));


        }

        public bool IsChangeEnable
        {
            get
            {
                // Editing is enabled only when the selected schema is neither the Default nor the
                // Rainbow theme name. A null name also counts as editable.
                return SelectedSchemaName != Arction.Control.Models.Enums.ThemeType.Default.ToString() &&
                       SelectedSchemaName != Arction.Control.Models.Enums.ThemeType.Rainbow.ToString();
            }
        }

        /// <summary>
        /// Call Handler when we change styles.
        /// This command sends event and save changes in style model
        /// </summary>
        private void StyleChangedHandler()
        {
            if (ChartProperty == null)
            {
                return;
            }
            // The model is saved before the event is published, so components reacting to the
            // event can read the stored style.
            ViewManager.SetFeedbackChartStyle(ChartProperty);

            EventAggregator.GetEvent<Common.WPF.Models.Events.CommonInterComponentEvent>().Publish(
                new Common.WPF.Models.Events.CommonInterComponentEventArgs
                {
                    EventType = Common.WPF.Models.Events.CommonInterComponentEventType.FeedbackChartStyleUpdated,
                    Data = ChartProperty.GetSelectedSchema().ChartProperty
                });

            RaisePropertyChanged(nameof(ChartProperty));

        }

        /// <summary>
        /// Create schema.
        /// It will create a copy of the selected schema
        /// </summary>
        /// <param name="name"></param>
        public void CreateSchema(string name)
        {
            // An empty name is rejected with a message. So is a name already used by a schema in
            // the model.
            if (string.IsNullOrEmpty(name))
            {
                MessageBoxService.ShowError("Schema name cannot be empty");
                return;
            }
            if (ChartProperty.Schemas.Any(x => x.SchemaName == name))
            {
                MessageBoxService.ShowError("Schema name already exists");
                return;
            }
            // The JSON round trip makes a deep copy of the selected schema. Edits to the new
            // schema then leave the original's nested properties untouched.
            var newModel = Newtonsoft.Json.JsonConvert.DeserializeObject<ChartStyleSchema>(JsonConvert.SerializeObject(ChartProperty.GetSelectedSchema()));
            newModel.SchemaName = name;
            ChartProperty.SelectedSchemaName = JsonConvert.DeserializeObject<string>(JsonConvert.SerializeObject(name));
            SelectedSchemaName = ChartProperty.SelectedSchemaName;
            // The schema is selected by name before it is added. Names already in use are
            // rejected above.
            ChartProperty.Schemas.Add(newModel);
            // The bound list is rebuilt after the model's list changes, so the new schema appears
            // in the UI. The model is then saved. The channel colours are not reloaded here,
            // because the copy starts with the same colours.
            UpdateSchemaList();
            RaisePropertyChanged(nameof(SelectedSchemaName));
            RaisePropertyChanged(nameof(ChartProperty));
            ViewManager.SetFeedbackChartStyle(ChartProperty);
        }

        /// <summary>
        /// Changes schema with one from choosen name
        /// </summary>
        /// <param name="schemaName"></param>
        public void ChangeSchema(string schemaName)
        {
            if (string.IsNullOrEmpty(schemaName))
            {
                // With no name given, the last schema in the model's list is selected.
                schemaName = ChartProperty.Schemas.Last().SchemaName;
            }
            ChartProperty.SelectedSchemaName = schemaName;
            SelectedSchemaName = ChartProperty.SelectedSchemaName;
            RaisePropertyChanged(nameof(SelectedSchemaName));
            // The colours are reloaded from the newly selected schema before StyleChangedHandler
            // saves and publishes, so listeners receive the new schema's properties.
            SetChannelColors();
            StyleChangedHandler();
        }

        /// <summary>
        /// Updates List of schema from changed ChartProperty settings
        /// </summary>
        public void UpdateSchemaList()
        {
            if (Schemas == null)
            {
                Schemas = new ObservableCollection<ChartStyleSchema>();
            }
            Schemas.Clear();
            // The model's schema objects are added as they are rather than copied, so editing an
            // item in Schemas edits the model.
            ChartProperty.Schemas.ForEach(x => Schemas.Add(x));

            RaisePropertyChanged(nameof(Schemas));
        }
        
        /// <summary>
        /// Changes All Colors to choosen color in Channel colors
        /// </summary>
        /// <param name="color"></param>
        public void ChangeColorForAllPlots(string color)
        {
            // Every channel gets the same colour, and the colour dictionary is then rebuilt and
            // published through ChannelColorChanged.
            ChannelColors.ForEach(x => x.Color = color);
            RaisePropertyChanged(nameof(ChannelColors));
            ChannelColorChanged();
        }


        /// <summary>
        /// Deletes Current selected schema
        /// </summary>
        public void DeleteCurrentSchema()
        {
            // Deleting either the Default or the Rainbow schema is refused with a message. The
            // check compares by name, as IsChangeEnable does.
            if (ChartProperty.SelectedSchemaName == Arction.Control.Models.Enums.ThemeType.Default.ToString() ||
                ChartProperty.SelectedSchemaName == Arction.Control.Models.Enums.ThemeType.Rainbow.ToString())
            {
                MessageBoxService.ShowError("Default and Rainbow Schemas cannot be deleted.");
                return;
            }
            // The remaining schemas are deep-copied through JSON into a new list. After this, the
            // model no longer holds the objects that Schemas previously referred to until
            // UpdateSchemaList runs.
            var newSchemas = JsonConvert.DeserializeObject<List<ChartStyleSchema>>(JsonConvert.SerializeObject(ChartProperty.Schemas.Where(x => x.SchemaName != ChartProperty.SelectedSchemaName).ToList()));
            ChartProperty.Schemas = newSchemas;
            // After a delete, the first remaining schema in list order becomes the selection.
            ChartProperty.SelectedSchemaName = newSchemas.First().SchemaName;
            SelectedSchemaName = ChartProperty.SelectedSchemaName;
            RaisePropertyChanged(nameof(SelectedSchemaName));
            UpdateSchemaList();
            ViewManager.SetFeedbackChartStyle(ChartProperty);
            // The colour collections are rebuilt from the new selection before StyleChangedHandler
            // saves again and publishes the new schema's chart properties.
            SetChannelColors();
            StyleChangedHandler();
            RaisePropertyChanged(nameof(ChartProperty));
        }
        #endregion
    }
}
