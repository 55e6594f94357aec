/*
 * Turns MusicXML text into the score object model, throwing a MusicXMLParserException subclass
 * when a required element is missing. GetScore parses the text and picks the partwise or timewise
 * path from the root name. Both paths fill the header and part list through FillScore, check the
 * part ids against that list, and then pass each part-and-measure pair to
 * FillMeasureAndNoteAttributes, which reads attributes, barlines, direction and the ordered note,
 * backup, forward and harmony children. The static fields measureIndex, partId and noteIndex carry
 * the current position down to the readers, which use it to demand attributes, divisions, clef and
 * time details only in the first measure and to put one-based positions into exception messages.
 * Exceptions from Convert and int.Parse on bad numeric text pass out of GetScore unchanged.
 */
using System;
using System.Collections.Generic;
using MusicXml.Domain;
using System.Text;
using TObject.Shared;
using Encoding = MusicXml.Domain.Encoding;

namespace MusicXml
{
    public static class MusicXmlParser
    {
        /// <summary>
        /// Zero-based position of the measure element being read, not its number attribute. Index 0
        /// switches on the first-measure requirements, and exceptions receive measureIndex + 1.
        /// </summary>
        private static int measureIndex;
        /// <summary>
        /// Id of the part whose measure is being read. Each path sets it before
        /// FillMeasureAndNoteAttributes so that exceptions can name the part.
        /// </summary>
        private static string partId;
        /// <summary>
        /// Zero-based index of the child being visited within the measure element, counting every
        /// child kind. With children attributes, note, note, the second note has index 2 and is
        /// reported as element 3.
        /// </summary>
        private static int noteIndex;

        /// <summary>
        /// Only a root named exactly "score-partwise" takes the partwise path; any other root name,
        /// including a misspelled one, is read as timewise. The caller gets the base type and must
        /// check which subclass came back.
        /// </summary>
        public static ScoreBase GetScore(string xmlContents)
        {
            var document = new NanoXMLDocument(xmlContents).rootNode;
            ScoreBase scoreBase;

            if (document.name == "score-partwise")
            {
                scoreBase = processPartWiseScore(document);
            }
            else
            {
                scoreBase = processTimeWiseScore(document);
            }

            return scoreBase;
        }

        /// <summary>
        /// Uses two passes over the part elements. The first creates the parts and checks every id
        /// against the part list, so a mismatch throws before any measure is read; the second reads
        /// the measures of each part.
        /// </summary>
        private static ScorePartWise processPartWiseScore(NanoXMLNode document)
        {
            var score = new ScorePartWise();

            FillScore(score, document);

            var partNodes = document.SelectNodes("part");

            // A null result from SelectNodes is treated as having no part elements at all.
            if (partNodes == null)
                throw new ParserPartwisePartsMissingException();

            // The count check and the per-id lookup below do not look for repeats, so two parts
            // with the same listed id pass when the counts are equal.
            if (score.PartList.ScoreParts.Count != partNodes.Count)
                throw new ParserPartsDontMatchScorePartsInPartListException();

            for (var i = 0; i < partNodes.Count; i++)
            {
                var xmlAttribute = partNodes[i].GetAttribute("id");

                if (xmlAttribute == null)
                    throw new ParserPartwisePartIdMissingException();

                var id = xmlAttribute.value;

                if (score.PartList.ScoreParts.FindIndex(scorePart => id == scorePart.Id) == -1)
                    throw new ParserPartsDontMatchScorePartsInPartListException();

                score.Parts.Add(new PartWisePart
                {
                    Id = id
                });
            }

            // Index i pairs score.Parts[i] with partNodes[i], which holds because the first pass
            // added the parts in element order.
            for (var i = 0; i < partNodes.Count; i++)
            {
                // Set before the measures are read so that every exception thrown inside names
                // this part.
                partId = score.Parts[i].Id;

                var measureNodes = partNodes[i].SelectNodes("measure");

                if (measureNodes == null)
                    throw new ParserPartwiseMeasuresMissingException(partId);

                var part = score.Parts[i];
                // Reset for each part, so the first measure of every part must carry attributes,
                // divisions and a clef.
                measureIndex = 0;

                while (measureIndex < measureNodes.Count)
                {
                    var measure = new MeasurePartWise();

                    part.Measures.Add(measure);

                    FillMeasureAndNoteAttributes(measure, measureNodes[measureIndex]);

                    // Number comes from the number attribute, so number="12" gives 12 whatever
                    // measureIndex is. Text that is not an integer makes int.Parse throw
                    // FormatException.
                    measure.Number = int.Parse(measureNodes[measureIndex].GetAttribute("number").value);

                    measureIndex++;
                }
            }

            return score;
        }

