/*
 * Drives MusicXmlParser.GetScore from XML strings and checks either the domain objects it returns
 * or the exception it throws. Two full scores, one per layout, pin the mapping of every element
 * that is kept. The theories then remove one required element at a time and check the exception
 * type and where its message places the fault. PartWise and ParseMeasure wrap measure contents in
 * a one-part part-wise score, so each case writes only what it tests.
 */
using System;
using System.Linq;
using MusicXml.Domain;
using Xunit;

namespace MusicXml.Tests
{
    /// <summary>
    /// One class, so xunit runs these one at a time: the parser keeps its position in static fields.
    /// </summary>
    public class MusicXmlParserTests
    {
        /// <summary>
        /// The least a part's first measure must hold: divisions and a clef with sign and line. Key
        /// and time may be left out, but a time element that is present needs beats and beat-type.
        /// </summary>
        private const string FirstAttributes = "<attributes><divisions>1</divisions><clef><sign>G</sign><line>2</line></clef></attributes>";
        /// <summary>
        /// A note that passes every note check without a pitch, because rest takes the place of
        /// pitch and a duration is given.
        /// </summary>
        private const string Rest = "<note><rest/><duration>1</duration></note>";

        /// <summary>
        /// A part-wise score whose one part, P1, holds the given measures.
        /// </summary>
        private static string PartWise(params string[] measures)
        {
            // Numbers the measures by position from 1, so PartWise(a, b) gives measures 1 and 2,
            // the numbers the error messages below expect.
            return "<score-partwise><part-list><score-part id=\"P1\"/></part-list><part id=\"P1\">"
                + string.Concat(measures.Select((measure, i) => "<measure number=\"" + (i + 1) + "\">" + measure + "</measure>"))
                + "</part></score-partwise>";
        }

        /// <summary>
        /// The content becomes the first measure, so it must carry valid first-measure attributes
        /// unless an exception is the point of the test.
        /// </summary>
        private static MeasurePartWise ParseMeasure(string measure)
        {
            return ((ScorePartWise)MusicXmlParser.GetScore(PartWise(measure))).Parts[0].Measures[0];
        }

