/*
 * Lists the configured sounds for one stimulus type and lets the user play, replace or reset each
 * one. RaisePropertyChanges rebuilds the paths, the display names and one SoundPlayer per path,
 * all from the same list in the same order. So index i points to the same sound in all three. Each
 * command gets that index from the view as a string and parses it. Every replace or reset writes
 * to the settings service and then rebuilds all three lists.
 */
using Nordenix.CoreUtils.Devices;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows;
using Microsoft.Win32;
using Nordenix.CoreUtils;
using Nordenix.Common.WPF.Interfaces;



using Nordenix.Common.WPF.Interfaces;


using SelbeLor.Controllers;
using Nordenix.Common.Scenarios.Models.Enums;

namespace SelbeLor.UserControls.TestControls;

public class AudioTestViewModel : TestViewModel
{

    /// <summary>
    /// Kept parallel to FilePaths; a player is made for each path on every rebuild.
    /// </summary>
    private List<SoundPlayer> _players;
    public DelegateCommand<string> ChangeSoundCommand { get; private set; }
    public DelegateCommand<string> DefaultSoundCommand { get; private set; }
    public DelegateCommand<string> PlaySoundCommand { get; private set; }
    public bool IsLegacy => RuntimeConfiguration.Mode == SelbeLorMode.Legacy;

    public AudioTestViewModel(ICommonSettingsService settingsService, StimType stimType)
        : base(settingsService, stimType)
    {

        IsVisual = false;
        _enabledStimulations = SettingsService.GetEnabledStims(false, StimType);


        RaisePropertyChanges();


        PlaySoundCommand = new DelegateCommand<string>(PlaySound);
        ChangeSoundCommand = new DelegateCommand<string>(ChangeSound);
        DefaultSoundCommand = new DelegateCommand<string>(DefaultSound);
    }

    private void RaisePropertyChanges()
    {
        FilePaths =
            new ObservableCollection<string>(
                SettingsService.GetSoundPaths(StimType));
        // Shows names without folder or extension, so a path ending in "tone.wav" is listed as
        // "tone".
        FileNames = new ObservableCollection<string>(FilePaths.Select(x => Path.GetFileNameWithoutExtension(x)).ToList());
        _players = FilePaths.Select(x => new SoundPlayer(x)).ToList();
        RaisePropertyChanged(nameof(FilePaths));
        RaisePropertyChanged(nameof(FileNames));
    }

    public void PlaySound(string index)
    {
        int soundIndex = int.Parse(index);
        try
        {
            // A failed play, or an index past the end of the list, throws inside the try and is
            // shown to the user instead of propagating.
            _players[soundIndex].Play();
        }
        catch (Exception ex)
        {
            MessageBoxService.ShowError(
                "Failure in playing sound. Please update sound file."
                + "\n Detailed exception message"
                + "\n" + ex.Message);
        }
    }
    void DefaultSound(string index)
    {
        int soundIndex = int.Parse(index);
        // Passes null in place of a path for this slot, then rebuilds the lists so the view
        // reflects what the settings now return.
        SettingsService.SetPathForStim(false, StimType, soundIndex, null);

        RaisePropertyChanges();
    }

    void ChangeSound(string index)
    {
        var openFileDialog = new OpenFileDialog();
        openFileDialog.Title = "Select a sound";
        openFileDialog.Filter = "Sound Files|*.wav";
        openFileDialog.InitialDirectory = Path.GetDirectoryName(ERPDataController.AppStims);
        var dialogResult = openFileDialog.ShowDialog();
        // A cancelled dialog returns false or null, so nothing changes.
        if (dialogResult == true)
        {
            // The file is played once before it is accepted; if that fails, the settings are left
            // unchanged.
            if (TestImportedSound(openFileDialog.FileName) == false)
            {
                return;
            }
            int soundIndex = int.Parse(index);
            // The settings store the path of the copy in the stimulus folder, not the file the
            // user picked.
            string filePath = CopyToStimsFolder(openFileDialog.FileName);
            SettingsService.SetPathForStim(false, StimType, soundIndex, filePath);
            RaisePropertyChanges();
        }
    }

    /// <summary>
    /// Returns false after showing an error when the file cannot be loaded or played, and true
    /// otherwise.
    /// </summary>
    private bool TestImportedSound(string filePath)
    {
        SoundPlayer player = new SoundPlayer(filePath);
        try
        {
            player.Play();
        }
        catch (Exception ex)
        {
            MessageBoxService.ShowError(
                "Failure in playing sound. Please select a supported file."
                + "\n Detailed exception message"
                + "\n"+ex.Message);
            return false;
        }

        return true;
    }
}