        /// <summary>
        /// Works measure by measure: each measure element must list a part for every part-list
        /// entry. Each part inside a measure is a TimeWisePart, which itself receives the measure
        /// data.
        /// </summary>
        private static ScoreTimeWise processTimeWiseScore(NanoXMLNode document)
        {
            var score = new ScoreTimeWise();

            FillScore(score, document);

            var measureNodes = document.SelectNodes("measure");

            if (measureNodes == null)
                throw new ParserTimewiseMeasuresMissingException();

            // The outer loop counter is the shared static field, so the readers called below see
            // the current measure position.
            measureIndex = 0;

            while (measureIndex < measureNodes.Count)
            {
                var partNodes = measureNodes[measureIndex].SelectNodes("part");

                if (partNodes == null)
                    throw new ParserTimewisePartsMissingException(measureIndex + 1);

                // The measure is added to the score only after all its parts are filled, so a
                // throw leaves no partial measure in the score.
                var measure = new MeasureTimeWise();

                // Checked again for every measure, so a measure that drops or adds a part throws
                // even if earlier measures matched.
                if (score.PartList.ScoreParts.Count != partNodes.Count)
                    throw new ParserPartsDontMatchScorePartsInPartListException();

                for (var i = 0; i < partNodes.Count; i++)
                {
                    var xmlAttribute = partNodes[i].GetAttribute("id");

                    if (xmlAttribute == null)
                        throw new ParserTimewisePartIdMissingException(measureIndex + 1);

                    var id = xmlAttribute.value;

                    if (score.PartList.ScoreParts.FindIndex(scorePart => id == scorePart.Id) == -1)
                        throw new ParserPartsDontMatchScorePartsInPartListException();

                    measure.Parts.Add(new TimeWisePart {Id = id});
                }

                // measure.Parts and partNodes share an index because the loop above added the
                // parts in element order.
                for (var i = 0; i < measure.Parts.Count; i++)
                {
                    var part = measure.Parts[i];
                    partId = part.Id;

                    // Here the part object is the MeasureBase that receives attributes and
                    // elements.
                    FillMeasureAndNoteAttributes(part, partNodes[i]);
                }

                score.Measures.Add(measure);

                measureIndex++;
            }

            return score;
        }

        /// <summary>
        /// Work, title and identification are optional and are read first. The part list is
        /// required and is read last, so a score without one throws after its header has been read.
        /// </summary>
        private static void FillScore(ScoreBase score, NanoXMLNode document)
        {
            score.Work = GetWork(document);
            
            // Without a movement-title element, MovementTitle keeps its default.
            var movementTitle = document.SelectSingleNode("movement-title");
            
            if (movementTitle != null)
            {
                score.MovementTitle = movementTitle.value;
            }
            
            score.Identification = GetIdentification(document);
            // Both score paths read score.PartList straight after this call to validate their
            // parts.
            score.PartList = GetPartList(score, document);
        }

        private static PartList GetPartList(ScoreBase score, NanoXMLNode document)
        {
            var partListNode = document.SelectSingleNode("part-list");

            if (partListNode == null)
                throw new ParserPartListMissingException();
            
            var scorePartNodes = partListNode.SelectNodes("score-part");

            if (scorePartNodes == null)
                throw new ParserScorePartsMissingException();

            var partList = new PartList();

            // ScoreParts keeps document order; repeated ids are not checked here.
            for (var i = 0; i < scorePartNodes.Count; i++)
            {
                var scorePartNode = scorePartNodes[i];
                var xmlAttribute = scorePartNode.GetAttribute("id");

                if (xmlAttribute == null)
                    throw new ParserScorePartIdMissingException();

                var scorePart = new ScorePart();
                partList.ScoreParts.Add(scorePart);

                scorePart.Id = xmlAttribute.value;

                var partNameNode = scorePartNode.SelectSingleNode("part-name");
                // A missing part-name leaves PartName null, unlike the work title, which becomes
                // an empty string.
                scorePart.PartName = partNameNode != null ? partNameNode.value : null;
            }

            return partList;
        }

