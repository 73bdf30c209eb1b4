/*
 * Edits chart styling schemas and their per-channel colors. The stored style is loaded from the
 * view manager on construction and saved back after each change. The selected schema's color
 * dictionary is copied into ChannelColors, and the same item objects are split across two display
 * columns. Edits in either column therefore reach ChannelColors, which ChannelColorChanged writes
 * back as a dictionary. Creating, switching and deleting schemas all work on ChartProperty.Schemas
 * and then rebuild the bound Schemas collection, while StyleChangedHandler saves the style and
 * broadcasts the selected schema's properties as ChartStyleUpdated.
 */
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.Models.ChartStyles;
using Nordenix.Arction.Control.Models.Enums;
using Nordenix.Common.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers.Toolbars;
using MelroTor.WPF.ViewModels.Base;
using MelroTor.WPF.Views.ToolbarTrays;
using Newtonsoft.Json;
using Prism.Commands;
using Syncfusion.Data.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


namespace MelroTor.WPF.ViewModels.ToolbarTrays
{
    public class ChartStylingToolbarViewModel : MelroTorViewComponent<ChartStylingViewManager>
    {
        public ObservableCollection<ChannelInfoViewModel> ChannelColors { get; set; }
        public ObservableCollection<ChannelInfoViewModel> ChannelColorsA { get; set; }
        public ObservableCollection<ChannelInfoViewModel> ChannelColorsB { get; set; }
        public ObservableCollection<ChartStyleSchema> Schemas { get; set; }
        public string _selectedSchemaName;

        /// <summary>
        /// The setter notifies only IsChangeEnable, so callers that change the name raise
        /// SelectedSchemaName themselves.
        /// </summary>
        public string SelectedSchemaName
        {
            get => _selectedSchemaName;
            set
            {
                _selectedSchemaName = value;
                RaisePropertyChanged(nameof(IsChangeEnable));
            }
        }

        /// <summary>
        /// Rebuilds the selected schema's name-to-color map from the edited items; ToDictionary
        /// throws ArgumentException if two items share a name.
        /// </summary>
        public void ChannelColorChanged()
        {
            ChartProperty.GetSelectedSchema().ChartProperty.ChannelColors =
                ChannelColors.ToDictionary(c => c.Name, c => c.Color);

            StyleChangedHandler();
        }

        /// <summary>
        /// False only when the selected name matches the Calm or Default theme name; any other
        /// name, including null, gives true.
        /// </summary>
        public bool IsChangeEnable =>
            SelectedSchemaName != ThemeType.Calm.ToString() && SelectedSchemaName != ThemeType.Default.ToString();

        public DelegateCommand StyleChanged { get; }

        public ChartStyleModel ChartProperty { get; set; }


        public ChartStylingToolbarViewModel()
        {
            SetDefaults();
            StyleChanged = new DelegateCommand(StyleChangedHandler);
        }

        /// <summary>
        /// ChartProperty is loaded first because the channel colors, schema list and selected name
        /// are all read from it; ViewManager is used here from the constructor.
        /// </summary>
        private void SetDefaults()
        {
            ChartProperty = ViewManager.GetChartStyle();
            SetChannelColors();
            UpdateSchemaList();
            SelectedSchemaName = ChartProperty.SelectedSchemaName;
        }

        private void SetChannelColors()
        {
            if (ChannelColors == null)
            {
                ChannelColors = new ObservableCollection<ChannelInfoViewModel>();
            }

            ChannelColors.Clear();
            foreach (var channel in ChartProperty.GetSelectedSchema().ChartProperty.ChannelColors)
            {
                ChannelColors.Add(new ChannelInfoViewModel { Color = channel.Value, Name = channel.Key });
            }

            if (ChannelColorsA == null)
            {
                ChannelColorsA = new ObservableCollection<ChannelInfoViewModel>();
            }

            if (ChannelColorsB == null)
            {
                ChannelColorsB = new ObservableCollection<ChannelInfoViewModel>();
            }

            // The columns are cleared and refilled in place, so views bound to the existing
            // collections keep their references.
            ChannelColorsA.Clear();
            ChannelColorsB.Clear();

            // Short schemas fill column A only as far as they go.
            if (ChannelColors.Count <= 19)
            {
                for (int i = 0; i < Math.Min(19, ChannelColors.Count); i++)
                {
                    ChannelColorsA.Add(ChannelColors[i]);
                }
            }
            else
            {
                // Row i pairs channel i in column A with channel 19+i in column B; for 25
                // channels, A gets 0–18 and B gets 19–24.
                for (int i = 0; i < 19; i++)
                {
                    ChannelColorsA.Add(ChannelColors[i]);
                    if (19 + i < ChannelColors.Count)
                    {
                        ChannelColorsB.Add(ChannelColors[19 + i]);
                    }
                }
            }

            // Indexes 38 and 39 form a twentieth row, so 40 channels give A = 0–18 plus 38 and B =
            // 19–37 plus 39; entries past index 39 appear only in ChannelColors.
            if (ChannelColors.Count > 38)
            {
                ChannelColorsA.Add(ChannelColors[38]);
            }

            if (ChannelColors.Count > 39)
            {
                ChannelColorsB.Add(ChannelColors[39]);
            }

            RaisePropertyChanged(nameof(ChannelColors));
            RaisePropertyChanged(nameof(ChannelColorsA));
            RaisePropertyChanged(nameof(ChannelColorsB));
        }

