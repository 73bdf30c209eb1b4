/*
 * Reads a BIDS dataset's participants.tsv into subject records and walks each subject's session
 * folders. GetSubjects parses the tab-separated rows after the header, and ImportBIDS stores the
 * result in Subjects on its first call, wrapping any read or parse failure in a new exception.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Zalbezo.CoreUtils.BIDS;
public class BIDSHelper
{
    private readonly string _bidsFolder;
    public List<BIDSSubject> Subjects { get; private set; }
    public string ParticipantsFilePath => Path.Combine(_bidsFolder, "participants.tsv");

    public BIDSHelper(string bidsFolder)
    {
        _bidsFolder = bidsFolder;
    }

    public void ImportBIDS()
    {
        // Subjects is loaded only once, so later calls reuse the stored list and do not re-read
        // the file.
        if (Subjects == null)
        {
            try
            {
                Subjects = GetSubjects(out _);
            }
            catch (Exception exc)
            {
                throw new Exception("Failed to import bids subjects. Check participants.csv file.", exc);
            }
        }

        foreach (var subject in Subjects)
        {
            // Only top-level folders whose names start with "ses" are listed, inside the subject
            // folder named by IdStr.
            foreach (var d in Directory.GetDirectories(Path.Combine(_bidsFolder, subject.IdStr), "ses*", SearchOption.TopDirectoryOnly))
            {
                Path.Combine(d, "eeg");
            }
        }
    }

    public List<BIDSSubject> GetSubjects(out List<string[]> rawValues)
    {
        var subjects = new List<BIDSSubject>();
        // rawValues gets every row's full column array in the same order as the subjects, so
        // callers can read columns beyond id, gender and age.
        rawValues = new List<string[]>();

        using (StreamReader reader = new StreamReader(ParticipantsFilePath))
        {
            reader.ReadLine(); // skip header line

            string currentLine;
            while ((currentLine = reader.ReadLine()) != null)
            {
                var columns = currentLine.Split('\t');
                var idStr = columns[0];
                // The numeric id is the five characters starting at index 4, e.g. "sub-00012"
                // gives "00012" and id 12; a shorter id makes Substring throw.
                if (!int.TryParse(idStr.Substring(4, 5), out int id))
                {
                    throw new Exception("Parse error.");
                }

                var gender = columns[1];
                // The third column must parse as an integer age, otherwise the whole read fails.
                if (!int.TryParse(columns[2], out int age))
                {
                    throw new Exception("Parse error.");
                }
                
                subjects.Add(new BIDSSubject { IdStr = idStr, Id = id, Gender = gender, Age = age });
                rawValues.Add(columns);
            }

            return subjects;
        }
    }
}