        /// <summary>
        /// Attributes, barlines and direction are looked up by name. MeasureElements keeps the
        /// document order of note, backup, forward and harmony children; other children are skipped
        /// but still advance noteIndex.
        /// </summary>
        private static void FillMeasureAndNoteAttributes(MeasureBase measure,NanoXMLNode node)
        {
            // GetMeasureAttributes and the readers under it read measureIndex and partId, so the
            // caller must set them before this call.
            measure.Attributes = GetMeasureAttributes(node);
            measure.Barlines = GetBarlines(node);
            measure.Direction = GetMeasureDirection(node);

            var nChildNodes = node.subNodes.Count;

            // Reset for each measure so that GetNote and GetPitch report positions within this
            // measure.
            noteIndex = 0;
            
            while(noteIndex < nChildNodes)
            {
                var childNode = node.subNodes[noteIndex];

                switch (childNode.name)
                {
                    case "note":
                        measure.MeasureElements.Add(GetNote(childNode));
                        break;

                    case "backup":
                        // A backup or forward with no duration yields null, and that null is still
                        // added to MeasureElements.
                        measure.MeasureElements.Add(GetBackupElement(childNode));
                        break;

                    case "forward":
                        measure.MeasureElements.Add(GetForwardElement(childNode));
                        break;

                    case "harmony":
                        measure.MeasureElements.Add(GetHarmonyElement(childNode));
                        break;
                }

                noteIndex++;
            }
        }

        /// <summary>
        /// On the first measure an attributes element with divisions is required. Later measures
        /// may omit either; a measure without attributes gets null.
        /// </summary>
        private static MeasureAttributes GetMeasureAttributes(NanoXMLNode measureNode)
        {
            var attributesNode = measureNode.SelectSingleNode("attributes");

            if (attributesNode == null && measureIndex == 0)
                throw new ParserMeasureAttributesMissingException(partId, measureIndex + 1);

            if (attributesNode != null)
            {
                var measureAttributes = new MeasureAttributes();

                var divisionsNode = attributesNode.SelectSingleNode("divisions");

                if (divisionsNode == null && measureIndex == 0)
                    throw new ParserDivisionsMissingException(partId, measureIndex + 1);

                if (divisionsNode != null)
                {
                    // Convert.ToInt32 throws FormatException for text such as "four" and
                    // OverflowException beyond the int range.
                    measureAttributes.Divisions = Convert.ToInt32(divisionsNode.value);
                }

                var keyNode = attributesNode.SelectSingleNode("key");

                if (keyNode != null)
                {
                    // Key is created as soon as a key element exists, so it is non-null even when
                    // fifths and mode are both absent.
                    measureAttributes.Key = new Key();

                    var fifthsNode = keyNode.SelectSingleNode("fifths");

                    if (fifthsNode != null)
                    {
                        measureAttributes.Key.Fifths = Convert.ToInt32(fifthsNode.value);
                    }

                    var modeNode = keyNode.SelectSingleNode("mode");

                    if (modeNode != null)
                    {
                        measureAttributes.Key.Mode = modeNode.value;
                    }
                }

                // Time is read before clef, so on a first measure with neither beats nor a clef,
                // the beats exception is the one thrown.
                measureAttributes.Time = GetTime(attributesNode);
                measureAttributes.Clef = GetClef(attributesNode);
                measureAttributes.Style = GetMeasureStyle(attributesNode);

                return measureAttributes;
            }
            return null;
        }

        /// <summary>
        /// Returns one Barline per barline element in document order, or null when SelectNodes
        /// finds none.
        /// </summary>
        private static List<Barline> GetBarlines(NanoXMLNode measureNode)
        {
            var barlineNodes = measureNode.SelectNodes("barline");

            if (barlineNodes != null)
            {
                var barlines = new List<Barline>();


                foreach (var barlineNode in barlineNodes)
                {
                    var barline = new Barline();

                    var barStyleNode = barlineNode.SelectSingleNode("bar-style");

                    if (barStyleNode != null)
                    {
                        barline.BarStyle = barStyleNode.value;
                    }

                    barline.Ending = GetBarlineEnding(barlineNode);
                    barline.Repeat = GetBarlineRepeat(barlineNode);

                    barlines.Add(barline);
                }

                return barlines;
            }

            return null;
        }

