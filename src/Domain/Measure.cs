/*
 * Holds what the parser takes from one measure, shared by both score layouts through MeasureBase:
 * attributes, barlines, a direction and the ordered element list. MeasurePartWise adds the
 * measure's number and sits in a PartWisePart. TimeWisePart adds the part's id and sits in a
 * MeasureTimeWise. The same measure content is therefore reached either part then measure or
 * measure then part.
 */
using System.Collections.Generic;

namespace MusicXml.Domain {
	public abstract class MeasureBase
	{
		/// <summary>
		/// Null for a measure with no attributes element; only a part's first measure must have
		/// one.
		/// </summary>
		public MeasureAttributes Attributes { get; set; }
		public List<Barline> Barlines { get; set; }
		public MeasureDirection Direction { get; set; }
		/// <summary>
		/// Notes, backups, forwards and harmonies in document order, with a null where a backup or
		/// forward had no duration.
		/// </summary>
		public List<object> MeasureElements { get; } = new List<object>();
	}

	public class MeasurePartWise : MeasureBase
	{
		public int Number { get; set; }
	}

	public class TimeWisePart : MeasureBase
	{
		public string Id { get; set; }
	}

	public class PartWisePart
	{
		public string Id { get; set; }
		public List<MeasurePartWise> Measures { get; } = new List<MeasurePartWise>();
	}

	public class MeasureTimeWise
	{
		public List<TimeWisePart> Parts { get; } = new List<TimeWisePart>();
	}

	public class MeasureAttributes
	{
		/// <summary>
		/// Reads as 0 when a later measure's attributes leave divisions out.
		/// </summary>
		public int Divisions { get; set; }
		public Key Key { get; set; }
		public Time Time { get; set; }
		public Clef Clef { get; set; }
		public MeasureStyle Style { get; set; }
	}

	public class Key
	{
		public int Fifths { get; set; }
		public string Mode { get; set; }
	}

	public class Time
	{
		public int Beats { get; set; }
		public int BeatType { get; set; }
		/// <summary>
		/// Normal when the time element has no symbol attribute or has one with no matching member,
		/// such as dotted-note.
		/// </summary>
		public TimeSymbol Symbol { get; set; }
	}

	public enum TimeSymbol
	{
		Normal,
		Common,
		SingleNumber,
		Cut
	}

	public class Clef
	{
		public int Line { get; set; }
		public string Sign { get; set; }
		public int OctaveChange { get; set; }
		public int Number { get; set; }
	}

	public class MeasureStyle
	{
		public int MultipleRest { get; set; }
	}

	public class Barline
	{
		public string BarStyle { get; set; }
		public BarlineEnding Ending { get; set; }
		public BarlineRepeat Repeat { get; set; }
	}

	public class BarlineEnding
	{
		/// <summary>
		/// The smallest number of a comma-separated list, so 1,2 gives 1.
		/// </summary>
		public int Number { get; set; }
		public string Type { get; set; }
	}

	public class BarlineRepeat
	{
		public string Direction { get; set; }
	}

	public class MeasureDirection
	{
		public MeasureDirectionType DirectionType { get; set; }
	}

	public class MeasureDirectionType
	{
		public Metronome Metronome { get; set; }
	}

	public class Metronome
	{
		public string BeatUnit { get; set; }
		public float PerMinute { get; set; }
	}
}
