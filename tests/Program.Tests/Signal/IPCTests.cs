using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.IPC;

namespace Program.Tests.Signal
{
    public class IPCTests
    {
        /// <summary>The host side as a program derives it: it forwards what the child sends.</summary>
        private class HostProcess : IPCMainProcessBase
        {
            public readonly BlockingCollection<byte[]> Received = new BlockingCollection<byte[]>();

            public HostProcess(string childProgram) : base(childProgram, "") { }

            public void Send(byte[] data) => SendMessageToChild(data);

            public override void OnChildProcessExit(int exitCode) { }

            public override void IPCChannelOnTaskExceptionOccurred(object sender, TaskExceptionEventArgs e) { }

            protected override void IPCChannelNewIncomingMessage(object sender, IPCMsgReceivedEventArgs e) => Received.Add(e.Msg);
        }

        private static T Take<T>(BlockingCollection<T> collection)
        {
            Assert.True(collection.TryTake(out var item, TimeSpan.FromSeconds(10)), "nothing arrived");
            return item;
        }

        [Fact]
        public void MessagesPassBetweenMainAndChildAndTheChildIsToldToExit()
        {
            // The child program the host starts records the channel name it is given; the child side of the
            // channel then runs here, opening the channel by that name as the child program would.
            var folder = Directory.CreateTempSubdirectory("ipc").FullName;
            var argsFile = Path.Combine(folder, "args");
            var childProgram = Path.Combine(folder, "child.sh");
            File.WriteAllText(childProgram, "#!/bin/sh\necho \"$1\" > \"" + argsFile + ".tmp\" && mv \"" + argsFile + ".tmp\" \"" + argsFile + "\"\n");
            File.SetUnixFileMode(childProgram, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            using var host = new HostProcess(childProgram);
            var clock = Stopwatch.StartNew();
            while (!File.Exists(argsFile) && clock.Elapsed < TimeSpan.FromSeconds(10)) Thread.Sleep(20);
            var channelName = File.ReadAllText(argsFile).Trim();

            var child = new IPCChildProcess(channelName);
            var toChild = new BlockingCollection<byte[]>();
            var exitRequests = new BlockingCollection<bool>();
            child.IPCMessageEventHandler += (s, e) => toChild.Add(e.Data);
            child.ExitRequest += (s, e) => exitRequests.Add(e.Watchdogtimeout);
            child.StartTask();
            try
            {
                host.Send(new byte[] { 7, 1, 2, 3 });
                Assert.Equal(new byte[] { 7, 1, 2, 3 }, Take(toChild)); // so the child's end of the channel is open

                child.SendData(new byte[] { 9, 8 });
                Assert.Equal(new byte[] { 9, 8 }, Take(host.Received));

                host.EndChild();
                Assert.False(Take(exitRequests));
                Assert.Empty(toChild); // heartbeats and the exit command reach no handler
            }
            finally
            {
                child.StopTask();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AMessageWhoseHandlerThrowsDoesNotStopTheMessagesAfterIt()
        {
            var channelName = Guid.NewGuid().ToString();
            using var main = new InterProcessCommunicationInterfaceBase(channelName, true);
            var child = new IPCChildProcess(channelName);
            var toChild = new BlockingCollection<byte[]>();
            child.IPCMessageEventHandler += (s, e) =>
            {
                if (e.Data[0] == 5) throw new InvalidOperationException("the handler fails on this message");
                toChild.Add(e.Data);
            };
            child.StartTask();
            try
            {
                // Sent twice: the child's side runs two receive loops (its constructor and
                // TaskLoopInitialWork both start one), and a failing message could end each.
                main.SendMsg(new byte[] { 5, 5 });
                main.SendMsg(new byte[] { 5, 5 });
                main.SendMsg(new byte[] { 7, 1 });
                Assert.Equal(new byte[] { 7, 1 }, Take(toChild));
            }
            finally
            {
                child.StopTask();
            }
        }
    }
}