        [Fact]
        public void PartWiseScoreIsReadInFull()
        {
            // A full score with a declaration and a DOCTYPE, as exported files carry. P1 starts at
            // measure number 7 to show that the first-measure rules follow element order, not the
            // number.
            var xml = @"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""no""?>
<!DOCTYPE score-partwise PUBLIC ""-//Recordare//DTD MusicXML 3.1 Partwise//EN"" ""http://www.musicxml.org/dtds/partwise.dtd"">
<score-partwise version=""3.1"">
  <work><work-title>Etude</work-title></work>
  <movement-title>First</movement-title>
  <identification><creator type=""composer"">Someone</creator><rights>Free</rights></identification>
  <part-list>
    <score-part id=""P1""><part-name>Violin</part-name></score-part>
    <score-part id=""P2""><part-name>Cello</part-name></score-part>
  </part-list>
  <part id=""P1"">
    <measure number=""7"">
      <attributes>
        <divisions>4</divisions>
        <key><fifths>-2</fifths><mode>minor</mode></key>
        <time symbol=""common""><beats>4</beats><beat-type>4</beat-type></time>
        <clef number=""1""><sign>G</sign><line>2</line><clef-octave-change>-1</clef-octave-change></clef>
        <measure-style><multiple-rest>3</multiple-rest></measure-style>
      </attributes>
      <direction><direction-type><metronome><beat-unit>quarter</beat-unit><per-minute>96</per-minute></metronome></direction-type></direction>
      <harmony><root><root-step>C</root-step><root-alter>1</root-alter></root><kind>minor</kind><bass><bass-step>E</bass-step></bass>
        <degree><degree-value>7</degree-value><degree-alter>-1</degree-alter><degree-type>add</degree-type></degree></harmony>
      <note>
        <pitch><step>B</step><alter>-1</alter><octave>4</octave></pitch>
        <duration>3</duration><tie type=""stop""/><tie type=""start""/><voice>1</voice><type>eighth</type><dot/><dot/>
        <accidental>flat</accidental>
        <time-modification><actual-notes>3</actual-notes><normal-notes>2</normal-notes><normal-type>eighth</normal-type></time-modification>
        <stem>up</stem><staff>1</staff><beam number=""1"">begin</beam><beam number=""2"">forward hook</beam>
        <notations><tied type=""start""/><slur type=""start""/><tuplet type=""start"" number=""1"" placement=""above"" bracket=""yes""/></notations>
      </note>
      <note><chord/><pitch><step>D</step><octave>5</octave></pitch><duration>3</duration><type>eighth</type></note>
      <backup><duration>3</duration></backup>
      <forward><duration>2</duration></forward>
      <note><rest/><duration>1</duration><voice>2</voice></note>
      <barline location=""right""><bar-style>light-heavy</bar-style><ending number=""1"" type=""stop""/><repeat direction=""backward""/></barline>
    </measure>
  </part>
  <part id=""P2"">
    <measure number=""7"">" + FirstAttributes + Rest + @"</measure>
    <measure number=""8"">" + Rest + @"</measure>
  </part>
</score-partwise>";

            // The root element score-partwise yields a ScorePartWise, so the cast holds.
            var score = (ScorePartWise)MusicXmlParser.GetScore(xml);

            Assert.Equal("Etude", score.Work.WorkTitle);
            Assert.Equal("First", score.MovementTitle);
            Assert.Equal("composer", score.Identification.Creator.Type);
            Assert.Equal("Someone", score.Identification.Creator.Value);
            Assert.Equal("Free", score.Identification.Rights);
            // Part-list entries keep document order, each id paired with its part-name.
            Assert.Equal(new[] { "P1:Violin", "P2:Cello" }, score.PartList.ScoreParts.Select(part => part.Id + ":" + part.PartName));
            Assert.Equal(new[] { "P1", "P2" }, score.Parts.Select(part => part.Id));
            // Measure numbers come from the number attribute, 7 and 8, not from position.
            Assert.Equal(new[] { 7, 8 }, score.Parts[1].Measures.Select(measure => measure.Number));

            var measure = score.Parts[0].Measures.Single();
            Assert.Equal(7, measure.Number);
            var attributes = measure.Attributes;
            Assert.Equal(4, attributes.Divisions);
            Assert.Equal(-2, attributes.Key.Fifths);
            Assert.Equal("minor", attributes.Key.Mode);
            // symbol="common" maps to TimeSymbol.Common.
            Assert.Equal((4, 4, TimeSymbol.Common), (attributes.Time.Beats, attributes.Time.BeatType, attributes.Time.Symbol));
            // The number attribute becomes Clef.Number and clef-octave-change becomes
            // OctaveChange.
            Assert.Equal(("G", 2, -1, 1), (attributes.Clef.Sign, attributes.Clef.Line, attributes.Clef.OctaveChange, attributes.Clef.Number));
            Assert.Equal(3, attributes.Style.MultipleRest);
            Assert.Equal("quarter", measure.Direction.DirectionType.Metronome.BeatUnit);
            // per-minute is read as a float.
            Assert.Equal(96f, measure.Direction.DirectionType.Metronome.PerMinute);
            var barline = measure.Barlines.Single();
            Assert.Equal("light-heavy", barline.BarStyle);
            // The ending's number and type, and the repeat's direction, come from attributes; the
            // barline's location attribute is not asserted.
            Assert.Equal((1, "stop"), (barline.Ending.Number, barline.Ending.Type));
            Assert.Equal("backward", barline.Repeat.Direction);

            var elements = measure.MeasureElements;
            // Only harmony, note, backup and forward enter MeasureElements, in document order.
            // Attributes, direction and barline go to their own properties, so a harmony written
            // before the notes comes first.
            Assert.Equal(new[] { typeof(Harmony), typeof(Note), typeof(Note), typeof(Backup), typeof(Forward), typeof(Note) }, elements.Select(element => element.GetType()));

            var harmony = (Harmony)elements[0];
            // root-step and bass-step become chars, and root-alter 1 is a sharp; the degree keeps
            // its value, alter and type.
            Assert.Equal(("minor", 'C', 1, 'E'), (harmony.Kind, harmony.Root.Step, harmony.Root.Alter, harmony.Bass.Step));
            Assert.Equal((7, -1, "add"), (harmony.Degrees[0].Value, harmony.Degrees[0].Alter, harmony.Degrees[0].Type));

            var note = (Note)elements[1];
            Assert.Equal(("B", -1, 4), (note.Pitch.Step, note.Pitch.Alter, note.Pitch.Octave));
            // Two dot elements give NDots 2; voice, stem and staff come from their element text.
            Assert.Equal((3, 1, "eighth", 2, "flat", "up", 1), (note.Duration, note.Voice, note.Type, note.NDots, note.Accidental, note.Stem, note.Staff));
            Assert.False(note.IsChordTone);
            // Both tie elements survive in document order, separate from the tied notation checked
            // below.
            Assert.Equal(new[] { "stop", "start" }, note.Ties.Select(tie => tie.Type));
            Assert.Equal((3, 2, "eighth"), (note.TimeModification.ActualNotes, note.TimeModification.NormalNotes, note.TimeModification.NormalType));
            // A beam pairs its number attribute with its whole text, spaces included.
            Assert.Equal(new[] { "1:begin", "2:forward hook" }, note.Beams.Select(beam => beam.Number + ":" + beam.Type));
            Assert.Equal(("start", "start"), (note.Notations.Tied.Type, note.Notations.Slur.Type));
            var tuplet = note.Notations.Tuplet;
            // bracket="yes" becomes HasBracket true.
            Assert.Equal(("start", 1, "above", true), (tuplet.Type, tuplet.Number, tuplet.Placement, tuplet.HasBracket));

            // The chord element marks the second note, not the first.
            Assert.True(((Note)elements[2]).IsChordTone);
            Assert.Equal(3, ((Backup)elements[3]).Duration);
            Assert.Equal(2, ((Forward)elements[4]).Duration);
            // A note with a rest element and no pitch is read as a rest.
            Assert.True(((Note)elements[5]).IsRest);
        }

