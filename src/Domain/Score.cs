/*
 * Root types of a parsed score. ScoreBase carries the header that both layouts share;
 * ScorePartWise holds parts of measures, and ScoreTimeWise holds measures of parts. Every part's
 * id must match a ScorePart in the PartList, which also supplies the part's name.
 */
using System;
using System.Collections.Generic;

namespace MusicXml.Domain {
	public abstract class ScoreBase
	{
		public Work Work { get; set; }
		public string MovementTitle { get; set; }
		public Identification Identification { get; set; }
		public PartList PartList { get; set; }
	}

	public class ScorePartWise : ScoreBase
	{
		public List<PartWisePart> Parts { get; } = new List<PartWisePart>();
	}

	public class ScoreTimeWise : ScoreBase
	{
		public List<MeasureTimeWise> Measures { get; } = new List<MeasureTimeWise>();
	}

	public class PartList
	{
		public List<ScorePart> ScoreParts { get; } = new List<ScorePart>();
	}

	public class ScorePart
	{
		/// <summary>
		/// The key that each part element's id is matched against.
		/// </summary>
		public string Id { get; set; }
		public string PartName { get; set; }
	}

	public class Work
	{
		public string WorkTitle { get; set; }
	}

	public class Identification
	{
		public Creator Creator { get; set; }
		public string Rights { get; set; }
		public Encoding Encoding { get; set; }
	}

	public class Creator
	{
		public string Type { get; set; }
		public string Value { get; set; }
	}

	public class Encoding
	{
		public string Encoder { get; set; }
		public string Software { get; set; }
		public string Description { get; set; }
		public DateTime EncodingDate { get; set; }
	}
}
