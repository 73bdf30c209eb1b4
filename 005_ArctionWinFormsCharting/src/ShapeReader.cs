/*
 * Holds a shape type number, projection text, column names and types, and raw byte records, with
 * IsValid as a flag. Each property setter stores a value only when it differs from the current
 * one, then raises a change notification. The copy constructor gives the new instance its own
 * lists and its own record byte arrays.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Maps;
using Point = System.Windows.Point;

internal class ShapeReader : NotifyPropertyChanges, eexkk
{
    private bool m_bIsValid;

    private string m_strProjection;

    private List<string> m_listColumnNames;

    private List<string> m_listColumnTypes;

    private List<byte[]> m_listRecords;

    internal int m_iShapeType;

    public ShapeReader()
    {
        // These assignments go through the setters, so each one raises a notification, because
        // each new list differs from the null field.
        ColumnNames = new List<string>();
        ColumnTypes = new List<string>();
        Records = new List<byte[]>();
    }

    public ShapeReader(ShapeReader source)
    {
        // The shape type is written to the field directly, so no notification is raised for it.
        m_iShapeType = source.m_iShapeType;
        IsValid = source.IsValid;
        ColumnNames = new List<string>(source.ColumnNames);
        ProjectionStr = source.ProjectionStr;
        ColumnTypes = new List<string>(source.ColumnTypes);
        // A null Records list in the source is treated as empty. Each record is copied into a new
        // array of the same length, so later edits to one reader's record bytes do not affect the
        // other.
        var count = source.Records != null ? source.Records.Count : 0;
        Records = new List<byte[]>(count);
        for (var i = 0; i < count; i++)
        {
            Records.Add(new byte[source.Records[i].Length]);
            source.Records[i].CopyTo(Records[i], 0);
        }
    }

    public bool IsValid
    {
        get => m_bIsValid;
        set
        {
            if (value == m_bIsValid) return;
            m_bIsValid = value;
            NotifyPropertyChanged("IsValid");
        }
    }

    public string ProjectionStr
    {
        get => m_strProjection;
        set
        {
            // Strings compare by value here, so an equal string from another source raises no
            // notification.
            if (value == m_strProjection) return;
            m_strProjection = value;
            NotifyPropertyChanged("ProjectionStr");
        }
    }

    public List<string> ColumnNames
    {
        get => m_listColumnNames;
        set
        {
            // Lists compare by reference, so a different list with the same contents still
            // replaces the field and notifies.
            if (value == m_listColumnNames) return;
            m_listColumnNames = value;
            NotifyPropertyChanged("");
        }
    }

    public List<string> ColumnTypes
    {
        get => m_listColumnTypes;
        set
        {
            if (value == m_listColumnTypes) return;
            m_listColumnTypes = value;
            NotifyPropertyChanged("");
        }
    }

    public List<byte[]> Records
    {
        get => m_listRecords;
        set
        {
            if (value == m_listRecords) return;
            m_listRecords = value;
            NotifyPropertyChanged("");
        }
    }
}