        [Fact]
        public void EncodingIsRead()
        {
            // A header with an encoding only; FirstAttributes keeps the single measure valid.
            var encoding = MusicXmlParser.GetScore("<score-partwise><identification><encoding><encoder>Ann</encoder><software>Editor 2</software>"
                + "<encoding-description>By hand</encoding-description><encoding-date>2024-03-05</encoding-date></encoding></identification>"
                + "<part-list><score-part id=\"P1\"/></part-list><part id=\"P1\"><measure number=\"1\">" + FirstAttributes + "</measure></part></score-partwise>").Identification.Encoding;

            Assert.Equal(("Ann", "Editor 2", "By hand"), (encoding.Encoder, encoding.Software, encoding.Description));
            // encoding-date becomes a DateTime with no time of day.
            Assert.Equal(new DateTime(2024, 3, 5), encoding.EncodingDate);
        }

        [Fact]
        public void TimeWiseScoreIsReadInFull()
        {
            // Each measure lists P2 before P1, the reverse of the part-list order.
            var xml = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<!DOCTYPE score-timewise PUBLIC ""-//Recordare//DTD MusicXML 3.1 Timewise//EN"" ""http://www.musicxml.org/dtds/timewise.dtd"">
<score-timewise>
  <work><work-title>Duet</work-title></work>
  <part-list><score-part id=""P1""><part-name>Flute</part-name></score-part><score-part id=""P2""><part-name>Oboe</part-name></score-part></part-list>
  <measure number=""1"">
    <part id=""P2"">" + FirstAttributes + @"<note><pitch><step>A</step><octave>4</octave></pitch><duration>2</duration><type>half</type></note></part>
    <part id=""P1""><attributes><divisions>2</divisions><clef><sign>F</sign><line>4</line></clef></attributes>" + Rest + @"</part>
  </measure>
  <measure number=""2"">
    <part id=""P2"">" + Rest + @"<forward><duration>1</duration></forward></part>
    <part id=""P1""><barline><bar-style>light-light</bar-style></barline>" + Rest + @"</part>
  </measure>
</score-timewise>";

            var score = (ScoreTimeWise)MusicXmlParser.GetScore(xml);

            Assert.Equal("Duet", score.Work.WorkTitle);
            Assert.Equal(new[] { "Flute", "Oboe" }, score.PartList.ScoreParts.Select(part => part.PartName));
            Assert.Equal(2, score.Measures.Count);
            // Parts inside a measure stay in document order rather than part-list order.
            Assert.All(score.Measures, measure => Assert.Equal(new[] { "P2", "P1" }, measure.Parts.Select(part => part.Id)));

            var first = score.Measures[0];
            // In a time-wise score each part's first measure needs its own attributes, so P1
            // brings divisions 2 and an F clef.
            Assert.Equal((1, "G"), (first.Parts[0].Attributes.Divisions, first.Parts[0].Attributes.Clef.Sign));
            Assert.Equal((2, "F"), (first.Parts[1].Attributes.Divisions, first.Parts[1].Attributes.Clef.Sign));
            var note = (Note)first.Parts[0].MeasureElements.Single();
            Assert.Equal(("A", 4, 2, "half"), (note.Pitch.Step, note.Pitch.Octave, note.Duration, note.Type));

            var second = score.Measures[1];
            // Later measures may leave attributes out, which gives null.
            Assert.Null(second.Parts[0].Attributes);
            // The forward after the rest is kept with its own type, in order.
            Assert.Equal(new[] { typeof(Note), typeof(Forward) }, second.Parts[0].MeasureElements.Select(element => element.GetType()));
            // A barline written before the note still lands in Barlines.
            Assert.Equal("light-light", second.Parts[1].Barlines.Single().BarStyle);
        }

