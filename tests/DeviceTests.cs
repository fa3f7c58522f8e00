/*
 * Drives the programming tool's TCP commands against an HTSDevice listening on the loopback
 * address, then checks both the parsed replies and what the device logged or stored. DeviceFixture
 * starts one HTSDevice per test class and seeds it with an RB2000 settings file. Each DeviceTests
 * instance resets the serial, the busy flag and the settings to that seed, opens its own
 * TCPController connection and a private temp directory, and disposes both afterwards. Synchronous
 * commands go through Execute. Uploads go through Upload, which blocks until the command raises
 * its success or error event.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using HTS62_Programming_Tool;
using HTS62_Programming_Tool.Helpers;
using HTS62_Programming_Tool.HTSCommands.Exceptions;
using HTS62_Programming_Tool.Network;
using HTSDeviceStandIn;
using ProtocolUtilities.RB2000;
using Xunit;

namespace CarePhone.Tests
{
    // the device stand-in on 127.0.0.1, shared by the tests of its class
    public class DeviceFixture : IDisposable
    {
        /// <summary>
        /// Shared by all tests of the class. The tests change its Serial, Busy, RFCode and
        /// settings, so each test's constructor puts them back.
        /// </summary>
        public readonly HTSDevice Device = new HTSDevice();
        /// <summary>
        /// Only step 1 is set here. It seeds the device and is the expected state after a factory
        /// reset.
        /// </summary>
        public readonly string[] FactorySettings;

        public DeviceFixture()
        {
            RB2000Formater formater = new RB2000Formater(38, true);
            formater.DefineType(1, 0, (int)RB2000DeviceDriverEnum.StepType.ST002_PhoneNumer);
            formater.Add(1, 0, "0301234567");
            FactorySettings = formater.ToRB2000();
            Device.Seed(FactorySettings);
            Device.Start(IPAddress.Loopback);
        }

        public void Dispose()
        {
            Device.Stop();
        }
    }

    public class DeviceTests : IClassFixture<DeviceFixture>, IDisposable
    {
        private readonly HTSDevice m_device;
        private readonly DeviceFixture m_fixture;
        private readonly TCPController m_tcp = new TCPController();
        private readonly string m_directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public DeviceTests(DeviceFixture fixture)
        {
            m_fixture = fixture;
            m_device = fixture.Device;
            m_device.Serial = "02A1B2C3D4E5";
            m_device.Busy = false;
            // Reseeding undoes any settings an earlier test wrote, so the tests don't depend on
            // run order.
            m_device.Seed(fixture.FactorySettings);
            Directory.CreateDirectory(m_directory);

            // Connect reports success through OnConnectionEstablished, so the constructor waits up
            // to five seconds on that event before any test sends a command.
            ManualResetEvent connected = new ManualResetEvent(false);
            m_tcp.OnConnectionEstablished += address => connected.Set();
            m_tcp.Connect("127.0.0.1", 5, false);
            Assert.True(connected.WaitOne(5000));
        }

        public void Dispose()
        {
            m_tcp.Dispose();
            Directory.Delete(m_directory, true);
        }

        /// <summary>
        /// Fails the test if the command gets no result. It returns the same command so the caller
        /// can read its parsed fields.
        /// </summary>
        private T Execute<T>(T command) where T : HTSCommand
        {
            Assert.True(m_tcp.ExecuteAndWaitForResult(command));
            return command;
        }

        [Fact]
        public void StandInIsDiscoveredOnItsAddress()
        {
            IPDeviceInfo info = AutoDiscoverServer.Instance.GetDeviceInfoSync("127.0.0.1");

            Assert.Equal("HTS62", info.DeviceName);
            // The twelve-character serial is expected back grouped 2-4-4-2 with dashes.
            Assert.Equal("02-A1B2-C3D4-E5", info.Serial);
            Assert.Equal("26", info.CMI);
            Assert.Equal("2.1.5.123", info.FWVersion);
            Assert.Equal("127.0.0.1", info.IPAddress);
        }

        [Fact]
        public void VersionOfTheConnectedDevice()
        {
            HTSVersion version = Execute(new VerCommand()).HTSProduct;

            Assert.Equal(38, version.CMI);
            Assert.Equal("2.1.5.123", version.Firmware);
            Assert.Equal("02.1.05.0123", version.FirmwareFormatted);
            Assert.Equal("00:1E:8C:12:34:56", version.MacAddress);
            Assert.Equal("VF 1.4", version.VoiceFile);
            Assert.Equal("2057,1031", version.LanguagePack);
            Assert.Equal(CapabilitiesHelper.DeviceTypeEnum.TA74GSM, version.DeviceType);
            Assert.False(version.IsPaired);

            HTSCarephone carephone = new HTSCarephone(38);
            carephone.SetVersion(version);
            Assert.Same(version, carephone.Version);
        }

        [Fact]
        public void BusyDeviceRefusesCommands()
        {
            m_device.Busy = true;
            // With Busy set, ExecuteAndWaitForResult throws instead of returning false.
            Assert.Throws<EventHandlerRunningException>(() => m_tcp.ExecuteAndWaitForResult(new VerCommand()));

            SystemStatusCommand status = new SystemStatusCommand();
            // SetResult parses a reply text without the device. The two samples give the
            // not-running case and the running case.
            status.SetResult("3 0 0\r\n$>");
            Assert.False(status.IsEventHandlerRunning());
            status.SetResult("$>12 0");
            Assert.True(status.IsEventHandlerRunning());
        }

        [Fact]
        public void ParametersAreReadAndWrittenBack()
        {
            HTSCarephoneManager manager = new HTSCarephoneManager(new HTSCarephone(38), "2057");
            manager.ReadFileContent(Execute(new ReadUserParametersCommand()).Settings);
            Assert.Equal("0301234567", manager.GetValue(1, 0));

            HTSRepository repository = new HTSRepository(manager.Carephone, "2057");
            manager.ClearSettings();
            foreach (StepSubStepDefinition step in repository.GetSteps())
            {
                // Every repository step gets its default except step 2. Step 1 therefore loses the
                // factory value 0301234567 and, as asserted below, reads back empty.
                manager.AddSetting(step, step.m_step == 2 ? "0401234567" : step.m_defaultValue);
            }
            string[] lines = manager.GetFileContent();
            foreach (string line in lines)
            {
                Execute(new WriteUserParametersCommand(line)).CheckResult();
            }

            // The device keeps exactly the written lines, in order, one line per
            // WriteUserParametersCommand.
            Assert.Equal(lines, m_device.Settings);
            HTSCarephoneManager reread = new HTSCarephoneManager(new HTSCarephone(38), "2057");
            reread.ReadFileContent(Execute(new ReadUserParametersCommand()).Settings);
            Assert.Equal("0401234567", reread.GetValue(2, 0));
            Assert.Equal("", reread.GetValue(1, 0));
        }

        [Fact]
        public void RefusedSettingsLineIsAnError()
        {
            // The device answers this line with an error. ExecuteAndWaitForResult still succeeds,
            // and only CheckResult turns the error text into an Exception.
            WriteUserParametersCommand command = Execute(new WriteUserParametersCommand("68 05 05 68 08 04 01 85 27 B8 16"));
            Exception error = Assert.Throws<Exception>(() => command.CheckResult());
            Assert.Contains("ERROR bad frame", command.Error);
            Assert.Contains("ERROR", error.Message);
        }

        [Fact]
        public void DateTimeTriggerAndTestsAreSent()
        {
            new SetDateTimeCommand().Execute(m_tcp);
            // Day, month and year are expected without leading zeros, separated by single spaces.
            Assert.Contains(m_device.Log, l => l == "> setdate " + DateTime.Now.Day + " " + DateTime.Now.Month + " " + DateTime.Now.Year);
            Assert.Contains(m_device.Log, l => l.StartsWith("> settime "));

            Assert.True(m_tcp.ExecuteAndWaitForResult(new ForceTriggerCommand(ForceTriggerCommand.Triggers.YELLOW_BUTTON)));
            // This exact log text, including the double space, is what YELLOW_BUTTON is expected
            // to send.
            Assert.Contains("> trigger  3 force", m_device.Log);

            Assert.True(Execute(new MaintenanceCommand(MaintenanceCommandEnum.WirelessRangeTest)).IsCommandSuccessful);
            Assert.True(Execute(new MaintenanceCommand(MaintenanceCommandEnum.GsmSgnalLevel)).IsCommandSuccessful);
            m_device.Serial = "05A1B2C3D4E5";
            // Changing only the serial turns the same GSM signal-level request into an
            // unsuccessful result.
            Assert.False(Execute(new MaintenanceCommand(MaintenanceCommandEnum.GsmSgnalLevel)).IsCommandSuccessful);
        }

        [Fact]
        public void GsmModuleInformationOrNone()
        {
            GsmVerCommand withModule = Execute(new GsmVerCommand());
            Assert.Equal("353913070003473", withModule.GsmModuleInfo.IMEI);
            Assert.Equal("21", withModule.GsmModuleInfo.SignalLevel);
            Assert.Equal("ready", withModule.GsmModuleInfo.SimCardStatus);

            m_device.Serial = "00A1B2C3D4E5";
            // With this serial, GsmModuleInfo is null rather than an empty object.
            Assert.Null(Execute(new GsmVerCommand()).GsmModuleInfo);
        }

        [Fact]
        public void RFCodeOrNone()
        {
            m_device.RFCode = "654321";
            Assert.Equal("654321", Execute(new ReadRFCodeCommand()).RFCode);
            m_device.RFCode = "";
            // An empty RF code comes back as an empty string, not null.
            Assert.Equal("", Execute(new ReadRFCodeCommand()).RFCode);
        }

        [Fact]
        public void FactoryResetRestoresTheFactorySettings()
        {
            // Writing only the first factory line leaves the device with that single line.
            // Equality after the reset therefore shows that the reset restored the whole seed.
            Execute(new WriteUserParametersCommand(m_fixture.FactorySettings[0])).CheckResult();
            Assert.Single(m_device.Settings);

            Assert.Contains("OK", Execute(new FactoryResetCommand()).Result);
            Assert.Equal(m_fixture.FactorySettings, m_device.Settings);
        }

        /// <summary>
        /// Subscribes through the caller's callback, because the two reflash commands expose
        /// different handler types. Both outcomes set result and release the wait, so an upload
        /// that never reports fails after 30 seconds instead of hanging.
        /// </summary>
        private string Upload(IASyncHTSCommand command, Action<VoiceReflashCommand.SuccessHandler, VoiceReflashCommand.ErrorHandler> subscribe)
        {
            string result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // Success is reported as OK and an error as its message, so callers compare one string
            // for either outcome.
            subscribe(() => { result = "OK"; done.Set(); }, error => { result = error; done.Set(); });
            m_tcp.ExecuteAsync(command);
            Assert.True(done.WaitOne(30000));
            return result;
        }

        [Fact]
        public void VoiceFileIsUploaded()
        {
            string voice = Path.Combine(m_directory, "voice.bin");
            // 2500 bytes of a repeating 0 to 255 pattern, so a lost, repeated or reordered part
            // would change LastUpload.
            byte[] content = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(voice, content);
            VoiceReflashCommand command = new VoiceReflashCommand(voice);

            Assert.Equal("OK", Upload(command, (success, error) => { command.OnSuccess += success; command.OnError += error; }));
            Assert.Equal(content, m_device.LastUpload);
        }

        [Fact]
        public void VoiceAndFirmwareAreUploadedWithTheKeepChoices()
        {
            string voice = Path.Combine(m_directory, "voice.bin");
            string firmware = Path.Combine(m_directory, "firmware.bin");
            File.WriteAllBytes(voice, new byte[] { 1, 2, 3 });
            byte[] content = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(firmware, content);
            // The three flags are expected on the device as 1 0 1, in the same order.
            VoiceAndFirmwareReflashCommand command = new VoiceAndFirmwareReflashCommand(voice, firmware, true, false, true);

            Assert.Equal("OK", Upload(command, (success, error) => { command.OnSuccess += () => success(); command.OnError += e => error(e); }));
            // LastUpload holds the firmware, not the three voice bytes, so the firmware is the
            // upload that reaches the device last.
            Assert.Equal(content, m_device.LastUpload);
            Assert.Equal("1 0 1", m_device.LastFirmwareOptions);
        }

        [Fact]
        public void EmptyUploadIsRefused()
        {
            string voice = Path.Combine(m_directory, "empty.bin");
            File.WriteAllBytes(voice, new byte[0]);
            VoiceReflashCommand command = new VoiceReflashCommand(voice);

            // A zero-length file must end in OnError, with the translated
            // ReflashErrorFailedToSendVoiceFile text as the message.
            Assert.Equal(MainForm.GetTranslation("ReflashErrorFailedToSendVoiceFile"), Upload(command, (success, error) => { command.OnSuccess += success; command.OnError += error; }));
        }
    }
}