        /// <summary>
        /// Number becomes the smallest value in a comma list. "1,2" gives 1, "3" gives 3, and
        /// "1, 2" fails in Convert.ToInt32 only if the library cannot trim the space.
        /// Without the attribute, Number stays at its default.
        /// </summary>
        private static BarlineEnding GetBarlineEnding(NanoXMLNode node)
        {
            var endingNode = node.SelectSingleNode("ending");

            if (endingNode != null)
            {
                var barlineEnding = new BarlineEnding();

                var attribute = endingNode.GetAttribute("number");

                if (attribute != null)
                {
                    var splits = attribute.value.Split(',');
                    // Starting from int.MaxValue lets the first parsed value always replace it. An
                    // empty attribute value splits into a single empty string, which
                    // Convert.ToInt32 rejects with FormatException.
                    var minvalue = int.MaxValue;

                    foreach (var split in splits)
                    {
                        var number = Convert.ToInt32(split);
                        if (minvalue > number)
                        {
                            minvalue = number;
                        }
                    }

                    barlineEnding.Number = minvalue;
                }

                // The type attribute is optional; without it Type keeps its default.
                attribute = endingNode.GetAttribute("type");
                if (attribute != null)
                {
                    barlineEnding.Type = attribute.value;
                }

                return barlineEnding;
            }

            return null;
        }

        private static BarlineRepeat GetBarlineRepeat(NanoXMLNode node)
        {
            var repeatNode = node.SelectSingleNode("repeat");

            if (repeatNode != null)
            {
                // The repeat object exists even without a direction attribute, so its presence
                // alone marks a repeat.
                var barlineRepeat = new BarlineRepeat();

                var attribute = repeatNode.GetAttribute("direction");
                if (attribute != null)
                {
                    barlineRepeat.Direction = attribute.value;
                }

                return barlineRepeat;
            }

            return null;
        }

        /// <summary>
        /// Follows direction, then direction-type, then metronome. Each level returns null when its
        /// element is absent, and only metronome data is kept.
        /// </summary>
        private static MeasureDirection GetMeasureDirection(NanoXMLNode measureNode)
        {
            var directionNode = measureNode.SelectSingleNode("direction");

            if (directionNode != null)
            {
                var direction = new MeasureDirection();
                direction.DirectionType = GetMeasureDirectionType(directionNode);
                return direction;
            }

            return null;
        }

        private static MeasureDirectionType GetMeasureDirectionType(NanoXMLNode node)
        {
            var directionTypeNode = node.SelectSingleNode("direction-type");

            if (directionTypeNode != null)
            {
                var directionType = new MeasureDirectionType();
                directionType.Metronome = GetMetronome(directionTypeNode);
                return directionType;
            }

            return null;
        }

        private static Metronome GetMetronome(NanoXMLNode node)
        {
            var metronomeNode = node.SelectSingleNode("metronome");

            if (metronomeNode != null)
            {
                var metronome = new Metronome();

                var beatUnitNode = metronomeNode.SelectSingleNode("beat-unit");

                if (beatUnitNode != null)
                {
                    metronome.BeatUnit = beatUnitNode.value;
                }

                var perMinuteNode = metronomeNode.SelectSingleNode("per-minute");

                if (perMinuteNode != null)
                {
                    // per-minute is parsed as a float, so "72.5" keeps its fraction.
                    metronome.PerMinute = Convert.ToSingle(perMinuteNode.value);
                }

                return metronome;
            }

            return null;
        }

        /// <summary>
        /// A backup element produces an object only when it has a duration child.
        /// </summary>
        private static Backup GetBackupElement(NanoXMLNode node)
        {
            var durationNode = node.SelectSingleNode("duration");

            if (durationNode != null)
            {
                return new Backup
                {
                    Duration = Convert.ToInt32(durationNode.value)
                };
            }

            return null;
        }

        private static Forward GetForwardElement(NanoXMLNode node)
        {
            var durationNode = node.SelectSingleNode("duration");

            if (durationNode != null)
            {
                return new Forward
                {
                    Duration = Convert.ToInt32(durationNode.value)
                };
            }

            return null;
        }

        /// <summary>
        /// Always returns a Harmony, even when kind, root, bass and degrees are all absent.
        /// </summary>
        private static Harmony GetHarmonyElement(NanoXMLNode node)
        {
            var harmony = new Harmony();

            var kindNode = node.SelectSingleNode("kind");

            if (kindNode != null)
            {
                harmony.Kind = kindNode.value;
            }

            harmony.Root = GetHarmonyRoot(node);
            harmony.Bass = GetHarmonyBass(node);
            harmony.Degrees = GetHarmonyDegrees(node);

            return harmony;
        }