        [Fact]
        public void MalformedScoreIsRefusedWithItsTranslatedMessage()
        {
            // A part alone is not enough: with no part-list element the parser refuses the score.
            var e = Assert.Throws<ParserPartListMissingException>(() =>
                MusicXmlParser.GetScore("<?xml version=\"1.0\"?><score-partwise><part id=\"P1\"/></score-partwise>"));

            // The message is the specific text, a space, then the import-failed text from
            // Language.
            Assert.Equal("The score has no part-list. The score could not be imported.", e.Message);
        }

        /// <summary>
        /// Each case takes one piece from the first measure's attributes, and an empty string
        /// leaves no attributes at all. In the sixth case the clef also lacks its sign, yet the
        /// beats error is expected, so time is checked before the clef's sign.
        /// </summary>
        [Theory]
        [InlineData("", typeof(ParserMeasureAttributesMissingException))]
        [InlineData("<attributes><clef><sign>G</sign><line>2</line></clef></attributes>", typeof(ParserDivisionsMissingException))]
        [InlineData("<attributes><divisions>1</divisions></attributes>", typeof(ParserClefMissingException))]
        [InlineData("<attributes><divisions>1</divisions><clef><sign>G</sign></clef></attributes>", typeof(ParserClefLineMissingException))]
        [InlineData("<attributes><divisions>1</divisions><clef><line>2</line></clef></attributes>", typeof(ParserClefSignMissingException))]
        [InlineData("<attributes><divisions>1</divisions><time><beat-type>4</beat-type></time><clef><line>2</line></clef></attributes>", typeof(ParserTimeSignatureNBeatsMissingException))]
        [InlineData("<attributes><divisions>1</divisions><time><beats>4</beats></time><clef><sign>G</sign><line>2</line></clef></attributes>", typeof(ParserTimeSignatureBeatTypeMissingException))]
        public void FirstMeasureRequiresItsAttributes(string attributes, Type expected)
        {
            // Assert.Throws with a Type demands that exact type, not a subclass.
            var e = Assert.Throws(expected, () => MusicXmlParser.GetScore(PartWise(attributes + Rest)));

            // Every first-measure error names the part and the measure where it was found.
            Assert.StartsWith("Part P1, measure 1:", e.Message);
        }

        [Fact]
        public void LaterMeasuresMayOmitAttributes()
        {
            // The second measure's time and clef are empty and the third measure has no
            // attributes; neither throws.
            var score = (ScorePartWise)MusicXmlParser.GetScore(PartWise(FirstAttributes + Rest,
                "<attributes><time/><clef/></attributes>" + Rest, Rest));

            var measures = score.Parts[0].Measures;
            // An omitted divisions reads as 0, and an empty clef leaves Sign null.
            Assert.Equal(0, measures[1].Attributes.Divisions);
            Assert.Null(measures[1].Attributes.Clef.Sign);
            Assert.Null(measures[2].Attributes);
        }

