// Example: sets channels' brightness on a light controller.
// Example.exe <ip> <port> <ch> <value> [<ch> <value> ...]
using System;
using System.Threading;
using System.Windows.Forms;
using LightControlVELRANEX_Library;

namespace Example
{
    class Program
    {
        static int Main(string[] args)
        {
            ManagementMain light = new ManagementMain();
            if (light.Connect(args[0], int.Parse(args[1])) == false)
            {
                Console.WriteLine("could not connect to " + args[0] + ":" + args[1]);
                return 1;
            }
            for (int i = 2; i + 1 < args.Length; i += 2)
            {
                bool result = light.SetValue(int.Parse(args[i]), int.Parse(args[i + 1]));
                Console.WriteLine("SetValue(" + args[i] + ", " + args[i + 1] + ") = " + result);
                // the reply thread and the retry timer run while messages are pumped
                for (int wait = 0; wait < 35; wait++)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }
            }
            light.DisConnect();
            light.Dispose();
            return 0;
        }
    }
}
