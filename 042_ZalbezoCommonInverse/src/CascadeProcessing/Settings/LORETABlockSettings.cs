/*
 * Holds the LORETA block's configuration: voxel and time output choices in CalculationSettings,
 * plus a Loreta2394Calculator built in the constructor that supplies atlas data. FromSettings
 * hands that same calculator to each block it creates. OutputLabels derives one row label per
 * output row from VoxelOutput. Validate checks the voxel selection against the chosen mode, and
 * SetDefaults selects all voxels at all times with no selections.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.Inverse.CascadeProcessing.Engines;
using Zalbezo.Common.Inverse.SourceModel;
using Zalbezo.Common.Inverse.SourceModel.Atlas;
using Zalbezo.Common.Inverse.SourceModel.Loreta2394Model;
using System.Xml.Serialization;
using Zalbezo.Common.Inverse.SourceModel.LORETA15KVoxelModel;

namespace Zalbezo.Common.Inverse.CascadeProcessing.Settings
{
  /// <summary>
  /// AllVoxels labels every voxel, SubVoxels uses SelectedVoxels and SelectedArea uses
  /// OutputSelections.
  /// </summary>
  public enum VoxelOutputType
  {
    AllVoxels, SubVoxels, SelectedArea
  }

  /// <summary>
  /// AllTimes passes every sample of a chunk; SingleTime passes one sample per input-rate samples.
  /// </summary>
  public enum TimeOutputType
  {
    AllTimes, SingleTime
  }

  public class LORETABlockSettings : ProcessingBlockSettingsBase
  {
    /// <summary>
    /// Shared with each block built by FromSettings, so blocks from one settings object use one
    /// calculator.
    /// </summary>
    private readonly Loreta2394Calculator _loreta;

    public BaseAtlas GetBrodmanAtlas()
    {
      // The atlas list is indexed by the enum's ordinal, so Brodman picks entry 2.
      return _loreta.Atlases[(int)LORETA2394AtlasTypes.Brodman];
    }

    public LORETABlockSettings()
    {
      _loreta = new Loreta2394Calculator();
    }

    public override string Description
    {
      get
      {
        return "Calculates sLORETA solution" +
          "If Calculation type is set to 'Average Voxels', the returned value for an area is the mean of the absolute values of the voxel currents in that area.\n" +
          "If set to 'Use Center Voxel', mean of the X,Y,Z coordinates of all voxels in a given area is calculated to find the area" +
          " center, and the voxel which is closest to that center is returned as the current source.";
      }
    }

    public override bool HasIndicator { get { return false; } }
    public override int MaxPortCount { get { return 1; } }
    public override bool HasOutput { get { return true; } }

    public override ProcessingBlockLabels OutputLabels
    {
      get
      {
        string[] rows;
        string rowTitle;
        // Expects CalculationSettings to be set, by SetDefaults or by deserialization, before
        // labels are read.
        if (CalculationSettings.VoxelOutput == VoxelOutputType.AllVoxels)
        {
          rowTitle = "Voxels";
          // Produces labels "V0", "V1" and onward, one per voxel of the calculator.
          rows = new string[_loreta.NVoxel];
          for (int i = 0; i < rows.Length; i++)
            rows[i] = "V" + i.ToString();
        }
        else if (CalculationSettings.VoxelOutput == VoxelOutputType.SelectedArea)
        {
          rowTitle = "Area";
          // A null or empty selection yields the single row "NoOutput".
          if (CalculationSettings.OutputSelections.IsNullOrEmpty())
            rows = new[] { "NoOutput" };
          else
          {
            int count = CalculationSettings.OutputSelections.Count;
            rows = new string[count];
            // Finds the area list whose AtlasIndex matches the selection, then takes the name at
            // AreaIndex.
            for (int i = 0; i < count; i++)
              rows[i] = _loreta.AtlasAreaLists.Find(a => a.AtlasIndex == CalculationSettings.OutputSelections[i].AtlasIndex)
                .AreaNames[CalculationSettings.OutputSelections[i].AreaIndex];
          }
        }
        else
        {
          // Reached for SubVoxels; selections {5, 12} give "Voxel 5" and "Voxel 12".
          int count = CalculationSettings.SelectedVoxels.Length;
          rows = new string[count];

          for (int i = 0; i < count; i++)
            rows[i] = "Voxel " + CalculationSettings.SelectedVoxels[i];

          rowTitle = "SubVoxels";
        }

        return new ProcessingBlockLabels
        {
          RowTitle = rowTitle,
          RowLabels = rows
        };
      }
    }

    /// <summary>
    /// The services argument is not used.
    /// </summary>
    public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services) =>
        new LORETABlock(this, _loreta);

    public override bool Validate(out string msg)
    {
      // Checks run in order and the first failure sets the message; SelectedArea selections are
      // not checked.
      if (CalculationSettings.VoxelOutput == VoxelOutputType.AllVoxels && 
          CalculationSettings.SelectedVoxels != null)
      {
        msg = "Selected voxels must be null if outputting all cortex.";
        return false;
      }

      if (CalculationSettings.VoxelOutput == VoxelOutputType.SubVoxels && 
          CalculationSettings.SelectedVoxels.IsNullOrEmpty())
      {
        msg = "There must be at least one voxel selected.";
        return false;
      }

      // A null selection already failed the check above, so Any only sees a non-empty array.
      if (CalculationSettings.VoxelOutput == VoxelOutputType.SubVoxels &&
          CalculationSettings.SelectedVoxels.Any(x => x < 0))
      {
        msg = "Voxel indice can not be less than zero.";
        return false;
      }

      msg = "";
      return true;
    }

    public SourceCalculationSettings CalculationSettings { get; set; }

    /// <summary>
    /// Excluded from XML because it comes from the calculator, not from stored settings.
    /// </summary>
    [XmlIgnore]
    public List<AtlasAreaList> FullAreaList
    {
      get { return _loreta.AtlasAreaLists; }
    }

    public override void SetDefaults()
    {
      CalculationSettings = new SourceCalculationSettings
      {
        VoxelOutput = VoxelOutputType.AllVoxels,
        OutputSelections = null,
        SelectedVoxels = null,
        TimeOutput = TimeOutputType.AllTimes
      };
    }
  }
}