        [Fact]
        public void FirstMeasureRulesApplyToEveryPart()
        {
            // P1 is valid and its measure 2 may be empty, but P2's first measure has nothing.
            var partWise = "<score-partwise><part-list><score-part id=\"P1\"/><score-part id=\"P2\"/></part-list>"
                + "<part id=\"P1\"><measure number=\"1\">" + FirstAttributes + "</measure><measure number=\"2\"/></part>"
                + "<part id=\"P2\"><measure number=\"1\"/></part></score-partwise>";
            // The same fault in time-wise form: P2's part in measure 1 is empty.
            var timeWise = "<score-timewise><part-list><score-part id=\"P1\"/><score-part id=\"P2\"/></part-list>"
                + "<measure number=\"1\"><part id=\"P1\">" + FirstAttributes + "</part><part id=\"P2\"/></measure></score-timewise>";

            foreach (var xml in new[] { partWise, timeWise })
            {
                var e = Assert.Throws<ParserMeasureAttributesMissingException>(() => MusicXmlParser.GetScore(xml));
                // Both layouts report the fault under P2's id and measure 1.
                Assert.StartsWith("Part P2, measure 1:", e.Message);
            }
        }

        /// <summary>
        /// In order, the cases are: an empty part-list, a score-part without an id, no part
        /// element, an extra or unknown part id, and a part without an id. The time-wise forms
        /// follow: no measure, then an extra or unknown part. A part without an id is reported as
        /// such, not as a mismatch.
        /// </summary>
        [Theory]
        [InlineData("<score-partwise><part-list/></score-partwise>", typeof(ParserScorePartsMissingException))]
        [InlineData("<score-partwise><part-list><score-part/></part-list></score-partwise>", typeof(ParserScorePartIdMissingException))]
        [InlineData("<score-partwise><part-list><score-part id=\"P1\"/></part-list></score-partwise>", typeof(ParserPartwisePartsMissingException))]
        [InlineData("<score-partwise><part-list><score-part id=\"P1\"/></part-list><part id=\"P1\"/><part id=\"P2\"/></score-partwise>", typeof(ParserPartsDontMatchScorePartsInPartListException))]
        [InlineData("<score-partwise><part-list><score-part id=\"P1\"/></part-list><part id=\"P9\"/></score-partwise>", typeof(ParserPartsDontMatchScorePartsInPartListException))]
        [InlineData("<score-partwise><part-list><score-part id=\"P1\"/></part-list><part/></score-partwise>", typeof(ParserPartwisePartIdMissingException))]
        [InlineData("<score-timewise><part-list><score-part id=\"P1\"/></part-list></score-timewise>", typeof(ParserTimewiseMeasuresMissingException))]
        [InlineData("<score-timewise><part-list><score-part id=\"P1\"/></part-list><measure><part id=\"P1\"/><part id=\"P2\"/></measure></score-timewise>", typeof(ParserPartsDontMatchScorePartsInPartListException))]
        [InlineData("<score-timewise><part-list><score-part id=\"P1\"/></part-list><measure><part id=\"P9\"/></measure></score-timewise>", typeof(ParserPartsDontMatchScorePartsInPartListException))]
        public void PartsMustMatchThePartList(string xml, Type expected)
        {
            // Only the exception type is checked here.
            Assert.Throws(expected, () => MusicXmlParser.GetScore(xml));
        }

        [Fact]
        public void MissingMeasuresAndPartsNameWhereTheyAreMissing()
        {
            // One part-list shared by all three scores.
            var list = "<part-list><score-part id=\"P1\"/></part-list>";

            // A part-wise part with no measure is named by its id.
            Assert.StartsWith("Part P1 has no measure.", Assert.Throws<ParserPartwiseMeasuresMissingException>(() =>
                MusicXmlParser.GetScore("<score-partwise>" + list + "<part id=\"P1\"/></score-partwise>")).Message);
            // The second measure has no number attribute, so the 2 in the message is its position
            // among the measure elements.
            Assert.StartsWith("Measure 2 has no part.", Assert.Throws<ParserTimewisePartsMissingException>(() =>
                MusicXmlParser.GetScore("<score-timewise>" + list + "<measure><part id=\"P1\">" + FirstAttributes + "</part></measure><measure/></score-timewise>")).Message);
            // The first measure is valid, so the fault found is the second measure's part without
            // an id.
            Assert.StartsWith("A part in measure 2 has no id.", Assert.Throws<ParserTimewisePartIdMissingException>(() =>
                MusicXmlParser.GetScore("<score-timewise>" + list + "<measure><part id=\"P1\">" + FirstAttributes + "</part></measure><measure><part/></measure></score-timewise>")).Message);
        }

