/*
 * Tests for the job pipeline when the program runs as the desktop copy rather than embedded in a
 * till. The constructor configures the file exchange server on a fresh temporary working folder
 * with one active CashPrinter coded "kasa1", creates the output devices and starts the servers;
 * Dispose stops them and deletes the folders. Two tests drop a job file into the working folder
 * and wait for its .xin answer and .xstt state files. The third calls POSServerBase.JobExecute
 * directly twice with one Guid and counts the StartSale events.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Galviren.Devices.ServerService;
using Xunit;
using static Galviren.Tests.DeviceTestHelpers;

namespace Galviren.Tests.ServerManager
{
    /// <summary>
    /// The job pipeline: job files through the file exchange server (005) and ServerManager,
    /// and the job queue behind the network intakes (POSServerBase).
    /// </summary>
    public class ServerManagerTests : IDisposable
    {
        static bool factoryInit;
        readonly string working = Path.Combine(Path.GetTempPath(), "galviren-sm-" + Guid.NewGuid().ToString("N"), "Working");

        public ServerManagerTests()
        {
            // The lock and flag run the Comm Factory Init only once, even if test constructors run
            // on different threads.
            lock (typeof(ServerManagerTests))
            {
                if (!factoryInit)
                    Galviren.Comm.Factory.Init();
                factoryInit = true;
            }
            // Successful and Failed are siblings of Working under one Guid-named parent, so
            // Dispose removes all three by deleting that parent.
            Directory.CreateDirectory(working);
            // The desktop program, not a till's embedded copy: the intake servers take the jobs.
            GlobalGalviren.Embedded = false;
            GlobalGalviren.Config = new ConfigDriver
            {
                FileServer = true,
                WorkingFolderPath = working,
                SuccessfulFolderPath = Path.Combine(working, "..", "Successful"),
                FailedFolderPath = Path.Combine(working, "..", "Failed"),
                // Whether or not its driver part is loaded, the state check answers.
                ConfigDevices = new List<ConfigDevice> { new ConfigDevice { Active = true, DeviceType = DeviceType.CashPrinter, Codes = new List<string> { "kasa1" } } }
            };
            GlobalGalviren.CreateOutputDevices();
            GlobalGalviren.ServerManager.StartServer(true);
        }

        public void Dispose()
        {
            GlobalGalviren.ServerManager.StopServer(true);
            Directory.Delete(Path.GetDirectoryName(working), true);
        }

        static string JobXml(string deviceCode, Command command)
        {
            var bill = new Bill { DeviceInfo = new DeviceInfo { Code = deviceCode } };
            bill.Commands.Add(new CommandDef(false, command, 1, null, true));
            return bill.BillToXml();
        }

        string PutJobFile(string name, string deviceCode)
        {
            string path = Path.Combine(working, name);
            // Job files are written in code page 1250, the same encoding the service tests use for
            // bill files.
            File.WriteAllText(path, JobXml(deviceCode, Command.CheckState), Encoding.GetEncoding(1250));
            return path;
        }

        [Fact]
        public void Job_file_gives_its_answer_file_and_state_file()
        {
            Assert.True(GlobalGalviren.ServerManager.AnyServerIsRunning);

            string job = PutJobFile("pos1.xcmd", "kasa1");

            // The answer file takes the job's name with the .xin extension, and the state file
            // takes .xstt.
            XElement answer = WaitForXml(Path.ChangeExtension(job, ".xin")).Element("odpoved");
            Assert.Equal("KONTROLA_STAVU", answer.Element("prikaz").Value);
            Assert.Equal("true", answer.Element("server").Value);
            Assert.Equal(GlobalGalviren.GalvirenVersion, answer.Element("verzia").Value);
            XElement state = WaitForXml(Path.ChangeExtension(job, ".xstt")).Element("stav");
            Assert.Equal("true", state.Element("server").Value);
            // Both files describe the same device, and the job file itself is gone once it has
            // been processed.
            Assert.Equal(answer.Element("zariadenie").Value, state.Element("zariadenie").Value);
            Assert.False(File.Exists(job));
        }

        [Fact]
        public void Job_file_for_unknown_device_code_answers_the_error()
        {
            string job = PutJobFile("pos2.xcmd", "nosuch");

            XElement answer = WaitForXml(Path.ChangeExtension(job, ".xin")).Element("odpoved");
            Assert.Equal("true", answer.Element("chyba").Value);
            // The error text is the ConfigIssueNoDeviceWithCode resource filled in with the
            // unknown code.
            Assert.Equal(string.Format(Properties.Resources.ConfigIssueNoDeviceWithCode, "nosuch"), answer.Element("popis").Value);
        }

        [Fact]
        public void Job_repeated_with_the_same_id_is_not_run_twice()
        {
            string guid = Guid.NewGuid().ToString();
            int runs = 0;
            // The handler counts StartSale events, so a second run of the same job would show up
            // as 2.
            GalvirenGlobalEvents.StartSaleEventHandler counter = bill => runs++;
            GlobalGalviren.GalvirenEvents.StartSale += counter;
            try
            {
                CommServerAnswer[] first = POSServerBase.JobExecute(new GalvirenJobData { XmlData = JobXml("kasa1", Command.CheckState), Guid = guid }, null, true);
                CommServerAnswer[] again = POSServerBase.JobExecute(new GalvirenJobData { XmlData = JobXml("kasa1", Command.CheckState), Guid = guid }, null, true);

                Assert.Equal(1, runs);
                Assert.Equal(Command.CheckState, first.Single().Command);
                // The repeated job is not run again, yet it still gets answers carrying the same
                // messages as the first.
                Assert.Equal(first.Select(x => x.Message), again.Select(x => x.Message));
            }
            finally
            {
                // The handler is removed in finally so that later tests never add to this counter,
                // even after a failed assertion.
                GlobalGalviren.GalvirenEvents.StartSale -= counter;
            }
        }
    }
}
