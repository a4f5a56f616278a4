// A plain stand-in for the VELRANEX LED light controller, a device that is not here.
// It listens on 127.0.0.1 only and answers the library's commands as far as its callers need:
// the checksum of each line is checked, "F<digits>" stores a channel's dimmer value, anything else is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace LightController
{
    class Program
    {
        static readonly Dictionary<string, int> dimmers = new Dictionary<string, int>();

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 40001;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("light controller stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    Serve(client.GetStream());
                }
            }
        }

        static void Serve(NetworkStream stream)
        {
            StringBuilder line = new StringBuilder();
            byte[] buff = new byte[256];
            int count;
            try
            {
                while ((count = stream.Read(buff, 0, buff.Length)) > 0)
                {
                    line.Append(Encoding.ASCII.GetString(buff, 0, count));
                    int end;
                    while ((end = line.ToString().IndexOf("\r\n")) >= 0)
                    {
                        string command = line.ToString(0, end);
                        line.Remove(0, end + 2);
                        byte[] reply = Encoding.ASCII.GetBytes(Answer(command) + "\r\n");
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        static string Answer(string command)
        {
            Console.WriteLine("received " + command);
            string addr = command.Length >= 3 ? command.Substring(1, 2) : "00";
            string body = command.Length >= 5 ? command.Substring(3, command.Length - 5) : "";
            string reply;
            int value;
            if (command.Length < 5 || Checksum(command.Substring(0, command.Length - 2)) != command.Substring(command.Length - 2))
            {
                reply = "@" + addr + "N02";
            }
            else if (body.Length > 1 && body[0] == 'F' && int.TryParse(body.Substring(1), out value))
            {
                dimmers[addr] = value;
                int channel;
                Console.WriteLine((int.TryParse(addr, out channel) ? "L" + (channel + 1) : addr) + " " + value);
                reply = "@" + addr + "O";
            }
            else
            {
                reply = "@" + addr + "N01";
            }
            reply = reply + Checksum(reply);
            Console.WriteLine("answered " + reply);
            return reply;
        }

        static string Checksum(string text)
        {
            int sum = 0;
            foreach (byte b in Encoding.ASCII.GetBytes(text))
            {
                sum += b;
            }
            return (sum & 0xFF).ToString("X2");
        }
    }
}
