/*
 * Plays one MIDI note for about a second when its button is clicked, using the Instrument, Note
 * and Volume dependency properties. Note and Volume are stored as strings and exposed as integers.
 * The click handler plays the note on a background task, and IsNotPlaying, mirrored into
 * DataContext, marks the control busy until the note ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zalbezo.Common.Audio;
using Zalbezo.Common.DataTypes.Sound;

namespace Zalbezo.Common.WPF.Controls.Midi;

public partial class MIDIPlayer : UserControl
{
    public static readonly DependencyProperty InstrumentProperty = DependencyProperty.Register("Instrument", typeof(MIDIInstruments), typeof(MIDIPlayer), new PropertyMetadata(MIDIInstruments.ALTO_SAX));
    /// <summary>
    /// Note and Volume are registered as strings, with defaults "84" and "50". The int wrappers
    /// convert on every get, so a non-numeric value makes the getter throw.
    /// </summary>
    public static readonly DependencyProperty NoteProperty = DependencyProperty.Register("Note", typeof(string), typeof(MIDIPlayer), new PropertyMetadata(84.ToString()));
    public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume", typeof(string), typeof(MIDIPlayer), new PropertyMetadata("50"));

    public MIDIPlayer()
    {
        this.InitializeComponent();
        this.IsNotPlaying = true;
        
        // DataContext gets a copy of the boolean; the IsNotPlaying setter replaces it on every change
        // so the bindings follow.
        this.DataContext = IsNotPlaying;
    }

    public MIDIInstruments Instrument
    {
        get => (MIDIInstruments)GetValue(InstrumentProperty);
        set => SetValue(InstrumentProperty, value);
    }

    public int Note
    {
        get => Convert.ToInt32((string)GetValue(NoteProperty));
        set => SetValue(NoteProperty, value.ToString());
    }

    public int Volume
    {
        get => Convert.ToInt32((string)GetValue(VolumeProperty));
        set => SetValue(VolumeProperty, value.ToString());
    }

    private bool isNotPlaying;

    private bool IsNotPlaying
    {
        get => isNotPlaying;
        set
        {
            isNotPlaying = value;
            // DataContext may only be set on the UI thread, and the background task also writes
            // this property, so the assignment goes through the Dispatcher.
            Dispatcher.Invoke(() => this.DataContext = value);
        }
    }
    
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            var tracker = new MIDITracker(Instrument, 3);
            tracker.Volume = Volume;
            tracker.PitchBend = 8191;
            // Enum.Parse accepts a numeric string, so any integer note parses, even one with no
            // named MIDINotes member.
            var mNote = (MIDINotes) Enum.Parse(typeof(MIDINotes), this.Note.ToString());
            this.IsNotPlaying = false;
            
            // The task body runs after this method returns. The catch below therefore covers only
            // the setup above, not NoteOn, the one-second wait or NoteOff.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                tracker.NoteOn((int)mNote);
                System.Threading.Tasks.Task.Delay(1000).Wait();
                tracker.NoteOff((int)mNote);
                this.IsNotPlaying = true;
            });
            
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }

    }
}
