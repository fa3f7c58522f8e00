/*
 * Console walk-through of ProtocolUtilities. One table of steps is written as RB2000 frames and as
 * RB2000 XML, then parsed back. A phone number is checked and formatted, an RB2000 event is mapped
 * to an event code, a BS8521 XML round trip is made, and a Telralix IP message is parsed.
 * Formatters and parsers get DefineType for a step before Add or Parse, so each side registers the
 * types from the shared Steps table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtocolUtilities.BS8521;
using ProtocolUtilities.common;
using ProtocolUtilities.RB2000;
using ProtocolUtilities.Telralix680;
using Type = ProtocolUtilities.RB2000.RB2000DeviceDriverEnum.StepType;

namespace ProtocolUtilitiesExample
{
    // What a caller of ProtocolUtilities does, on values made here.
    static class Program
    {
        /// <summary>
        /// The same CMI is given to the frame formatter and the frame parser, while GetCMI reads it
        /// back out of the frames themselves.
        /// </summary>
        const byte CMI = 38;

        // step, sub-step, type and value of a few carephone parameters
        static readonly object[][] Steps =
        {
            new object[] { 1, 0, Type.ST002_PhoneNumer, "0301234567#" },
            new object[] { 2, 0, Type.ST002_PhoneNumer, "" },
            new object[] { 10, 0, Type.ST004_BCD, "15" },
            new object[] { 11, 0, Type.ST005_BitField, "21" },
            new object[] { 20, 0, Type.ST006_FufiCode, "1234" },
            new object[] { 30, 0, Type.ST001_General, "3" },
            new object[] { 90, 0, Type.ST007_6DigitsDeviceNumber, "123456" },
        };

        static void Main()
        {
            // RB2000 frames, as the HTS62 tool writes .hts files and the device's settings
            RB2000Formater formater = new RB2000Formater(CMI, true);
            foreach (object[] s in Steps)
            {
                formater.DefineType((int)s[0], (int)s[1], (int)(Type)s[2]);
                formater.Add((int)s[0], (int)s[1], (string)s[3]);
            }
            string[] frames = formater.ToRB2000();
            Console.WriteLine("RB2000 frames:");
            foreach (string frame in frames) Console.WriteLine("  " + frame);

            Console.WriteLine("CMI read back: " + RB2000Parser.GetCMI(frames.ToList()));
            RB2000Parser parser = new RB2000Parser(CMI);
            foreach (object[] s in Steps) parser.DefineType((int)s[0], (int)s[1], (int)(Type)s[2]);
            parser.Parse(frames, true, true);
            Print("values read back", parser.GetValues());

            // RB2000 XML and the PIN code datagram
            RB2000Formater xmlFormater = new RB2000Formater(true);
            // xmlParser receives no matching call; it is built only with the true flag.
            xmlFormater.UseShortConfig(); // the parser detects the layout
            foreach (object[] s in Steps)
            {
                xmlFormater.DefineType((int)s[0], (int)s[1], (int)(Type)s[2]);
                xmlFormater.Add((int)s[0], (int)s[1], (string)s[3]);
            }
            // Only element 0 of the returned array is used as the XML text.
            string xml = xmlFormater.ToRB2000()[0];
            Console.WriteLine("RB2000 XML:\n" + xml);
            RB2000Parser xmlParser = new RB2000Parser(true);
            foreach (object[] s in Steps) xmlParser.DefineType((int)s[0], (int)s[1], (int)(Type)s[2]);
            xmlParser.Parse(new[] { xml }, true, true);
            Print("XML values read back", xmlParser.GetValues());
            // The PIN datagram comes from the frame formatter built with CMI, not from
            // xmlFormater.
            Console.WriteLine("PIN code datagram for 1234: " + formater.CreatePinCodeDatagram("1234"));

            // one value checked and formatted, one RB2000 event mapped to an event code
            foreach (string phone in new[] { "0301234567#", "03012X4567" })
            {
                // IsValid and Format are static and take the step type, so no formatter or parser
                // is needed.
                Console.WriteLine("phone number '{0}': valid {1}, formatted '{2}'", phone, RB2000Data.IsValid(phone, Type.ST002_PhoneNumer), RB2000Data.Format(phone, Type.ST002_PhoneNumer));
            }
            bool withSL;
            // Arguments are evaluated left to right, so ConvertToSEC has filled withSL before
            // withSL is passed as the next argument.
            Console.WriteLine("RB2000 event 0x01 address 0x00: {0} (speak & listen {1})", RB2000AlarmMapping.ConvertToSEC(0x01, 0x00, 0x00, out withSL), withSL);

            // BS8521
            BS8521Formater bsFormater = new BS8521Formater();
            // The BS8521 formatter uses its own step-type enum, not the RB2000 one.
            bsFormater.DefineType(1, 0, (int)BS8521DeviceDriverEnum.StepType.ST001_PhoneNumber);
            bsFormater.DefineType(5, 0, (int)BS8521DeviceDriverEnum.StepType.ST005_PinCode);
            bsFormater.DefineType(6, 0, (int)BS8521DeviceDriverEnum.StepType.ST006_Bool);
            bsFormater.Add(1, 0, "+49 30 1234567");
            bsFormater.Add(5, 0, "12");
            bsFormater.Add(6, 0, "1");
            string bsXml = bsFormater.ToXML();
            Console.WriteLine("BS8521 XML:\n" + bsXml);
            BS8521Parser bsParser = new BS8521Parser();
            foreach (int step in new[] { 1, 5, 6 }) bsParser.DefineType(step, 0, (int)Type.ST001_General);
            bsParser.ParseXML(bsXml);
            Print("BS8521 values read back", bsParser.GetValues());

            // a Telralix IP message
            string message = "<Body&><trx>002711000021251<\\trx><sim>+491701234567<\\sim><bts>11210b735<\\bts><imei>353913070003473<\\imei><sw>2.8.7<\\sw><volt>0415<\\volt>"
                + "<&1>110001<\\&1><lat>5143.28N<\\lat><lon>00651.64E<\\lon><time>240101120000<\\time><sat>7<\\sat><spe>3.5<\\spe>"
                + "<&2>110401<\\&2><lat>5143.30N<\\lat><lon>00651.70E<\\lon><time>240101121500<\\time><sat>9<\\sat><\\Body&>";
            TelralixIPParser telralix = new TelralixIPParser();
            Console.WriteLine("Telralix message parsed: " + telralix.ParseIPMessage(message));
            // Read only after ParseIPMessage has run on this parser instance.
            TelralixIPMessage ip = telralix.GetTelralixIPMessage();
            Console.WriteLine("  device {0}, SIM {1}, cell {2}, IMEI {3}, software {4}, battery {5}", ip.DeviceID, ip.SimPhone, ip.GSMCellId, ip.IMEI, ip.SWVersion, ip.BatteryLevel);
            foreach (TelralixAlarm alarm in ip.Alarms) Console.WriteLine("  alarm {0} ({1}) at {2} {3}", alarm.EventCode, alarm, alarm.gpsData.Latitude, alarm.gpsData.Longitude);
            // Picks among the GPS blocks of the alarms parsed above.
            GPSData gps = ip.GetMostRecentGPSData();
            // {2:u} is the universal sortable date/time pattern.
            Console.WriteLine("  most recent GPS data: {0} {1} at {2:u}, {3} satellites", gps.Latitude, gps.Longitude, gps.Time, gps.Sat);
        }

        static void Print(string title, SortedList<StepSubStepPair, string> values)
        {
            Console.WriteLine(title + ":");
            // Entries come out in the SortedList's key order; step 1 sub-step 0 prints as 01.00.
            foreach (KeyValuePair<StepSubStepPair, string> v in values) Console.WriteLine("  step {0:00}.{1:00} = '{2}'", v.Key.Step, v.Key.SubStep, v.Value);
        }
    }
}
