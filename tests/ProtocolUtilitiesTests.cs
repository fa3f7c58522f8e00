/*
 * Exercises the protocol utilities by round-tripping configuration steps through the RB2000
 * formatter and parser in both frame and XML layouts. It also checks value validation, step
 * ordering, event mapping, BS8521 XML and Telralix message parsing. One shared table of steps,
 * types and values drives both Format and Parse, so each round-trip test compares the parser's
 * output with that same table. Types are defined on a formatter or parser before any value is
 * added or parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtocolUtilities.BS8521;
using ProtocolUtilities.common;
using ProtocolUtilities.RB2000;
using ProtocolUtilities.Telralix680;
using RALVONOCore;
using Xunit;
using StepType = ProtocolUtilities.RB2000.RB2000DeviceDriverEnum.StepType;

namespace CarePhone.Tests
{
    public class ProtocolUtilitiesTests
    {
        /// <summary>
        /// Each entry holds a step number, a step type and a raw value, and every entry uses
        /// substep 0. The expected dictionaries are built from this table, so a new row extends
        /// both the written data and the expected data.
        /// </summary>
        private static readonly Tuple<int, StepType, string>[] Steps =
        {
            Tuple.Create(1, StepType.ST002_PhoneNumer, "0301234567#"),
            Tuple.Create(10, StepType.ST004_BCD, "15"),
            Tuple.Create(11, StepType.ST005_BitField, "21"),
            Tuple.Create(90, StepType.ST007_6DigitsDeviceNumber, "123456"),
        };

        private static string[] Format(RB2000Formater formater)
        {
            foreach (var step in Steps)
            {
                // DefineType runs before Add for each step, so the formatter already knows the
                // step's type when the value arrives.
                formater.DefineType(step.Item1, 0, (int)step.Item2);
                formater.Add(step.Item1, 0, step.Item3);
            }
            // The XML tests call Single on this result, so that layout must produce exactly one
            // string, while the frame layout may produce several.
            return formater.ToRB2000();
        }

        private static Dictionary<int, string> Parse(RB2000Parser parser, string[] frames)
        {
            // The parser gets the same type definitions as the formatter, so values are read back
            // with the types they were written with.
            foreach (var step in Steps) parser.DefineType(step.Item1, 0, (int)step.Item2);
            parser.Parse(frames, true, true);
            // Keys collapse to the step number alone. A step that appeared with two substeps would
            // make ToDictionary throw, which the table avoids by using only substep 0.
            return parser.GetValues().ToDictionary(v => v.Key.Step, v => v.Value);
        }

        [Fact]
        public void RB2000FramesCarryTheCMIAndTheValues()
        {
            // The value 38 given here is what GetCMI reads back from the frames and what the
            // parser below is built with.
            string[] frames = Format(new RB2000Formater(38, true));

            // Only the first frame is pinned byte for byte; the other frames are checked for
            // validity and by the round-trip.
            Assert.Equal("68 05 05 68 08 04 01 85 26 B8 16", frames[0]);
            Assert.All(frames, frame => Assert.True(RB2000Parser.IsValidRB2000Frame(frame), frame));
            Assert.Equal(38, RB2000Parser.GetCMI(frames.ToList()));
            Assert.Equal(Steps.ToDictionary(s => s.Item1, s => s.Item3), Parse(new RB2000Parser(38), frames));
        }

        [Fact]
        public void RB2000XmlIsReadBackInTheLayoutItWasWritten()
        {
            RB2000Formater formater = new RB2000Formater(true);
            // With this constructor and UseShortConfig, ToRB2000 returns one XML string, as the
            // Single call requires.
            formater.UseShortConfig();
            string xml = Format(formater).Single();

            // Each address is the step and then the substep, two digits each: step 11, substep 0
            // gives "1100" and step 1 gives "0100". Values appear in their formatted form, so the
            // # in the phone number becomes E.
            Assert.Contains("<v a=\"1100\">135</v>", xml);
            Assert.Contains("<v a=\"0100\">0301234567E</v>", xml);
            // A parser built with true reads the XML and returns the original raw values, undoing
            // the formatting.
            Assert.Equal(Steps.ToDictionary(s => s.Item1, s => s.Item3), Parse(new RB2000Parser(true), new[] { xml }));
        }

        [Fact]
        public void PinCodeDatagramIsAValidFrame()
        {
            string datagram = new RB2000Formater(38, true).CreatePinCodeDatagram("1234");
            Assert.True(RB2000Parser.IsValidRB2000Frame(datagram));
            Assert.Equal("68 08 08 68 08 04 04 70 00 00 21 43 E4 16", datagram);
        }

        [Fact]
        public void ValuesAreCheckedAndFormattedByType()
        {
            Assert.True(RB2000Data.IsValid("0301234567#", StepType.ST002_PhoneNumer));
            Assert.False(RB2000Data.IsValid("03012X4567", StepType.ST002_PhoneNumer));
            Assert.Equal("0301234567E", RB2000Data.Format("0301234567#", StepType.ST002_PhoneNumer));
            Assert.Equal("135", RB2000Data.Format("21", StepType.ST005_BitField));
            // These are edge cases for bit fields: zero and empty input both give "A", and an
            // all-nines input is pinned to the output shown.
            Assert.Equal("A", RB2000Data.Format("0", StepType.ST005_BitField));
            // every value that passes the check is formatted
            Assert.Equal("A", RB2000Data.Format("", StepType.ST005_BitField));
            Assert.Equal("1234567890", RB2000Data.Format("9999999999", StepType.ST005_BitField));
            Assert.True(RB2000Data.IsValid("A", StepType.ST006_FufiCode));
            Assert.Equal("A", RB2000Data.Format("A", StepType.ST006_FufiCode));
            // A value of 40000 for the limited five-digit type passes through unchanged.
            Assert.Equal("40000", RB2000Data.Format("40000", StepType.ST014_FufiCode5DigitsLimited));
        }

        [Fact]
        public void FufiOffOfStep4LeavesStep40AsItIs()
        {
            RB2000Formater formater = new RB2000Formater(true);
            formater.UseShortConfig();
            // The comparer orders keys by step * 100 + substep. Step 4 substep 1 becomes 401 and
            // step 40 substep 0 becomes 4000, so the keys stay unique and in numeric order, unlike
            // the device order used later.
            SortedList<StepSubStepPair, string> values = new SortedList<StepSubStepPair, string>(Comparer<StepSubStepPair>.Create((a, b) => (a.Step * 100 + a.SubStep).CompareTo(b.Step * 100 + b.SubStep)));
            foreach (int step in new[] { 4, 40 })
            {
                formater.DefineType(step, 0, (int)StepType.ST011_HTS5xAndHTS3100xxBCDFormat);
                formater.DefineType(step, 1, (int)StepType.ST001_General);
                // Step 4 gets "99" and step 40 gets "12", and both get "5" in substep 1.
                values.Add(new StepSubStepPair(step, 0), step == 4 ? "99" : "12");
                values.Add(new StepSubStepPair(step, 1), "5");
            }
            formater.SetValues(values);

            string xml = formater.ToRB2000().Single();

            // Step 4's substep 1 is written as 0 instead of its value 5, while step 40's substep 1
            // keeps 5. The test name calls step 4's value off.
            Assert.Contains("<v a=\"0401\">0</v>", xml);
            Assert.Contains("<v a=\"4001\">5</v>", xml);
        }

        [Fact]
        public void RB2000EventsAreMappedToEventCodes()
        {
            bool withSL;
            // The bytes 0x01, 0x00, 0x00 map to a general emergency code and set withSL to true.
            Assert.Equal(E_SYSTEM_EVENT_CODE.SEC_EMERGENCY_GENERAL, RB2000AlarmMapping.ConvertToSEC(0x01, 0x00, 0x00, out withSL));
            Assert.True(withSL);
        }

        [Fact]
        public void BS8521XmlIsReadBack()
        {
            BS8521Formater formater = new BS8521Formater();
            formater.DefineType(1, 0, (int)BS8521DeviceDriverEnum.StepType.ST001_PhoneNumber);
            formater.DefineType(5, 0, (int)BS8521DeviceDriverEnum.StepType.ST005_PinCode);
            formater.Add(1, 0, "+49 30 1234567");
            formater.Add(5, 0, "12");
            BS8521Parser parser = new BS8521Parser();
            // The parser defines both steps with the general type. It still returns the phone
            // number without the plus and spaces, and the two-digit pin padded to "0012".
            parser.DefineType(1, 0, (int)StepType.ST001_General);
            parser.DefineType(5, 0, (int)StepType.ST001_General);

            parser.ParseXML(formater.ToXML());

            Assert.Equal(new[] { "49301234567", "0012" }, parser.GetValues().Values);
        }

        [Fact]
        public void TelralixMessageGivesItsFieldsAlarmsAndLatestPosition()
        {
            TelralixIPParser parser = new TelralixIPParser();
            // Each field is written as a tag and its value followed by a backslash closing tag.
            // The numbered blocks each hold an alarm code followed by a position and a time.
            Assert.True(parser.ParseIPMessage("<Body&><trx>0027110<\\trx><imei>353913070003473<\\imei><volt>0415<\\volt>"
                + "<&1>110001<\\&1><lat>5143.28N<\\lat><time>240101120000<\\time>"
                + "<&2>310601<\\&2><lat>5143.30N<\\lat><time>240101121500<\\time><\\Body&>"));

            TelralixIPMessage message = parser.GetTelralixIPMessage();
            Assert.Equal("0027110", message.DeviceID);
            Assert.Equal("353913070003473", message.IMEI);
            // The leading zero of the volt field is dropped.
            Assert.Equal("415", message.BatteryLevel);
            Assert.Equal(new[] { "Alert button", "Zone Alarm In" }, message.Alarms.Select(a => a.ToString()));
            // The position comes from the block whose time value is later.
            Assert.Equal("5143.30N", message.GetMostRecentGPSData().Latitude);
        }

        [Fact]
        public void BadFramesAreRefused()
        {
            RB2000Parser parser = new RB2000Parser(38);
            // This is the valid frame from the round-trip test with one byte changed, so it is
            // refused.
            Assert.Throws<IncorrectRB2000FormatException>(() => parser.Parse(new[] { "68 05 05 68 08 04 01 85 26 B9 16" }, true, true));
            // An otherwise valid frame is refused when the parser's CMI, 12, differs from the one
            // the frame carries, 38.
            Assert.Throws<IncorrectRB2000FormatException>(() => new RB2000Parser(12).Parse(new[] { "68 05 05 68 08 04 01 85 26 B8 16" }, true, true));
            Assert.False(RB2000Parser.IsValidRB2000Frame("68 05 05 68 08 04 01 85 XX B8 16"));
            // When no listed frame is valid, GetCMI returns 9 here.
            Assert.Equal(9, RB2000Parser.GetCMI(new List<string> { "68 05 05 68 08 04 01 85 26 B9 16", "no frame" }));
        }

        [Fact]
        public void StepsAreOrderedAsTheDeviceExpects()
        {
            SortedList<StepSubStepPair, string> steps = new SortedList<StepSubStepPair, string>(new StepSubStepPairComparer<StepSubStepPair>());
            foreach (int step in new[] { 90, 10, 20, 19, 99, 100, 11 }) steps.Add(new StepSubStepPair(step, 0), "");
            steps.Add(new StepSubStepPair(10, 1), "");

            // The order is not numeric: 11 and 19 precede 10, a substep follows its own step, 90
            // comes after 99, and 100 comes last.
            Assert.Equal(new[] { "11-0", "19-0", "10-0", "10-1", "20-0", "99-0", "90-0", "100-0" }, steps.Keys.Select(k => k.ToString()));
        }

        [Fact]
        public void MalformedTelralixMessageIsRefused()
        {
            // A message without the closing body tag returns false, but a stray > inside an
            // otherwise closed body throws.
            Assert.False(new TelralixIPParser().ParseIPMessage("<Body&><trx>0027110<\\trx>"));
            Assert.Throws<Exception>(() => new TelralixIPParser().ParseIPMessage("<Body&><trx>0027110<\\trx>><\\Body&>"));
        }
    }
}
