/*
 * Maps each parser message key to its English text. Get returns the text for a key and, as a
 * Dictionary indexer, throws KeyNotFoundException for an unknown one. Texts with {0}, {1} and {2}
 * are format strings whose slots the caller fills.
 */
using System.Collections.Generic;

namespace MusicXml {
	/// <summary>
	/// The translated texts of the parser's errors, in English. The comments on the exceptions say
	/// which slots each text has.
	/// </summary>
	public static class Language
	{
		/// <summary>
		/// A refused score's message is the specific text followed by msg-import-failed, for
		/// example "The score has no part-list. The score could not be imported." In texts that
		/// begin with Part, {0} is the part id and {1} the measure. {2} is the 1-based position
		/// among the measure's elements, counting backups, so a rest, a backup and then a faulty
		/// note give element 3.
		/// </summary>
		private static readonly Dictionary<string, string> texts = new Dictionary<string, string>
		{
			{ "msg-import-failed", "The score could not be imported." },
			{ "msg-error-parser-score-parts-list-node-missing", "The score has no part-list." },
			{ "msg-error-parser-score-part-missing", "The part-list has no score-part." },
			{ "msg-error-parser-score-part-attributes-missing", "A score-part in the part-list has no id." },
			{ "msg-error-parser-score-part-nodes-missing", "The score has no part." },
			{ "msg-error-parser-score-part-nodes-attributes-missing", "A part has no id." },
			{ "msg-error-parser-score-part-ids-dont-match-part-list", "The parts don't match the score-parts in the part-list." },
			{ "msg-error-parser-measure-nodes-missing", "Part {0} has no measure." },
			{ "msg-error-parser-score-measure-nodes-missing", "The score has no measure." },
			{ "msg-error-parser-part-nodes-missing", "Measure {0} has no part." },
			{ "msg-error-parser-part-nodes-attributes-missing", "A part in measure {0} has no id." },
			{ "msg-error-parser-measure-nodes-attributes-missing", "Part {0}, measure {1}: the first measure has no attributes." },
			{ "msg-error-parser-divisions-node-missing", "Part {0}, measure {1}: the first measure's attributes have no divisions." },
			{ "msg-error-parser-clef-node-missing", "Part {0}, measure {1}: the first measure's attributes have no clef." },
			{ "msg-error-parser-clef-line-node-missing", "Part {0}, measure {1}: the clef has no line." },
			{ "msg-error-parser-clef-sign-node-missing", "Part {0}, measure {1}: the clef has no sign." },
			{ "msg-error-parser-time-beats-node-missing", "Part {0}, measure {1}: the time signature has no beats." },
			{ "msg-error-parser-time-beat-type-node-missing", "Part {0}, measure {1}: the time signature has no beat-type." },
			{ "msg-error-parser-note-duration-missing", "Part {0}, measure {1}, element {2}: the note has neither a duration nor a type." },
			{ "msg-error-parser-note-pitch-missing", "Part {0}, measure {1}, element {2}: the note has neither a pitch nor a rest." },
			{ "msg-error-parser-note-pitch-step-missing", "Part {0}, measure {1}, element {2}: the pitch has no step." },
			{ "msg-error-parser-note-pitch-octave-missing", "Part {0}, measure {1}, element {2}: the pitch has no octave." }
		};

		public static string Get(string key)
		{
			// Keys are compared as ordinal, case-sensitive strings.
			return texts[key];
		}
	}
}
