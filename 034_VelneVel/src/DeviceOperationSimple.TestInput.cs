using Ralvidor.Hardware;
using System;
using System.Threading;

namespace VelneVel
{
    public static partial class DeviceOperationSimple
    {
        /// <summary>
        /// Starts the configured device, reads it for about one second and prints how many ticks arrived, then
        /// stops it; the caller closes it.
        /// </summary>
        private static void TestInput(DeviceInput device, int freq)
        {
            Console.Write("Starting...");
            if (!device.Start())
            {
                Console.WriteLine("Start FAIL. Error " + ((int)device.HALError.Code).ToString("X8"));
                return;
            }
            Console.WriteLine("Start OK");
            Resource_MultiChannel resource = (Resource_MultiChannel)device.ActiveDeviceDescription.Resource;
            long ticks = 0;
            for (int i = 0; i < 25; i++)
            {
                if (device.Scan() && device.Grab())
                    ticks += resource.DataBuffer.TicksReceived;
                Thread.Sleep(40);
            }
            Console.WriteLine("Received " + ticks + " ticks at " + freq + " Hz");
            device.Stop();
        }
    }
}
