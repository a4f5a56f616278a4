using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using LightControlVELRANEX_Library;
using Xunit;

// The controller is played by a TcpListener on 127.0.0.1. These tests share Console and
// the error boxes (Application.OpenForms), so they stay in this one class and run one after another.
public class ControllerConnectionTests
{
    /// <summary>
    /// Port 0 lets the system choose a free port; stopping the probe leaves nothing listening
    /// there, so a connection to it is refused until a test starts its own listener on it.
    /// </summary>
    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>
    /// DoEvents runs between 20 ms sleeps, and done() is checked once more after the deadline, so a
    /// condition met on the last step still counts.
    /// </summary>
    private static bool PumpUntil(Func<bool> done, int milliseconds)
    {
        DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
        while (!done() && DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        return done();
    }

    [Fact]
    public void SetValue_SendsTheCommand_AndPrintsTheDecodedReply()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        // Synchronized, because the decoded reply may be written from a thread other than the one
        // that reads output.
        Console.SetOut(TextWriter.Synchronized(output));
        try
        {
            ManagementMain main = new ManagementMain();
            Assert.True(main.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
            // Connect has already completed the TCP handshake, so AcceptTcpClient returns the
            // library's end at once.
            using (TcpClient controller = listener.AcceptTcpClient())
            {
                StreamReader reader = new StreamReader(controller.GetStream(), Encoding.ASCII);
                Assert.True(main.SetValue(1, 200));
                // ReadLine drops the CRLF, so only "@01F200" and its checksum 79 are compared; the
                // sum is 377, and its low byte is 121.
                Assert.Equal("@01F20079", reader.ReadLine());
                byte[] reply = Encoding.ASCII.GetBytes("@01OF0\r\n");
                controller.GetStream().Write(reply, 0, reply.Length);
                // F0 is the checksum of "@01O" (sum 240); the output must show the whole reply
                // followed by " OK" within five seconds of pumping.
                Assert.True(PumpUntil(() => output.ToString().Contains("@01OF0 OK"), 5000), output.ToString());
                main.DisConnect();
            }
        }
        finally
        {
            Console.SetOut(console);
            listener.Stop();
        }
    }

    [Fact]
    public void UnansweredCommand_IsResentByTheTimer_AndTheReplyReachesTheCallback()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            ClsTcpIpComTh com = new ClsTcpIpComTh("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            com.SetEnableMsgbox(false);
            Assert.True(com.Open());
            Task<int> controller = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                    int received = 0;
                    // The first line only raises received to 1, so the loop keeps reading; the
                    // reply goes out only after an identical second line, which is the resend. Any
                    // other line ends the loop early, and the count checked below then fails.
                    while (reader.ReadLine() == "@00F10077" && ++received < 2)
                    {
                    }
                    byte[] reply = Encoding.ASCII.GetBytes("@00OEF\r\n");
                    client.GetStream().Write(reply, 0, reply.Length);
                    // Keeps the socket open until the library has read the reply, before the
                    // client is disposed.
                    Thread.Sleep(500);
                    return received;
                }
            });
            Enum result = null;
            string replied = null;
            int calls = 0;
            com.Send("@00F10077\r\n");
            // ReceiveStart comes after Send here; the callback records the code, the raw text with
            // its CRLF, and how many times it ran.
            Assert.True(com.ReceiveStart((code, text) => { replied = text; result = code; calls++; }));
            Assert.True(PumpUntil(() => result != null, 5000));
            Assert.Equal(ClsData.ErrorCode.NoError, result);
            Assert.Equal("@00OEF\r\n", replied);
            Assert.Equal(2, controller.Result);

            // a second controller object leaves this one's finished receive as it is
            new ClsTcpIpComTh("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            // Neither the second object nor Close invokes the callback again, so it still ran only
            // once.
            com.Close();
            Assert.Equal(1, calls);
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void AnUnansweredCommandAfterAnsweredOnes_IsStillResentThreeTimes_ThenTimesOut()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            ClsTcpIpComTh com = new ClsTcpIpComTh("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            com.SetEnableMsgbox(false);
            Assert.True(com.Open());
            using (TcpClient controller = listener.AcceptTcpClient())
            {
                NetworkStream stream = controller.GetStream();
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                byte[] reply = Encoding.ASCII.GetBytes("@00OEF\r\n");
                List<Enum> results = new List<Enum>();
                // Each round waits for its own callback before the next Send, so the final command
                // starts only after three completed exchanges.
                for (int answered = 0; answered < 3; answered++)
                {
                    com.Send("@00F10077\r\n");
                    com.ReceiveStart((code, text) => results.Add(code));
                    reader.ReadLine();
                    stream.Write(reply, 0, reply.Length);
                    Assert.True(PumpUntil(() => results.Count == answered + 1, 5000));
                }
                com.Send("@00F10077\r\n");
                com.ReceiveStart((code, text) => results.Add(code));
                // Eight seconds leaves room for the resends before the fourth result, Timeout,
                // arrives.
                Assert.True(PumpUntil(() => results.Count == 4, 8000));
                Assert.Equal(ClsData.ErrorCode.Timeout, results[3]);
                // The last command was never read with ReadLine, so every copy of it is still
                // waiting in the socket; exactly three identical lines are expected.
                byte[] received = new byte[controller.Available];
                stream.Read(received, 0, received.Length);
                Assert.Equal("@00F10077\r\n@00F10077\r\n@00F10077\r\n", Encoding.ASCII.GetString(received));
                com.Close();
            }
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void UnreachableController_WithErrorBoxesOff_OpenIsFalseWithoutABox_AndTrueOnceItListens()
    {
        int port = FreePort();
        ClsTcpIpComTh com = new ClsTcpIpComTh("127.0.0.1", port);
        com.SetEnableMsgbox(false);
        // Open runs on a pool thread with a ten-second limit, so if it waited on a box, the test
        // would fail instead of hanging.
        Task<bool> open = Task.Run(() => com.Open());
        Assert.True(open.Wait(10000), "Open waited, as for a click on an error box");
        Assert.False(open.Result);

        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        try
        {
            // The same object opens once a listener is on the port, so a failed Open leaves it
            // usable.
            Assert.True(com.Open());
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void UnreachableController_ShowsTheErrorBox_AndConnectIsFalse()
    {
        ManagementMain main = new ManagementMain();
        // With boxes left on, the failed Connect shows an error box and waits, so it runs on a
        // pool thread while this thread looks for the form.
        Task<bool> connect = Task.Run(() => main.Connect("127.0.0.1", FreePort()));
        Assert.True(SpinWait.SpinUntil(() => Application.OpenForms.Count > 0, 10000), "no error box");
        Form box = Application.OpenForms[0];
        Assert.Equal("연결 오류", box.Text);
        // The form belongs to the thread that created it, so Close is sent there through Invoke;
        // only then does Connect return false.
        box.Invoke(new Action(box.Close));
        Assert.True(connect.Wait(5000));
        Assert.False(connect.Result);
    }

    [Fact]
    public void DisConnectAndDispose_CloseTheConnection()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            ManagementMain disconnected = new ManagementMain();
            ManagementMain disposed = new ManagementMain();
            Assert.True(disconnected.Connect("127.0.0.1", port));
            Assert.True(disposed.Connect("127.0.0.1", port));
            using (TcpClient first = listener.AcceptTcpClient())
            using (TcpClient second = listener.AcceptTcpClient())
            {
                // Read returns 0 once the library's side has closed the connection; with the
                // five-second timeout, a connection left open makes Read throw instead of hanging.
                first.ReceiveTimeout = second.ReceiveTimeout = 5000;
                disconnected.DisConnect();
                disposed.Dispose();
                Assert.Equal(0, first.GetStream().Read(new byte[1], 0, 1));
                Assert.Equal(0, second.GetStream().Read(new byte[1], 0, 1));
            }
        }
        finally
        {
            listener.Stop();
        }
    }
}