        private static HarmonyRoot GetHarmonyRoot(NanoXMLNode parentNode)
        {
            var rootNode = parentNode.SelectSingleNode("root");

            if (rootNode != null)
            {
                var root = new HarmonyRoot();

                var rootChildNode = rootNode.SelectSingleNode("root-step");

                if (rootChildNode != null)
                {
                    // Only the first character of the step text is kept, so "B" gives 'B'; an
                    // empty text throws IndexOutOfRangeException.
                    root.Step = rootChildNode.value[0];
                }

                rootChildNode = rootNode.SelectSingleNode("root-alter");

                if (rootChildNode != null)
                {
                    // Alter is parsed as an integer, so "-1" gives -1 and a fractional alter such
                    // as "0.5" throws FormatException.
                    root.Alter = Convert.ToInt32(rootChildNode.value);
                }

                return root;
            }

            return null;
        }

        private static HarmonyBass GetHarmonyBass(NanoXMLNode parentNode)
        {
            var bassNode = parentNode.SelectSingleNode("bass");

            if (bassNode != null)
            {
                var bass = new HarmonyBass();

                var bassChildNode = bassNode.SelectSingleNode("bass-step");

                if (bassChildNode != null)
                {
                    bass.Step = bassChildNode.value[0];
                }

                bassChildNode = bassNode.SelectSingleNode("bass-alter");

                if (bassChildNode != null)
                {
                    bass.Alter = Convert.ToInt32(bassChildNode.value);
                }

                return bass;
            }

            return null;
        }

        /// <summary>
        /// Builds one HarmonyDegree per degree element in document order. Each degree child is
        /// optional and keeps its default when absent.
        /// </summary>
        private static List<HarmonyDegree> GetHarmonyDegrees(NanoXMLNode parentNode)
        {
            var degreeNodes = parentNode.SelectNodes("degree");

            if (degreeNodes != null)
            {
                var degrees = new List<HarmonyDegree>();

                foreach (var degreeNode in degreeNodes)
                {
                    var degree = new HarmonyDegree();
                    var childNode = degreeNode.SelectSingleNode("degree-value");

                    if (childNode != null)
                    {
                        degree.Value = Convert.ToInt32(childNode.value);
                    }

                    childNode = degreeNode.SelectSingleNode("degree-alter");

                    if (childNode != null)
                    {
                        degree.Alter = Convert.ToInt32(childNode.value);
                    }

                    childNode = degreeNode.SelectSingleNode("degree-type");

                    if (childNode != null)
                    {
                        degree.Type = childNode.value;
                    }

                    degrees.Add(degree);
                }

                return degrees;
            }

            return null;
        }

        /// <summary>
        /// Scans the children once, setting fields and flags in any order, and checks the flags
        /// only after the loop. A type child alone counts as a duration, so a rest with only type
        /// quarter passes and keeps the default Duration.
        /// </summary>
        private static Note GetNote(NanoXMLNode noteNode)
        {
            var note = new Note();

            var nChildNodes = noteNode.subNodes.Count;

            var durationSpecified = false;
            var pitchSpecified = false;
            var restSpecified = false;

            for (var i = 0; i < nChildNodes; i++)
            {
                var childNode = noteNode.subNodes[i];

                switch (childNode.name)
                {
                    // An unpitched note counts as having its pitch; the rest of it is read as for
                    // any other note.
                    case "unpitched":
                        pitchSpecified = true;
                        break;

                    case "type":
                        note.Type = childNode.value;
                        durationSpecified = true;
                        break;

                    case "voice":
                        note.Voice = Convert.ToInt32(childNode.value);
                        break;

                    case "duration":
                        note.Duration = Convert.ToInt32(childNode.value);
                        durationSpecified = true;
                        break;

                    case "pitch":
                        note.Pitch = GetPitch(childNode);
                        pitchSpecified = true;
                        break;

                    case "staff":
                        note.Staff = Convert.ToInt32(childNode.value);
                        break;

                    case "chord":
                        note.IsChordTone = true;
                        break;

                    case "rest":
                        note.IsRest = true;
                        restSpecified = true;
                        break;

                    case "dot":
                        // Each dot element adds one, so a double-dotted note has NDots 2.
                        note.NDots++;
                        break;

                    case "accidental":
                        note.Accidental = childNode.value;
                        break;

                    case "stem":
                        note.Stem = childNode.value;
                        break;

                    case "tie":
                        if (note.Ties == null)
                        {
                            note.Ties = new List<Tie>();
                        }

                        // Ties are kept in document order, so a note with tie stop followed by tie
                        // start gets two entries.
                        note.Ties.Add(new Tie {Type = childNode.GetAttribute("type").value});
                        break;

                    case "time-modification":
                        note.TimeModification = GetTimeModification(childNode);
                        break;

                    case "beam":
                        // GetBeams receives the whole note and selects every beam child. With two
                        // beam elements the full list is built twice, and the second build
                        // replaces the first with the same content.
                        note.Beams = GetBeams(noteNode);
                        break;

                    case "notations":
                        // If a note has several notations elements, only the last one is kept.
                        note.Notations = GetNotations(childNode);
                        break;
                }
            }

            if (!durationSpecified)
            {
                // Positions come from the static fields, so this reports the part, the one-based
                // measure position and the one-based child position in the measure.
                throw new ParserNoteDurationMissingException(partId, measureIndex + 1, noteIndex + 1);
            }

            if (!restSpecified && !pitchSpecified)
            {
                throw new ParserNotePitchMissingException(partId, measureIndex + 1, noteIndex + 1);
            }

            return note;
        }

