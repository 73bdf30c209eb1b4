/*
 * Base view model that manages a fixed list of head map view models for raw, normalized and
 * z-scored displays. It creates sixteen hidden placeholder maps up front so UI bindings exist
 * before data arrives, then shows the first twelve. It counts their rendering completions to raise
 * one aggregate completion event. Derived classes pass each batch of map data to SetHeadMaps,
 * which checks montage availability and re-syncs channel view types. It then shows, scales, titles
 * and feeds one map per data entry and hides the rest; Reset, Dispose and chart style updates act
 * on the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Nordenix.Arction.Control.HeadMap;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.CoreUtils.HeadMap;
using Nordenix.CoreUtils.PowerProcessing;
using Prism.Ioc;

namespace MelroTor.WPF.ViewModels.HeadMaps;

/// <summary>
/// Base for all types of headmaps (raw, normalized, delta)
/// </summary>
/// <typeparam name="T"></typeparam>
public class HeadMapsBaseViewModel<T> : ZScoredHeadMapsBaseViewModel<T> where T : NFViewManagerBase
{
    private const int NHeadMaps = 16;
    private int _renderedHeadMapCount;
    private readonly ICommonSettingsService _settingsService;
    public List<HeadMapViewModel> HeadMaps { get; set; }

    public Color BackgroundColor { get; set; }

    public HeadMapsBaseViewModel()
    {
        HeadMaps = new List<HeadMapViewModel>();
        _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();

        AddDefaultHeadMaps(NHeadMaps);

        // Only the first twelve of the sixteen placeholders start visible; the other four stay
        // hidden until SetHeadMaps has data for them.
        for (int i = 0; i < 12; i++)
        {
            HeadMaps[i].SetVisibility("Visible");
        }
    }

    public void AddDefaultHeadMaps(int count)
    {
        // Create a bunch of empty models so that when initial real data is received and when configuration of
        // the head maps is set appropriately, the UI bindings already exist
        HeadMaps ??= new List<HeadMapViewModel>();

        // Maps are appended to any already in the list, so each call adds count more maps, all
        // created for the current output view and z-score settings.
        for (int f = 0; f < count; f++)
        {
            var hm = new HeadMapViewModel(ViewManager.MontageOptions.OutputSetting.OutputView,
                                           _settingsService.ZScoreRange,
                                           _settingsService.ZScoreNormalRange,
                                           _settingsService.ZScoreNormalRangeColor);
            hm.SetVisibility("Hidden");
            
            hm.RenderingComplete += SingleHeadMapRenderingCompleted;
            HeadMaps.Add(hm);
        }
    }

    private void SingleHeadMapRenderingCompleted(object sender, EventArgs e)
    {
        // The counter is shared by all maps and is not reset here, so the aggregate event fires on
        // the sixteenth completion and again on every completion after it.
        _renderedHeadMapCount++;
        
        if (_renderedHeadMapCount < NHeadMaps) return;
        
        OnRenderingComplete(EventArgs.Empty);
    }

    protected void Reset()
    {
        // head maps not available in region montages
        if (!MontageHelper.IsAvailableHeadMap(ViewManager.MontageOptions.OutputSetting.OutputView, ViewManager.MontageOptions.MontageType))
            return;

        foreach (var hm in HeadMaps)
        {
            // A zero colour range with dummy grid data blanks each map while keeping its layout
            // for the current output view.
            hm.SetColorMinMax(0, 0);
            hm.FeedData(NFHeadMapGenerator.GetDummyGridData(ViewManager.MontageOptions.OutputSetting.OutputView));
        }

        RaisePropertyChanged(nameof(HeadMaps));
    }

    /// <summary>
    /// Create a new Head Map where it is needed (for example when switching montage type). Add them to one of the
    /// existing head map lists. The templates should have the right view based on which list these head maps are
    /// added to.
    /// </summary>
    public void CreateHeadMapModel()
    {
        if (ViewManager.MontageOptions.OutputSetting.OutputView == ChannelViewType.Unknown)
        {
            return;
        }

        foreach (var hm in HeadMaps)
        {
            hm.UpdateChannelViewType(ViewManager.MontageOptions.OutputSetting.OutputView);
        }

        RaisePropertyChanged(nameof(HeadMaps));
    }

    protected void SetHeadMaps(MultiHeadMapData AllHeadMapData, bool isZScore = false)
    {
        if (!HeadMaps.Any())
        {
            AddDefaultHeadMaps(NHeadMaps);
        }

        // head maps not available in region montages.
        if (!MontageHelper.IsAvailableHeadMap(ViewManager.MontageOptions.OutputSetting.OutputView, ViewManager.MontageOptions.MontageType))
            return;

        // If any map was built for a different output view, for example after a montage switch,
        // every map is moved to the current view before data is fed.
        if (HeadMaps.Any(hm => hm.GetChannelViewType() != ViewManager.MontageOptions.OutputSetting.OutputView))
            CreateHeadMapModel();

        for (int i = 0; i < HeadMaps.Count; i++)
        {
            if (ViewManager.IsStopping) return;

            // Maps with no matching data entry are hidden and deactivated; with 16 maps and 10
            // entries, maps 10 to 15 are hidden.
            if (i >= AllHeadMapData.Count)
            {
                HeadMaps[i].SetVisibility("Hidden");
                HeadMaps[i].SetIsActive(false);
                continue;
            }
            else
            {
                var hm = HeadMaps[i];
                hm.SetVisibility("Visible");
                HeadMaps[i].SetIsActive(true);

                var data = AllHeadMapData[i];

                // The batch-wide range is only a fallback: when the map has grid data it is
                // replaced by a fixed -3 to 3 range for z-scores, or by this map's own channel
                // minimum and maximum.
                hm.SetColorMinMax(AllHeadMapData.Min, AllHeadMapData.Max);
                hm.SetIsZScore(isZScore);

                if (data.GridData.Length > 0)
                {
                    if (isZScore)
                    {
                        hm.SetColorMinMax(-3, 3);
                    }
                    else
                    {
                        double min = data.ChannelData.MinBy(x => x);
                        double max = data.ChannelData.MaxBy(x => x);
                        hm.SetColorMinMax(min, max);
                    }
                }

                var title = data.Title;

                // A title starting with F becomes a frequency label: every F is removed and " Hz"
                // appended, so F10 becomes 10 Hz.
                if (title.StartsWith("F"))
                {
                    title = title.Replace("F", null);
                    title += " Hz";
                }
                
                hm.SetTitle(title);

                // The stop flag is checked again just before feeding data; returning here also
                // skips the final property change notification.
                if (ViewManager.IsStopping) return;

                hm.FeedData(data.GridData);
            }
        }

        RaisePropertyChanged(nameof(HeadMaps));
    }

    public override void Dispose()
    {
        base.Dispose();

        HeadMaps.ForEach(x => x.RenderingComplete -= SingleHeadMapRenderingCompleted);
        
        HeadMaps.ForEach(x => x.Dispose());
    }

    public void UpdateChartStyle(Nordenix.Arction.Control.Models.Dtos.ChartStyles.ChartStyleDto dto)
    {
        BackgroundColor = dto.ChartViewStyle.Color;
        RaisePropertyChanged(nameof(BackgroundColor));

        HeadMaps.ForEach(x => x.UpdateChartStyle(dto));
    }
}
