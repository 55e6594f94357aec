/*
 * Describes the note, backup, forward and harmony elements that make up a measure's
 * MeasureElements. It also covers the pitch, tie, beam, time-modification and notation details
 * that a note can carry. Durations are integers counted in the measure's divisions.
 */
using System.Collections.Generic;

namespace MusicXml.Domain {
	public class Note
	{
		public string Type { get; set; }
		public int Voice { get; set; }
		/// <summary>
		/// Stays 0 when a note has a type but no duration element, as a grace note may.
		/// </summary>
		public int Duration { get; set; }
		public Pitch Pitch { get; set; }
		public int Staff { get; set; }
		/// <summary>
		/// Set by a chord element, which makes the note sound together with the note before it.
		/// </summary>
		public bool IsChordTone { get; set; }
		public bool IsRest { get; set; }
		/// <summary>
		/// Counts the note's dot elements, so two dots give 2.
		/// </summary>
		public int NDots { get; set; }
		public string Accidental { get; set; }
		public string Stem { get; set; }
		/// <summary>
		/// Tie elements in document order, kept apart from Notations.Tied.
		/// </summary>
		public List<Tie> Ties { get; set; }
		public TimeModification TimeModification { get; set; }
		public List<Beam> Beams { get; set; }
		public Notations Notations { get; set; }
	}

	public class Pitch
	{
		public string Step { get; set; }
		public int Alter { get; set; }
		public int Octave { get; set; }
	}

	public class Tie
	{
		public string Type { get; set; }
	}

	public class TimeModification
	{
		public int ActualNotes { get; set; }
		public int NormalNotes { get; set; }
		public string NormalType { get; set; }
	}

	public class Beam
	{
		public int Number { get; set; }
		public string Type { get; set; }
	}

	public class Notations
	{
		public Slur Slur { get; set; }
		public Tied Tied { get; set; }
		public Tuplet Tuplet { get; set; }
	}

	public class Slur
	{
		public string Type { get; set; }
	}

	public class Tied
	{
		public string Type { get; set; }
	}

	public class Tuplet
	{
		public string Type { get; set; }
		public int Number { get; set; }
		public string Placement { get; set; }
		/// <summary>
		/// True for bracket="yes".
		/// </summary>
		public bool HasBracket { get; set; }
	}

	public class Backup
	{
		public int Duration { get; set; }
	}

	public class Forward
	{
		public int Duration { get; set; }
	}

	public class Harmony
	{
		public string Kind { get; set; }
		public HarmonyRoot Root { get; set; }
		public HarmonyBass Bass { get; set; }
		public List<HarmonyDegree> Degrees { get; set; }
	}

	public class HarmonyRoot
	{
		/// <summary>
		/// A single character taken from root-step, such as 'C'.
		/// </summary>
		public char Step { get; set; }
		public int Alter { get; set; }
	}

	public class HarmonyBass
	{
		public char Step { get; set; }
		public int Alter { get; set; }
	}

	public class HarmonyDegree
	{
		public int Value { get; set; }
		public int Alter { get; set; }
		public string Type { get; set; }
	}
}