        /// <summary>
        /// Step is kept as text and octave and alter as integers. Step and octave are required in
        /// every measure, not only the first.
        /// </summary>
        private static Pitch GetPitch(NanoXMLNode pitchNode)
        {
            var pitch = new Pitch();

            var nChildNodes = pitchNode.subNodes.Count;

            var stepSpecified = false;
            var octaveSpecified = false;

            for (var i = 0; i < nChildNodes; i++)
            {
                var pitchChildNode = pitchNode.subNodes[i];

                switch (pitchChildNode.name)
                {
                    case "step":
                        pitch.Step = pitchChildNode.value;
                        stepSpecified = true;
                        break;

                    case "alter":
                        // A fractional alter such as "-0.5" throws FormatException here.
                        pitch.Alter = Convert.ToInt32(pitchChildNode.value);
                        break;

                    case "octave":
                        pitch.Octave = Convert.ToInt32(pitchChildNode.value);
                        octaveSpecified = true;
                        break;
                }
            }

            if (!stepSpecified)
                throw new ParserNotePitchStepMissingException(partId, measureIndex + 1, noteIndex + 1);

            if (!octaveSpecified)
                throw new ParserNotePitchOctaveMissingException(partId, measureIndex + 1, noteIndex + 1);

            return pitch;
        }

        /// <summary>
        /// Reads a tuplet ratio, such as actual-notes 3 and normal-notes 2 for a triplet; any
        /// absent child keeps its default.
        /// </summary>
        private static TimeModification GetTimeModification(NanoXMLNode timeModNode)
        {
            var timeMod = new TimeModification();

            var nChildNodes = timeModNode.subNodes.Count;

            for (var i = 0; i < nChildNodes; i++)
            {
                var modNode = timeModNode.subNodes[i];
                switch (modNode.name)
                {
                    case "actual-notes":
                        timeMod.ActualNotes = Convert.ToInt32(modNode.value);
                        break;

                    case "normal-notes":
                        timeMod.NormalNotes = Convert.ToInt32(modNode.value);
                        break;

                    case "normal-type":
                        timeMod.NormalType = modNode.value;
                        break;
                }
            }

            return timeMod;
        }

        /// <summary>
        /// Returns one Beam per beam child of the note, in document order. Type is the element
        /// text, such as begin, continue or end.
        /// </summary>
        private static List<Beam> GetBeams(NanoXMLNode noteNode)
        {
            var beamNodes = noteNode.SelectNodes("beam");

            if (beamNodes != null)
            {
                var beams = new List<Beam>();

                foreach (var beamNode in beamNodes)
                {
                    var beam = new Beam();

                    if (beamNode.attributes != null)
                        beam.Number = Convert.ToInt32(beamNode.GetAttribute("number").value);

                    beam.Type = beamNode.value;

                    beams.Add(beam);
                }

                return beams;
            }

            return null;
        }

        /// <summary>
        /// Only slur, tied and tuplet are read. For each kind the last element wins, so two slur
        /// elements leave only the second.
        /// </summary>
        private static Notations GetNotations(NanoXMLNode notationsNode)
        {
            var notations = new Notations();

            var nChildNodes = notationsNode.subNodes.Count;

            for (var i = 0; i < nChildNodes; i++)
            {
                var childNode = notationsNode.subNodes[i];

                switch (childNode.name)
                {
                    case "slur":
                        // A slur without a type attribute yields null, which replaces any slur
                        // read earlier in this element.
                        notations.Slur = GetSlurNotation(childNode);
                        break;

                    case "tied":
                        notations.Tied = GetTiedNotation(childNode);
                        break;

                    case "tuplet":
                        notations.Tuplet = GetTupletNotation(childNode);
                        break;
                }
            }

            return notations;
        }