        /// <summary>
        /// Returns early until ChartProperty is loaded; otherwise it saves the whole style,
        /// publishes the selected schema's ChartProperty and notifies the view.
        /// </summary>
        private void StyleChangedHandler()
        {
            if (ChartProperty == null)
                return;
            ViewManager.SetChartStyle(ChartProperty);

            EventAggregator.GetEvent<CommonInterComponentEvent>().Publish(new CommonInterComponentEventArgs
            {
                EventType = CommonInterComponentEventType.ChartStyleUpdated,
                Data = ChartProperty.GetSelectedSchema().ChartProperty
            });

            RaisePropertyChanged(nameof(ChartProperty));
        }

        /// <summary>
        /// A null or empty name is rejected with an error message, and nothing changes.
        /// </summary>
        public void CreateSchema(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                MessageBoxService.ShowError("Schema name cannot be empty");
                return;
            }

            // The JSON round trip gives the new schema its own deep copy of the selected one, so
            // later edits to either do not alter the other.
            var schema = JsonConvert.DeserializeObject<ChartStyleSchema>(
                JsonConvert.SerializeObject(ChartProperty.GetSelectedSchema()));
            schema.SchemaName = name;
            ChartProperty.SelectedSchemaName = JsonConvert.DeserializeObject<string>(JsonConvert.SerializeObject(name));
            SelectedSchemaName = ChartProperty.SelectedSchemaName;
            ChartProperty.Schemas.Add(schema);
            UpdateSchemaList();
            RaisePropertyChanged(nameof(SelectedSchemaName));
            RaisePropertyChanged(nameof(ChartProperty));
            ViewManager.SetChartStyle(ChartProperty);
        }

        /// <summary>
        /// A null or empty name falls back to the last schema; Last() throws
        /// InvalidOperationException if the list is empty.
        /// </summary>
        public void ChangeSchema(string schemaName)
        {
            if (string.IsNullOrEmpty(schemaName))
            {
                schemaName = ChartProperty.Schemas.Last().SchemaName;
            }

            ChartProperty.SelectedSchemaName = schemaName;
            SelectedSchemaName = ChartProperty.SelectedSchemaName;
            RaisePropertyChanged(nameof(SelectedSchemaName));
            // Colors are reloaded from the newly selected schema before the style is saved and
            // broadcast.
            SetChannelColors();
            StyleChangedHandler();
        }

        /// <summary>
        /// Refills the existing collection in place with the same schema objects held by
        /// ChartProperty.Schemas.
        /// </summary>
        public void UpdateSchemaList()
        {
            if (Schemas == null)
            {
                Schemas = new ObservableCollection<ChartStyleSchema>();
            }

            Schemas.Clear();
            ChartProperty.Schemas.ForEach(x => { Schemas.Add(x); });
            RaisePropertyChanged(nameof(Schemas));
        }

        /// <summary>
        /// Applies one color to every channel item, then ChannelColorChanged stores, saves and
        /// broadcasts it.
        /// </summary>
        public void ChangeColorForAllPlots(string color)
        {
            ChannelColors.ForEach(x => x.Color = color);
            RaisePropertyChanged(nameof(ChannelColors));
            ChannelColorChanged();
        }

        /// <summary>
        /// The Default and Calm themes are refused with an error; otherwise every schema carrying
        /// the selected name is removed.
        /// </summary>
        public void DeleteCurrentSchema()
        {
            if (ChartProperty.SelectedSchemaName == ThemeType.Default.ToString() ||
                ChartProperty.SelectedSchemaName == ThemeType.Calm.ToString())
            {
                MessageBoxService.ShowError("Default and Rainbow Schemas cannot be deleted.");
                return;
            }

            // The remaining schemas are deep-copied through JSON into a new list, and the first of
            // them becomes selected; First() throws if none remain. Unlike ChangeSchema, this does
            // not reload channel colors or publish ChartStyleUpdated.
            var newChartStyleSchemas =
                JsonConvert.DeserializeObject<List<ChartStyleSchema>>(
                    JsonConvert.SerializeObject(ChartProperty.Schemas.Where(x =>
                        x.SchemaName != ChartProperty.SelectedSchemaName).ToList()));
            ChartProperty.Schemas = newChartStyleSchemas;
            ChartProperty.SelectedSchemaName = newChartStyleSchemas.First().SchemaName;
            SelectedSchemaName = ChartProperty.SelectedSchemaName;
            RaisePropertyChanged(nameof(SelectedSchemaName));
            UpdateSchemaList();
            ViewManager.SetChartStyle(ChartProperty);
            RaisePropertyChanged(nameof(ChartProperty));
        }
    }
}