        /// <summary>
        /// The cases are a pitch with neither duration nor type, a duration with neither pitch nor
        /// rest, a pitch without a step and a pitch without an octave.
        /// </summary>
        [Theory]
        [InlineData("<note><pitch><step>C</step><octave>4</octave></pitch></note>", typeof(ParserNoteDurationMissingException))]
        [InlineData("<note><duration>1</duration></note>", typeof(ParserNotePitchMissingException))]
        [InlineData("<note><pitch><octave>4</octave></pitch><duration>1</duration></note>", typeof(ParserNotePitchStepMissingException))]
        [InlineData("<note><pitch><step>C</step></pitch><duration>1</duration></note>", typeof(ParserNotePitchOctaveMissingException))]
        public void NoteErrorsNameTheirPosition(string note, Type expected)
        {
            // Measure 1 supplies valid attributes; measure 2 holds a rest, a backup and then the
            // faulty note.
            var e = Assert.Throws(expected, () => MusicXmlParser.GetScore(PartWise(FirstAttributes + Rest,
                Rest + "<backup><duration>1</duration></backup>" + note)));

            // Element 3 counts from 1 and includes the rest and the backup.
            Assert.StartsWith("Part P1, measure 2, element 3:", e.Message);
        }

        [Fact]
        public void UnpitchedNoteIsReadLikeAnyOther()
        {
            // An unpitched element satisfies the pitch check; its display-step and display-octave
            // are not asserted.
            var note = (Note)ParseMeasure(FirstAttributes + "<note><unpitched><display-step>E</display-step><display-octave>4</display-octave></unpitched>"
                + "<duration>2</duration><voice>3</voice><type>quarter</type></note>").MeasureElements.Single();

            Assert.Equal((2, 3, "quarter"), (note.Duration, note.Voice, note.Type));
        }

        [Fact]
        public void NoteWithTypeButNoDurationIsAccepted()
        {
            // A grace note with a type and no duration passes the duration check.
            var note = (Note)ParseMeasure(FirstAttributes + "<note><grace/><pitch><step>C</step><octave>4</octave></pitch><type>eighth</type></note>").MeasureElements.Single();

            // Duration is left at 0.
            Assert.Equal((0, "eighth"), (note.Duration, note.Type));
        }

        /// <summary>
        /// A missing symbol attribute or an unmatched value, such as dotted-note, falls back to
        /// Normal.
        /// </summary>
        [Theory]
        [InlineData("", TimeSymbol.Normal)]
        [InlineData(" symbol=\"common\"", TimeSymbol.Common)]
        [InlineData(" symbol=\"cut\"", TimeSymbol.Cut)]
        [InlineData(" symbol=\"single-number\"", TimeSymbol.SingleNumber)]
        [InlineData(" symbol=\"dotted-note\"", TimeSymbol.Normal)]
        public void TimeSymbolIsRead(string symbol, TimeSymbol expected)
        {
            // Only the time symbol varies; beats and beat-type are present, so the time is valid.
            var measure = ParseMeasure("<attributes><divisions>1</divisions><time" + symbol + "><beats>2</beats><beat-type>2</beat-type></time>"
                + "<clef><sign>G</sign><line>2</line></clef></attributes>" + Rest);

            Assert.Equal(expected, measure.Attributes.Time.Symbol);
        }

        [Theory]
        [InlineData("1,2", 1)]
        [InlineData("3", 3)]
        public void EndingNumberIsTheSmallestInItsList(string number, int expected)
        {
            // A measure with a barline and no note is still accepted; the ending's number
            // attribute may list several numbers.
            var measure = ParseMeasure(FirstAttributes + "<barline><ending number=\"" + number + "\" type=\"start\"/></barline>");

            Assert.Equal(expected, measure.Barlines.Single().Ending.Number);
        }
    }
}
