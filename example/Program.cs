/*
 * Parses the MusicXML file named by the first argument, then prints the title, the creator and
 * each part's attributes and elements measure by measure. A part-wise score is walked part by
 * part, with measures numbered by their own Number. A time-wise score is walked measure by
 * measure, then part by part, with measures numbered by position. Both paths use PartName for the
 * part-list lookup and PrintMeasure to print one measure. A parser error prints its message and
 * exits with 1; a full listing exits with 0.
 */
using System;
using System.IO;
using MusicXml;
using MusicXml.Domain;

namespace MusicXml.Example
{
    /// <summary>
    /// Reads the MusicXML file named on the command line and prints what MusicXmlParser.GetScore
    /// returned, for either layout.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            ScoreBase score;

            try
            {
                score = MusicXmlParser.GetScore(File.ReadAllText(args[0]));
            }
            catch (MusicXMLParserException e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }

            // Prefers the work title and falls back to the movement title when the score has no
            // work element.
            Console.WriteLine("Title: " + (score.Work != null ? score.Work.WorkTitle : score.MovementTitle));

            if (score.Identification != null && score.Identification.Creator != null)
                Console.WriteLine("Creator: " + score.Identification.Creator.Value);

            if (score is ScorePartWise partWise)
            {
                foreach (var part in partWise.Parts)
                {
                    Console.WriteLine("Part " + PartName(score, part.Id));

                    foreach (var measure in part.Measures)
                        PrintMeasure(measure.Number, measure);
                }
            }
            else
            {
                var timeWise = (ScoreTimeWise)score;

                for (var i = 0; i < timeWise.Measures.Count; i++)
                {
                    foreach (var part in timeWise.Measures[i].Parts)
                    {
                        Console.WriteLine("Part " + PartName(score, part.Id));
                        // TimeWisePart carries no measure number, so the printed number is the
                        // 1-based position i + 1 of the measure in the score.
                        PrintMeasure(i + 1, part);
                    }
                }
            }

            return 0;
        }

        private static string PartName(ScoreBase score, string id)
        {
            // Returns the name of the part-list entry whose id equals the part's id.
            return score.PartList.ScoreParts.Find(scorePart => scorePart.Id == id).PartName;
        }

        private static void PrintMeasure(int number, MeasureBase measure)
        {
            Console.WriteLine("  Measure " + number);

            var attributes = measure.Attributes;

            if (attributes != null)
            {
                // Divisions is always printed, but key, time and clef only when present; the clef
                // prints as sign and line run together, such as G2.
                Console.WriteLine("    divisions " + attributes.Divisions
                    + (attributes.Key != null ? ", key " + attributes.Key.Fifths + " " + attributes.Key.Mode : "")
                    + (attributes.Time != null ? ", time " + attributes.Time.Beats + "/" + attributes.Time.BeatType : "")
                    + (attributes.Clef != null ? ", clef " + attributes.Clef.Sign + attributes.Clef.Line : ""));
            }

            // A null entry, left where a backup or forward had no duration, matches none of the
            // patterns below and prints nothing.
            foreach (var element in measure.MeasureElements)
            {
                if (element is Note note)
                {
                    // Alter gives how many signs follow the step: B with Alter -1 in octave 4
                    // prints Bb4, F with Alter 2 prints F## and the octave, and Alter 0 adds a
                    // zero-length string, so C4.
                    var sound = note.IsRest ? "rest" : note.Pitch.Step + new string(note.Pitch.Alter > 0 ? '#' : 'b', Math.Abs(note.Pitch.Alter)) + note.Pitch.Octave;
                    Console.WriteLine("    note " + sound + (note.IsChordTone ? " (chord)" : "") + ", duration " + note.Duration + ", " + note.Type);
                }
                else if (element is Backup backup)
                    Console.WriteLine("    backup " + backup.Duration);
                else if (element is Forward forward)
                    Console.WriteLine("    forward " + forward.Duration);
                else if (element is Harmony harmony)
                    Console.WriteLine("    harmony " + harmony.Root?.Step + " " + harmony.Kind);
            }
        }
    }
}
