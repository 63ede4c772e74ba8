/*
 * Checks the IGS socket exchange and the OIS file transfer against peers on this machine. The test
 * takes the IGS's place by listening on one loopback port and sends requests to the port the
 * SocketManager listens on. The OIS side works on the folder that TestStore.Create prepares. Each
 * test drives its subject through a run of messages or transfers, then checks that stopping it, or
 * losing the store, makes later calls fail.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TORVORO.OIS;
using Xunit;

namespace TORVORO.OIS.Tests
{
    /// <summary>
    /// The IGS socket exchange (SocketManager) and the file transfer with the OIS (OISServer),
    /// with the peers of Config/TORVORO_config.xml on this machine.
    /// </summary>
    public class ExchangeTests
    {
        /// <summary>
        /// The port the SocketManager listens on. Send connects here.
        /// </summary>
        private const int IgsLocalPort = 33333;
        /// <summary>
        /// The port the test listens on in the IGS's place. The manager's replies and its
        /// SendMessage calls arrive here.
        /// </summary>
        private const int IgsPort = 55555;

        /// <summary>
        /// Accepts one connection within 5 seconds and returns what a single Receive call reads, at
        /// most 1024 bytes. The short messages used here fit in one read.
        /// </summary>
        private static string Receive(TcpListener igs)
        {
            System.Threading.Tasks.Task<Socket> accept = igs.AcceptSocketAsync();
            Assert.True(accept.Wait(5000));
            using (Socket socket = accept.Result)
            {
                socket.ReceiveTimeout = 5000;
                byte[] buffer = new byte[1024];
                return Encoding.UTF8.GetString(buffer, 0, socket.Receive(buffer));
            }
        }

        /// <summary>
        /// Opens a new connection for each message and closes it after writing, so the manager sees
        /// each message on a connection of its own.
        /// </summary>
        private static void Send(string message)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", IgsLocalPort))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(message);
                client.GetStream().Write(bytes, 0, bytes.Length);
            }
        }

        [Fact]
        public void SocketManagerAnswersTheIgsAndStops()
        {
            TestStore.Create();
            TcpListener igs = new TcpListener(IPAddress.Loopback, IgsPort);
            igs.Start();
            ManualResetEventSlim finished = new ManualResetEventSlim();
            int asked = 0;
            // The counter makes the first answer throw and every later one return the patient
            // text.
            SocketManager manager = new SocketManager(() => ++asked == 1 ? throw new InvalidOperationException() : "PATIENT|PID001", () => finished.Set());
            try
            {
                // The first answer throws; the manager goes on listening.
                Send("REPLY|PATIENT|1");
                // Only this second request gets an answer, so the IGS listener receives exactly
                // one reply.
                Send("REPLY|PATIENT|1");
                Assert.Equal("PATIENT|PID001", Receive(igs));
                // Each connection is closed once its message is read.
                using (TcpClient client = new TcpClient("127.0.0.1", IgsLocalPort))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes("REPLY|METHOD|1");
                    client.GetStream().Write(bytes, 0, bytes.Length);
                    client.ReceiveTimeout = 5000;
                    // A read of 0 bytes means the manager closed this connection without writing
                    // anything back on it.
                    Assert.Equal(0, client.GetStream().Read(bytes, 0, bytes.Length));
                }
                // The offsets message is answered on the IGS port with REPLY|1, and it is the
                // message after which the test waits for the finished callback.
                Send("Offset_X=1.5|Offset_Y=0|Offset_Z=0");
                Assert.Equal("REPLY|1", Receive(igs));
                Assert.True(finished.Wait(5000));
                // While the listener is still up, SendMessage delivers to the IGS port and reports
                // true.
                Assert.True(manager.SendMessage("MOVE|1"));
                Assert.Equal("MOVE|1", Receive(igs));
            }
            finally
            {
                manager.StopListening();
                igs.Stop();
            }
            // Once StopListening has run and the IGS listener has stopped, connecting to the
            // manager fails and SendMessage reports false.
            Assert.Throws<SocketException>(() => Send("REPLY|PATIENT|1"));
            Assert.False(manager.SendMessage("MOVE|2"));
        }

        [Fact]
        public void OisServerMovesFilesToAndFromTheOis()
        {
            string store = TestStore.Create();
            OISServer server = OISServer.Instance;
            string receive = TestStore.ReceiveDir;

            Assert.True(server.DownloadDcmFile("OCIDLL", "127.0.0.1", 2204, "PROWESS", "1.2.3.4.100.1", "PLAN"));
            Assert.True(server.DownloadDcmFile("OCIDLL", "127.0.0.1", 2204, "PROWESS", "1.2.3.4.100.1", "TREATMENTSUMMARYRECORD"));
            Assert.True(server.DownloadDcmFile("OCIDLL", "127.0.0.1", 2204, "PROWESS", "1.2.3.4.100.9", "PATIENTPHOTO"));
            Assert.True(server.DownloadRtRecord("OCIDLL", "127.0.0.1", 2204, "PROWESS", "1.2.3.4.100.1", 3));
            // The four downloads must leave exactly these four files, named by UID. OrderBy makes
            // the check independent of the order in which the directory lists them.
            Assert.Equal(new[] { "1.2.3.4.100.1", "1.2.3.4.100.20", "1.2.3.4.100.30", "1.2.3.4.100.9" }, Directory.GetFiles(receive).Select(Path.GetFileName).OrderBy(n => n));
            // Deleting one record file and fetching it alone with the RTRECORD type shows that it
            // can be fetched again by its own UID.
            File.Delete(Path.Combine(receive, "1.2.3.4.100.30"));
            Assert.True(server.DownloadDcmFile("OCIDLL", "127.0.0.1", 2204, "PROWESS", "1.2.3.4.100.30", "RTRECORD"));
            Assert.True(File.Exists(Path.Combine(receive, "1.2.3.4.100.30")));

            string bmp = Path.Combine(receive, "photo.bmp");
            Assert.True(server.Dcm2Bmp(Path.Combine(receive, "1.2.3.4.100.9"), bmp));
            // A BMP file starts with the ASCII bytes BM.
            Assert.Equal("BM", Encoding.ASCII.GetString(File.ReadAllBytes(bmp), 0, 2));

            string sent = Path.Combine(TestStore.SendDir, "new.dcm");
            File.Copy(Path.Combine(receive, "1.2.3.4.100.30"), sent);
            Assert.True(server.DcmUpload(sent, "OCIDLL", "127.0.0.1", 2204, "PROWESS"));
            // The upload must land in the store as new.dcm, byte for byte.
            Assert.Equal(File.ReadAllBytes(sent), File.ReadAllBytes(Path.Combine(store, "new.dcm")));

            // OIS_STORE is set for the whole process. Pointing it at a folder that does not exist
            // must make both the download and the upload report false.
            Environment.SetEnvironmentVariable("OIS_STORE", Path.Combine(store, "missing"));
            Assert.False(server.DownloadDcmFile("OCIDLL", "127.0.0.1", 2204, "PROWESS", "1.2.3.4.100.1", "PLAN"));
            Assert.False(server.DcmUpload(sent, "OCIDLL", "127.0.0.1", 2204, "PROWESS"));
            server.Destroy();
        }
    }
}
