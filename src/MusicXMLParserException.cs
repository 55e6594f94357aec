/*
 * Defines the exceptions the MusicXML import throws when a required element or attribute is absent
 * or the parts disagree with the part list. Every class derives from the abstract base, so a
 * caller can catch that one type for any of these failures. Each subclass looks up a localized
 * text by key and, where needed, formats into it a part id, a one-based measure position and a
 * one-based element position. The base constructor then appends a second localized text, so every
 * message ends the same way. The parser chooses which subclass to throw and supplies the position
 * values.
 */
using System;

namespace MusicXml {
	/// <summary>
	/// Abstract, so only the subclasses below are thrown; catching this type covers every one of
	/// them.
	/// </summary>
	public abstract class MusicXMLParserException : Exception
	{
		/// <summary>
		/// The subclass message is followed by a space and the localized import-failed text, so
		/// with a lookup result M and that text F the final Message reads "M F". Any part or
		/// measure values are formatted into M by the subclass before this concatenation.
		/// </summary>
		public MusicXMLParserException(string message)
			: base(message + " " + Language.Get("msg-import-failed")) { }
	}

	public class ParserPartListMissingException : MusicXMLParserException
	{
		public ParserPartListMissingException() 
			: base (Language.Get("msg-error-parser-score-parts-list-node-missing"))
		{
		}
	}
	public class ParserScorePartsMissingException : MusicXMLParserException
	{
		public ParserScorePartsMissingException() 
			: base(Language.Get("msg-error-parser-score-part-missing"))
	    {
	    }
	}
	public class ParserScorePartIdMissingException : MusicXMLParserException
	{
		public ParserScorePartIdMissingException() 
			: base(Language.Get("msg-error-parser-score-part-attributes-missing"))
	    {
	    }
	}
	public class ParserPartwisePartsMissingException : MusicXMLParserException
	{
		public ParserPartwisePartsMissingException()
			: base(Language.Get("msg-error-parser-score-part-nodes-missing"))
		{
		}
	}
	public class ParserPartwisePartIdMissingException : MusicXMLParserException
	{
		public ParserPartwisePartIdMissingException()
			: base(Language.Get("msg-error-parser-score-part-nodes-attributes-missing"))
		{
		}
	}
	/// <summary>
	/// Thrown both when the number of part elements differs from the number of part-list entries
	/// and when a part carries an id that the part list does not contain.
	/// </summary>
	public class ParserPartsDontMatchScorePartsInPartListException : MusicXMLParserException
	{
		public ParserPartsDontMatchScorePartsInPartListException() 
			:base(Language.Get("msg-error-parser-score-part-ids-dont-match-part-list"))
	    {
	    }
	}
	/// <summary>
	/// Only the part id is formatted into the text, as {0}.
	/// </summary>
	public class ParserPartwiseMeasuresMissingException : MusicXMLParserException
	{
		public ParserPartwiseMeasuresMissingException(string partId) 
			: base(String.Format(Language.Get("msg-error-parser-measure-nodes-missing"), partId))
	    {
	    }
	}
	public class ParserTimewiseMeasuresMissingException : MusicXMLParserException
	{
		public ParserTimewiseMeasuresMissingException() 
			: base(Language.Get("msg-error-parser-score-measure-nodes-missing"))
	    {
	    }
	}
	public class ParserTimewisePartsMissingException : MusicXMLParserException
	{
		/// <summary>
		/// The measure number is the one-based position of the measure element in the score, not
		/// its number attribute, so the third measure element gives 3.
		/// </summary>
		public ParserTimewisePartsMissingException(int measureNumber) 
			: base(String.Format(Language.Get("msg-error-parser-part-nodes-missing"), measureNumber))
	    {
	    }
	}
	public class ParserTimewisePartIdMissingException : MusicXMLParserException
	{
		public ParserTimewisePartIdMissingException(int measureNumber) 
			: base(String.Format(Language.Get("msg-error-parser-part-nodes-attributes-missing"), measureNumber))
	    {
	    }
	}
	/// <summary>
	/// {0} is the part id and {1} the one-based measure position; the parser throws this only while
	/// reading the first measure element.
	/// </summary>
	public class ParserMeasureAttributesMissingException : MusicXMLParserException
	{
		public ParserMeasureAttributesMissingException(string partId, int measureNumber)
			: base(String.Format(Language.Get("msg-error-parser-measure-nodes-attributes-missing"), partId, measureNumber))
		{
		}
	}
	public class ParserDivisionsMissingException : MusicXMLParserException
	{
		public ParserDivisionsMissingException(string partId, int measureNumber)
			: base(String.Format(Language.Get("msg-error-parser-divisions-node-missing"), partId, measureNumber))
		{
		}
	}
	/// <summary>
	/// Like the divisions, clef-line, clef-sign and time-signature exceptions, this is thrown only
	/// for the first measure element; later measures may omit the clef.
	/// </summary>
	public class ParserClefMissingException : MusicXMLParserException
	{
		public ParserClefMissingException(string partId, int measureNumber)
			: base(String.Format(Language.Get("msg-error-parser-clef-node-missing"), partId, measureNumber))
		{
		}
	}
	public class ParserClefLineMissingException : MusicXMLParserException
	{
		public ParserClefLineMissingException(string partId, int measureNumber)
			: base(String.Format(Language.Get("msg-error-parser-clef-line-node-missing"), partId, measureNumber))
		{
		}
	}
	public class ParserClefSignMissingException : MusicXMLParserException
	{
		public ParserClefSignMissingException(string partId, int measureNumber)
			: base(String.Format(Language.Get("msg-error-parser-clef-sign-node-missing"), partId, measureNumber))
		{
		}
	}
	public class ParserTimeSignatureNBeatsMissingException : MusicXMLParserException
	{
		public ParserTimeSignatureNBeatsMissingException(string partId, int measureNumber)
			: base(String.Format(Language.Get("msg-error-parser-time-beats-node-missing"), partId, measureNumber))
		{
		}
	}
	public class ParserTimeSignatureBeatTypeMissingException : MusicXMLParserException
	{
		public ParserTimeSignatureBeatTypeMissingException(string partId, int measureNumber)
			: base(String.Format(Language.Get("msg-error-parser-time-beat-type-node-missing"), partId, measureNumber))
		{
		}
	}
	/// <summary>
	/// The format string is expected to have {0} for the part id, {1} for the one-based measure
	/// position and {2} for the one-based position of the element within the measure.
	/// </summary>
	public class ParserNoteDurationMissingException : MusicXMLParserException
	{
		public ParserNoteDurationMissingException(string partId, int measureNumber, int noteNumber)
			: base(String.Format(Language.Get("msg-error-parser-note-duration-missing"), partId, measureNumber, noteNumber))
		{
		}
	}
	public class ParserNotePitchMissingException : MusicXMLParserException
	{
		/// <summary>
		/// Thrown when a note has no pitch, unpitched or rest child.
		/// </summary>
		public ParserNotePitchMissingException(string partId, int measureNumber, int noteNumber)
			: base(String.Format(Language.Get("msg-error-parser-note-pitch-missing"), partId, measureNumber, noteNumber))
		{
		}
	}
	public class ParserNotePitchStepMissingException : MusicXMLParserException
	{
		/// <summary>
		/// Thrown from inside a pitch element, with the same part, measure and element positions
		/// that the note checks use.
		/// </summary>
		public ParserNotePitchStepMissingException(string partId, int measureNumber, int noteNumber)
			: base(String.Format(Language.Get("msg-error-parser-note-pitch-step-missing"), partId, measureNumber, noteNumber))
		{
		}
	}
	public class ParserNotePitchOctaveMissingException : MusicXMLParserException
	{
		public ParserNotePitchOctaveMissingException(string partId, int measureNumber, int noteNumber)
			: base(String.Format(Language.Get("msg-error-parser-note-pitch-octave-missing"), partId, measureNumber, noteNumber))
		{
		}
	}

}