        private static Slur GetSlurNotation(NanoXMLNode slurNode)
        {
            var attribute = slurNode.GetAttribute("type");

            if (attribute != null)
            {
                return new Slur
                {
                    Type = attribute.value
                };
            }

            return null;
        }

        private static Tied GetTiedNotation(NanoXMLNode tiedNode)
        {
            var attribute = tiedNode.GetAttribute("type");

            if (attribute != null)
            {
                return new Tied
                {
                    Type = attribute.value
                };
            }

            return null;
        }

        /// <summary>
        /// Reads the attributes in a single pass. HasBracket is true only for the exact text "yes";
        /// "no", any other text or no attribute leaves it false.
        /// </summary>
        private static Tuplet GetTupletNotation(NanoXMLNode tupletNode)
        {
            var tuplet = new Tuplet();

            var nAttributes = tupletNode.attributes.Count;

            for (var i = 0; i < nAttributes; i++)
            {
                var attribute = tupletNode.attributes[i];

                switch (attribute.name)
                {
                    case "type":
                        tuplet.Type = attribute.value;
                        break;

                    case "number":
                        tuplet.Number = Convert.ToInt32(attribute.value);
                        break;

                    case "placement":
                        tuplet.Placement = attribute.value;
                        break;

                    case "bracket":
                        tuplet.HasBracket = attribute.value == "yes";
                        break;
                }
            }

            return tuplet;
        }

        /// <summary>
        /// On the first measure the clef element, its line and its sign are required; on later
        /// measures each may be absent. Only one clef element is read.
        /// </summary>
        private static Clef GetClef(NanoXMLNode attributesNode)
        {
            var clefNode = attributesNode.SelectSingleNode("clef");

            if (clefNode == null && measureIndex == 0)
                throw new ParserClefMissingException(partId, measureIndex + 1);

            if (clefNode != null)
            {
                var clef = new Clef();

                var lineNode = clefNode.SelectSingleNode("line");

                if (lineNode == null && measureIndex == 0)
                    throw new ParserClefLineMissingException(partId, measureIndex + 1);

                if (lineNode != null)
                {
                    clef.Line = Convert.ToInt32(lineNode.value);
                }

                var signNode = clefNode.SelectSingleNode("sign");

                if (signNode == null && measureIndex == 0)
                    throw new ParserClefSignMissingException(partId, measureIndex + 1);

                if (signNode != null)
                {
                    clef.Sign = signNode.value;
                }

                var clefOctaveNode = clefNode.SelectSingleNode("clef-octave-change");

                if (clefOctaveNode != null)
                {
                    // clef-octave-change is parsed as an integer, so -1 marks a clef one octave
                    // down.
                    clef.OctaveChange = Convert.ToInt32(clefOctaveNode.value);
                }

                var attribute = clefNode.GetAttribute("number");

                if (attribute != null)
                {
                    // The number attribute is optional; without it Number keeps its default.
                    clef.Number = Convert.ToInt32(attribute.value);
                }

                return clef;
            }

            return null;
        }

        private static MeasureStyle GetMeasureStyle(NanoXMLNode attributesNode)
        {
            var measureStyleNode = attributesNode.SelectSingleNode("measure-style");

            if (measureStyleNode != null)
            {
                var style = new MeasureStyle();

                var multipleRestNode = measureStyleNode.SelectSingleNode("multiple-rest");

                if (multipleRestNode != null)
                {
                    style.MultipleRest = Convert.ToInt32(multipleRestNode.value);
                }

                return style;
            }

            return null;
        }

