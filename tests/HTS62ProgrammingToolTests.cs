/*
 * Tests the HTS62 programming tool without a device. The areas covered are the main window, the
 * settings manager's file round trip, CSV export, print layout, the single-instance hand-off,
 * translations and the parameter repository read from the data directory. WriteHtsFile builds
 * small RB2000 settings files in a per-test temp directory, which the constructor creates and
 * Dispose removes. Fields walks the control tree so a step's displayed value can be read from a
 * form. HTS62DeviceRulesTests covers rules that need no device: discovery parsing, subnet host
 * lists, menu compatibility, trigger lists, firmware checks and byte slicing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using HTS62_Programming_Tool;
using HTS62_Programming_Tool.controls;
using HTS62_Programming_Tool.Helpers;
using HTS62_Programming_Tool.Network;
using HTS62_Programming_Tool.Print;
using ProtocolUtilities.RB2000;
using Xunit;

namespace CarePhone.Tests
{
    public class HTS62ProgrammingToolTests : IDisposable
    {
        private readonly string m_directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private static string DataDirectory { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"); } }

        public HTS62ProgrammingToolTests()
        {
            Directory.CreateDirectory(m_directory);
        }

        public void Dispose()
        {
            Directory.Delete(m_directory, true);
        }

        // a .hts file as the device and the tool write it: RB2000 frames, CMI record first
        private string WriteHtsFile(string name, string phoneNumber, string transmitter)
        {
            RB2000Formater formater = new RB2000Formater(38, true);
            formater.DefineType(1, 0, (int)RB2000DeviceDriverEnum.StepType.ST002_PhoneNumer);
            formater.Add(1, 0, phoneNumber);
            formater.DefineType(11, 0, (int)RB2000DeviceDriverEnum.StepType.ST005_BitField);
            // A bit-field value. The CSV test below expects it exported as 1 3 5, which are the
            // set bits of 21 (binary 10101) counted from one.
            formater.Add(11, 0, "21");
            formater.DefineType(90, 0, (int)RB2000DeviceDriverEnum.StepType.ST006_FufiCode);
            formater.Add(90, 0, transmitter);
            string path = Path.Combine(m_directory, name);
            File.WriteAllLines(path, formater.ToRB2000());
            return path;
        }

        private static IEnumerable<HTSProgrammingField> Fields(Control parent)
        {
            // Walks the whole control tree depth-first, so fields inside nested panels or tabs are
            // found. Each field is listed before its own descendants.
            return parent.Controls.Cast<Control>().SelectMany(c => (c is HTSProgrammingField ? new[] { (HTSProgrammingField)c } : Enumerable.Empty<HTSProgrammingField>()).Concat(Fields(c)));
        }

        private static string FieldValue(Form form, int step)
        {
            // Single throws unless exactly one field shows substep 0 of the step, so every lookup
            // also checks for duplicates.
            return Fields(form).Single(f => f.Step.m_step == step && f.Step.m_subStep == 0).Value;
        }

        [Fact]
        public void MainWindowOpensAFileAndShowsItsValues()
        {
            string file = WriteHtsFile("opened.hts", "0301234567#", "12345678");
            using (MainForm form = new MainForm())
            {
                form.LoadFile(file);

                Assert.Equal("0301234567#", FieldValue(form, 1));
                Assert.Equal("12345678", FieldValue(form, 90));
                // WriteHtsFile does not write step 30, yet its field must show 3 after loading.
                Assert.Equal("3", FieldValue(form, 30));
                Assert.EndsWith("opened.hts", form.Text);
            }
        }

        [Fact]
        public void EditedValueStaysWhenStepNumbersAreShown()
        {
            using (MainForm form = new MainForm())
            {
                // Showing the form creates its window. DoEvents lets queued messages, such as the
                // text change, run before the next step.
                form.Show();
                ComboBox value = Fields(form).Single(f => f.Step.m_step == 1 && f.Step.m_subStep == 0).Controls.OfType<ComboBox>().Single();
                value.Focus();
                value.Text = "0301111111";
                Application.DoEvents();
                ToolStripMenuItem stepNumbers = form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>())
                    .Single(m => m.Text == MainForm.GetTranslation("keyDisplayStepNumbers"));

                // The first click flips the step-number display. The value typed while the combo
                // box had focus must survive both that flip and the switch back.
                stepNumbers.PerformClick();
                Application.DoEvents();
                stepNumbers.PerformClick(); // back to the saved setting

                Assert.True(form.Visible);
                Assert.Equal("0301111111", FieldValue(form, 1));
            }
        }

        [Fact]
        public void SavedFileIsReadBack()
        {
            HTSCarephoneManager manager = new HTSCarephoneManager(new HTSCarephone(38), "2057");
            manager.OpenFile(WriteHtsFile("first.hts", "0301234567#", "12345678"));
            string saved = Path.Combine(m_directory, "saved.hts");
            manager.SaveFile(saved);

            // Reopening under a different language code must yield the same values.
            HTSCarephoneManager reopened = new HTSCarephoneManager(new HTSCarephone(38), "1031");
            reopened.OpenFile(saved);

            Assert.Equal(38, HTSSettings.GetCMIFromFile(saved));
            // The saved file must start with this fixed frame, and GetCMIFromFile must find 38 in
            // it.
            Assert.Equal("68 05 05 68 08 04 01 85 26 B8 16", File.ReadLines(saved).First());
            // Steps 20, 30 and 91 are not in the written file, so this also compares whatever the
            // manager fills in for them.
            foreach (int step in new[] { 1, 11, 20, 30, 90, 91 })
            {
                Assert.Equal(manager.GetValue(step, 0), reopened.GetValue(step, 0));
            }
            Assert.Equal("21", reopened.GetValue(11, 0));
        }

        [Fact]
        public void CsvExportHoldsEveryStepWithItsValues()
        {
            HTSCarephoneManager manager = new HTSCarephoneManager(new HTSCarephone(38), "2057");
            manager.OpenFile(WriteHtsFile("export.hts", "0301234567#", "12345678"));
            string csv = Path.Combine(m_directory, "export.csv");

            // The column list sets the header. The rows come from a StepPrintDetailList built over
            // the opened settings.
            Assert.True(CSVExport.ExportSettingsToCSV(csv, new List<string> { "Step", "Type", "Value" }, new StepPrintDetailList(manager)));

            string[] lines = File.ReadAllLines(csv);
            Assert.Equal("Step;Type;Value", lines[0]);
            // TrimEnd drops trailing empty columns. Step 1's Type column, checked next, is empty.
            Assert.Equal("11;EXP;1 3 5", lines.Single(l => l.StartsWith("11;")).TrimEnd(';'));
            Assert.Equal("1;;0301234567#", lines.Single(l => l.StartsWith("1;")).TrimEnd(';'));
            Assert.Equal("30;LIST;3", lines.Single(l => l.StartsWith("30;")).TrimEnd(';'));
            // The list value 3 of step 30 is printed as its label, Medium.
            Assert.Equal(new[] { "Medium" }, new StepPrintDetailList(manager).Steps.Single(s => s.Number == 30).ValuesToStringArray());
            // The header plus one line per exported step gives 15 lines in all.
            Assert.Equal(15, lines.Length);
        }

        [Fact]
        public void PrintedRowsStayAboveTheFooter()
        {
            StepPrintDetailList list = new StepPrintDetailList(new HTSCarephoneManager(new HTSCarephone(38), "2057"));
            // Replaced by 40 long rows so that every tested page size overflows.
            list.Steps.Clear();
            for (int number = 1; number <= 40; number++)
            {
                StepPrintDetail step = new StepPrintDetail { Number = number, Label = "Step" };
                step.Values[0] = new StepPrintDetailValue { Value = string.Join(" ", Enumerable.Repeat("one two three four five six seven eight", 4)) };
                list.Steps.Add(step);
            }
            // doc_PrintPage is private, so it is invoked through reflection with a fresh
            // PrintPageEventArgs for each height.
            MethodInfo printPage = typeof(SettingsPrint).GetMethod("doc_PrintPage", BindingFlags.NonPublic | BindingFlags.Instance);

            // Heights 400 to 456 in steps of 4 give fifteen page sizes, each moving the bottom
            // margin and so the last row's position.
            for (int height = 400; height < 460; height += 4)
            {
                using (Bitmap page = new Bitmap(500, height))
                using (Graphics g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    // The bottom margin is the height minus 35. For height 400 it is 365, and the
                    // band checked below runs from y 328 to 331.
                    Rectangle margins = new Rectangle(35, 35, 430, height - 70);
                    SettingsPrint print = new SettingsPrint(list, new PrinterSettings(), "print.hts", new[] { "Step", "Value" }, new Dictionary<string, string>());
                    printPage.Invoke(print, new object[] { null, new PrintPageEventArgs(g, margins, new Rectangle(0, 0, 500, height), new PageSettings()) });

                    // nothing between the last row's limit and the footer
                    for (int y = margins.Bottom - 37; y < margins.Bottom - 33; y++)
                    {
                        Assert.All(Enumerable.Range(0, 500), x => Assert.Equal(Color.White.ToArgb(), page.GetPixel(x, y).ToArgb()));
                    }
                }
            }
        }

        [Fact]
        public void SecondStartHandsItsFileToTheRunningWindow()
        {
            string first = WriteHtsFile("first.hts", "01", "111111");
            string second = WriteHtsFile("second.hts", "02", "222222");
            // Run blocks while the window is open, so it gets its own thread, which must be STA
            // for Windows Forms.
            SingleInstanceController running = new SingleInstanceController();
            Thread ui = new Thread(() => running.Run(new[] { first }));
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            try
            {
                // The form lives on the ui thread, so every later access goes through Invoke.
                Form form = running.GetType().GetProperty("MainForm").GetValue(running) as Form;
                // Waits for the window to exist and be visible, because Invoke needs a created
                // handle.
                SpinWait.SpinUntil(() => form.IsHandleCreated && form.Visible, 20000);
                Assert.Equal("01", (string)form.Invoke(new Func<string>(() => FieldValue(form, 1))));

                // A second controller is expected to pass second.hts to the running window, so
                // this Run returns without keeping a window of its own.
                new SingleInstanceController().Run(new[] { second });

                // The hand-off is asynchronous, so the title is polled for up to 20 seconds.
                Assert.True(SpinWait.SpinUntil(() => ((string)form.Invoke(new Func<string>(() => form.Text))).EndsWith("second.hts"), 20000));
                Assert.Equal("02", (string)form.Invoke(new Func<string>(() => FieldValue(form, 1))));
                // Closing the form lets the first Run return, so the ui thread ends and the Join
                // in finally succeeds.
                form.Invoke(new MethodInvoker(form.Close));
            }
            finally
            {
                Assert.True(ui.Join(20000));
            }
        }

        [Fact]
        public void TranslationOfAKeyOrEmpty()
        {
            Assert.Equal("Device busy", MainForm.GetTranslation("DeviceBusy"));
            // An unknown key yields an empty string, not an exception or the key itself.
            Assert.Equal(string.Empty, MainForm.GetTranslation("NoSuchKey"));
        }

        [Fact]
        public void ParametersFallBackToEnglish()
        {
            HTSRepository french = new HTSRepository(new HTSCarephone(38), "1036");
            HTSRepository german = new HTSRepository(new HTSCarephone(38), "1031");

            // 1036 is not among the available languages, English 2057 and German 1031, so the
            // French repository shows English labels.
            Assert.Equal(new[] { 2057, 1031 }, french.GetAvailableLanguages());
            Assert.Equal("Speaker volume", french.GetSteps().Single(s => s.m_step == 30).m_label);
            Assert.Equal("Lautstärke", german.GetSteps().Single(s => s.m_step == 30).m_label);
            // GetTabs is keyed by tab number; key 3 holds the German name.
            Assert.Equal("Funksender", german.GetTabs()[3]);
        }

        [Fact]
        public void TabsFollowTheDatabaseOrderBeforeCmi32AndStepsTheirPosition()
        {
            // The files go into the shared data directory so that CMI 12 has definitions. The
            // finally block deletes them so no later test sees them.
            string tabs = Path.Combine(DataDirectory, "CMI12 tabs.dat");
            string steps = Path.Combine(DataDirectory, "CMI12.dat");
            // Seven tabs, each line holding number, name and language separated by semicolons.
            File.WriteAllLines(tabs, Enumerable.Range(1, 7).Select(i => i + ";Tab " + i + ";2057"));
            File.WriteAllLines(steps, new[] { "5;0;;1;;Five;1;2;NULL;2057;", "4;0;;1;;Four;1;1;NULL;2057;", "6;0;;1;;Six;1;1;NULL;2057;" });
            try
            {
                HTSRepository repository = new HTSRepository(new HTSCarephone(12), "2057");
                // The expected order 1, 4, 2, 5, 7, 3, 6 differs from the numeric order the file
                // lists, while CMI 38 gives 1, 2, 3.
                Assert.Equal(new[] { 1, 4, 2, 5, 7, 3, 6 }, repository.GetTabs().Keys);
                // Steps of tab 1 are expected as 6, 4, 5 rather than in file order 5, 4, 6. Five,
                // the only step with 2 in its eighth field, comes last.
                Assert.Equal(new[] { 6, 4, 5 }, repository.GetStepsForTab(1).Select(s => s.m_step));
                Assert.Equal(new[] { 1, 2, 3 }, new HTSRepository(new HTSCarephone(38), "2057").GetTabs().Keys);
            }
            finally
            {
                File.Delete(tabs);
                File.Delete(steps);
            }
        }

        [Fact]
        public void DuplicatedWirelessTransmittersAreFound()
        {
            HTSRepository repository = new HTSRepository(new HTSCarephone(38), "2057");
            Func<int, StepSubStepDefinition> step = n => repository.GetSteps().Single(s => s.m_step == n);
            HTSSettings settings = new HTSSettings();
            settings.AddValue(step(1), "123456");
            settings.AddValue(step(90), "123456");
            settings.AddValue(step(91), "");
            settings.AddValue(step(92), "");
            // Step 1 sharing 123456 with step 90 and the empty steps 91 and 92 are not duplicates,
            // and the result is null rather than an empty map.
            Assert.Null(settings.IsDuplicatedWirelessTransmitters());

            settings.AddValue(step(130), "123456");
            // Once step 130 also holds 123456, steps 90 and 130 are both keys of the result.
            Assert.Equal(new[] { 90, 130 }, settings.IsDuplicatedWirelessTransmitters().Keys.Select(s => s.m_step).OrderBy(n => n));
        }
    }
}

namespace CarePhone.Tests
{
    public class HTS62DeviceRulesTests
    {
        [Fact]
        public void ConnectionFailsWhereNoDeviceListens()
        {
            using (TCPController tcp = new TCPController())
            {
                ManualResetEvent failed = new ManualResetEvent(false);
                tcp.OnConnectionFailed += address => failed.Set();
                // Nothing listens at this target, so OnConnectionFailed must fire within ten
                // seconds and IsConnected must stay false.
                tcp.Connect("127.0.0.1", 1, false);
                Assert.True(failed.WaitOne(10000));
                Assert.False(tcp.IsConnected);
            }
        }

        [Fact]
        public void DiscoveryAnswersAreReadWithEitherSeparator()
        {
            IPEndPoint from = new IPEndPoint(IPAddress.Loopback, 10025);
            // The literal is split after each \x1E because C#'s \x escape takes up to four hex
            // digits and would swallow the following 05, 26 or 2. The fields are RDISC0, name,
            // serial, CMI and firmware.
            IPDeviceInfo info = new IPDeviceInfo("RDISC0\x1EHTS62\x1E" + "05A1B2C3D4E5\x1E" + "26\x1E" + "2.1.5.123", from);
            Assert.Equal("05-A1B2-C3D4-E5", info.Serial);
            Assert.Equal("2.1.5.123", info.FWVersion);
            IPDeviceInfo dashed = new IPDeviceInfo("RDISC0-HTS62-05A1B2C3D4E5-26-2.1.5.123", from);
            Assert.Equal("HTS62", dashed.DeviceName);
            Assert.Equal("26", dashed.CMI);
            // A message with only three fields is rejected with an Exception.
            Assert.Throws<Exception>(() => new IPDeviceInfo("RDISC0\x1EHTS62\x1E" + "26", from));
            Assert.Equal("A1B2C3", HTS62_Programming_Tool.Helper.SerialNumberHelper.Format("A1-B2C3"));
        }

        [Fact]
        public void EveryHostOfAWideSubnetIsListed()
        {
            IPTool.NetworkInfo network = new IPTool.NetworkInfo { Address = IPAddress.Parse("10.1.2.3"), Mask = IPAddress.Parse("255.255.0.0") };
            IPAddress[] hosts = network.GetAllNetworkAddress();

            Assert.Equal(65534, hosts.Length);
            // Index 51206 is offset 51207 from 10.1.0.0. Since 51207 is 200 × 256 + 7, the address
            // is 10.1.200.7.
            Assert.Equal(new[] { "10.1.0.1", "10.1.200.7", "10.1.255.254" }, new[] { hosts[0], hosts[51206], hosts[65533] }.Select(h => h.ToString()));
        }

        [Fact]
        public void MenuItemsFollowTheDeviceType()
        {
            Assert.True(CapabilitiesHelper.IsCompatible(CapabilitiesHelper.DeviceTypeEnum.TA70, CapabilitiesHelper.ItemMenuEnum.ReadParameters));
            Assert.False(CapabilitiesHelper.IsCompatible(CapabilitiesHelper.DeviceTypeEnum.TA70, CapabilitiesHelper.ItemMenuEnum.AlarmTestMode));
            Assert.True(CapabilitiesHelper.IsCompatible(CapabilitiesHelper.DeviceTypeEnum.TA72, CapabilitiesHelper.ItemMenuEnum.AlarmTestMode));
            Assert.False(CapabilitiesHelper.IsCompatible(CapabilitiesHelper.DeviceTypeEnum.TA72, CapabilitiesHelper.ItemMenuEnum.GSMSignalLevelTest));
            Assert.True(CapabilitiesHelper.IsCompatible(CapabilitiesHelper.DeviceTypeEnum.TA74GSM, CapabilitiesHelper.ItemMenuEnum.GSMSignalLevelTest));
            Assert.False(CapabilitiesHelper.IsCompatible(CapabilitiesHelper.DeviceTypeEnum.UNDEFINED, CapabilitiesHelper.ItemMenuEnum.ReadParameters));
        }

        [Fact]
        public void TwoButtonCarephonesGetTheShorterTriggerList()
        {
            // Builds a TriggerForm for one device description and returns how many entries its
            // only combo box offers. The form is disposed before returning.
            int count(CarephoneRepository.DevInfo info)
            {
                using (TriggerForm form = new TriggerForm(null, info))
                {
                    return ((System.Collections.IList)Fields<ComboBox>(form).Single().DataSource).Count;
                }
            }
            int all = Enum.GetValues(typeof(ForceTriggerCommand.Triggers)).Length;
            Assert.Equal(all, count(CarephoneRepository.GetDeviceInfo(38)));
            Assert.True(count(CarephoneRepository.GetDeviceInfo(32)) < all);
            // For CMI 35 the list is expected to be empty.
            Assert.Equal(0, count(CarephoneRepository.GetDeviceInfo(35)));
        }

        private static IEnumerable<T> Fields<T>(Control parent) where T : Control
        {
            return parent.Controls.Cast<Control>().SelectMany(c => (c is T ? new[] { (T)c } : Enumerable.Empty<T>()).Concat(Fields<T>(c)));
        }

        [Fact]
        public void FirmwareFileChecks()
        {
            string file = Path.GetTempFileName();
            try
            {
                byte[] body = Enumerable.Range(0, 64).Select(i => (byte)i).ToArray();
                // The file is the 64-byte body followed by the CRC of that body, written as four
                // BitConverter bytes.
                File.WriteAllBytes(file, body.Concat(BitConverter.GetBytes(CRC32.GetCrc32(body))).ToArray());
                Assert.True(CRC32.IsCrcValid(file));
                body[10] ^= 0xFF;
                // The stored CRC is computed over the body with byte 10 flipped back, i.e. over
                // the original body. The file carries the changed body, so the check must fail.
                File.WriteAllBytes(file, body.Concat(BitConverter.GetBytes(CRC32.GetCrc32(body.Select((b, i) => i == 10 ? (byte)(b ^ 0xFF) : b).ToArray()))).ToArray());
                Assert.False(CRC32.IsCrcValid(file));
            }
            finally
            {
                File.Delete(file);
            }

            HTSVersion device = new HTSVersion { Firmware = "2.1.5.123" };
            // A matching first part counts as the same family despite different later parts. A
            // different first part or an empty firmware string does not.
            Assert.True(new HTSVersion { Firmware = "2.3.0.7" }.IsSameFirmwareFamily(device));
            Assert.False(new HTSVersion { Firmware = "3.1.5.123" }.IsSameFirmwareFamily(device));
            Assert.False(new HTSVersion { Firmware = "" }.IsSameFirmwareFamily(device));
        }

        [Fact]
        public void SlicesOfAnUnevenLength()
        {
            byte[] data = Enumerable.Range(1, 2500).Select(i => (byte)i).ToArray();

            // 2500 = 1024 + 1024 + 452, so the unpadded split ends with a 452-byte slice and
            // rejoins to the original data.
            Assert.Equal(new[] { 1024, 1024, 452 }, data.Slices(1024, false).Select(s => s.Length));
            Assert.Equal(data, data.Slices(1024, false).SelectMany(s => s).ToArray());
            Assert.Equal(new[] { 1024, 1024, 1024 }, data.Slices(1024, true).Select(s => s.Length));
            // With padding, the last slice is filled up to 1024. Index 452 is its first added byte
            // and must be 0.
            Assert.Equal(0, data.Slices(1024, true).Last()[452]);
        }
    }
}
