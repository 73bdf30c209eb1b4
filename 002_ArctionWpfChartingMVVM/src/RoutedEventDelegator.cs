/*
 * Keeps a queue of routed event and handler pairs and applies them to a UIElement all at once.
 * AddEventHandler records pairs, AttachTo registers each one with AddHandler, and DetachFrom
 * removes each one with RemoveHandler. A pair added after AttachTo takes effect only on the next
 * AttachTo. Dispose leaves the queue null, so no other method may be called afterwards.
 */
#nullable enable

using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

//**********************************************
// C#
// Also contains C# GUI and charting source codes.
//**********************************************

internal class RoutedEventDelegator : IDisposable
{
    /// <summary>
    /// Dispose ChartNode native resources.
    /// </summary>
    public void Dispose()
    {
        GC.SuppressFinalize( this );
        Dispose( true );
    }

    private void Dispose( bool disposing )
    {
        if ( disposing )
        {
            m_pointerMovedEvents.Clear();
        }
        m_pointerMovedEvents = null!;
    }

    private Queue<RoutedEventEntry> m_pointerMovedEvents = new Queue<RoutedEventEntry>();

    #region Event delegation

    public void AddEventHandler( RoutedEvent _Event, RoutedEventHandler _Action )
    {
        // Nothing is attached here. Duplicate pairs are kept, so AttachTo would register that
        // handler twice.
        m_pointerMovedEvents.Enqueue( new RoutedEventEntry{ handler = _Action , _event = _Event } ); // store event    
    }

    public void AttachTo( UIElement parent )
    {
        if ( parent == null )
            throw new ArgumentException(ryehn.relyo(6133));

        if ( m_pointerMovedEvents.Count == 0 )
            return;

        // Handlers are registered in the order they were added. To remove them, DetachFrom must be
        // given the same element.
        foreach ( RoutedEventEntry e in m_pointerMovedEvents )
            parent.AddHandler( e._event , e.handler);
    }

    public void DetachFrom( UIElement parent )
    {
        if ( parent == null )
            throw new ArgumentException(ryehn.relyo(6104));

        if ( m_pointerMovedEvents.Count == 0 )
            return;

        foreach ( RoutedEventEntry e in m_pointerMovedEvents )
            parent.RemoveHandler( e._event , e.handler);
    }
    #endregion Event delegation

    private struct RoutedEventEntry
    {
        public RoutedEventHandler handler;
        public RoutedEvent _event;
    }
}