        /// <summary>
        /// The time element itself is optional even on the first measure, but when it appears there
        /// both beats and beat-type are required.
        /// </summary>
        private static Time GetTime(NanoXMLNode attributesNode)
        {
            var timeNode = attributesNode.SelectSingleNode("time");

            if (timeNode != null)
            {
                var time = new Time();

                var beatsNode = timeNode.SelectSingleNode("beats");

                if (beatsNode == null && measureIndex == 0)
                    throw new ParserTimeSignatureNBeatsMissingException(partId, measureIndex + 1);

                if (beatsNode != null)
                {
                    // Beats must be a plain integer, so a composite value such as "3+2" throws
                    // FormatException.
                    time.Beats = Convert.ToInt32(beatsNode.value);
                }

                var beatTypeNode = timeNode.SelectSingleNode("beat-type");

                if (beatTypeNode == null && measureIndex == 0)
                    throw new ParserTimeSignatureBeatTypeMissingException(partId, measureIndex + 1);

                if (beatTypeNode != null)
                {
                    time.BeatType = Convert.ToInt32(beatTypeNode.value);
                }

                // Normal is kept when the symbol attribute is absent or holds any value not listed
                // below.
                var symbol = TimeSymbol.Normal;

                if (timeNode.attributes != null)
                {
                    var attribute = timeNode.GetAttribute("symbol");
                    if (attribute != null)
                    {
                        switch (attribute.value)
                        {
                            case "common":
                                symbol = TimeSymbol.Common;
                                break;
                            case "single-number":
                                symbol = TimeSymbol.SingleNumber;
                                break;
                            case "cut":
                                symbol = TimeSymbol.Cut;
                                break;
                        }
                    }
                }

                time.Symbol = symbol;

                return time;
            }

            return null;
        }

        private static Work GetWork(NanoXMLNode document)
        {
            var workNode = document.SelectSingleNode("work");

            if (workNode != null)
            {
                var work = new Work();

                var workTitleNode = workNode.SelectSingleNode("work-title");

                // A work without a work-title gets an empty string rather than null.
                work.WorkTitle = workTitleNode != null ? workTitleNode.value : string.Empty;

                return work;
            }

            return null;
        }

        /// <summary>
        /// Reads one creator, one encoding and the rights text; rights becomes an empty string when
        /// absent.
        /// </summary>
        private static Identification GetIdentification(NanoXMLNode document)
        {
            var identificationNode = document.SelectSingleNode("identification");

            if (identificationNode != null)
            {
                var identification = new Identification();

                identification.Creator = GetCreator(identificationNode);
                identification.Encoding = GetEncoding(identificationNode);

                var rightsNode = identificationNode.SelectSingleNode("rights");

                identification.Rights = rightsNode != null ? rightsNode.value : string.Empty;

                return identification;
            }

            return null;
        }

        private static Creator GetCreator(NanoXMLNode identificationNode)
        {
            var creatorNode = identificationNode.SelectSingleNode("creator");

            if (creatorNode != null)
            {
                var creator = new Creator();

                // The type attribute is optional; the creator text is stored either way.
                var typeAttribute = creatorNode.GetAttribute("type");
                if (typeAttribute != null)
                {
                    creator.Type = typeAttribute.value;
                }

                creator.Value = creatorNode.value;

                return creator;
            }

            return null;
        }

        private static Encoding GetEncoding(NanoXMLNode identificationNode)
        {
            var encodingNode = identificationNode.SelectSingleNode("encoding");

            if (encodingNode != null)
            {
                var encoding = new Encoding();

                var encoderNode = encodingNode.SelectSingleNode("encoder");

                if (encoderNode != null)
                {
                    encoding.Encoder = encoderNode.value;
                }

                var softwareNode = encodingNode.SelectSingleNode("software");

                if (softwareNode != null)
                {
                    encoding.Software = softwareNode.value;
                }

                var descriptionNode = encodingNode.SelectSingleNode("encoding-description");

                if (descriptionNode != null)
                {
                    encoding.Description = descriptionNode.value;
                }

                var dateNode = encodingNode.SelectSingleNode("encoding-date");

                if (dateNode != null)
                {
                    // Text that Convert.ToDateTime cannot parse throws FormatException.
                    encoding.EncodingDate = Convert.ToDateTime(dateNode.value);
                }

                return encoding;
            }

            return null;
        }

        /// <summary>
        /// Joins the text of every child with the given name, each followed by Environment.NewLine,
        /// so children "a" and "b" give "a", newline, "b", newline. It returns "" when SelectNodes
        /// finds none.
        /// </summary>
        private static string GetInnerTextOfChildTag(NanoXMLNode parentNode, String tagName)
        {
            var childNodes = parentNode.SelectNodes(tagName);

            if (childNodes != null)
            {
                var sb = new StringBuilder();

                foreach (var node in childNodes)
                {
                    sb.AppendLine(node.value);
                }

                return sb.ToString();
            }

            return "";
        }
    }
}
