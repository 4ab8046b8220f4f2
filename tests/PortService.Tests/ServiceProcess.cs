/*
 * Starts the built service with dotnet as a child process that has a fresh XDG_DATA_HOME, and
 * talks to it through a StreamQuery gRPC client. When no arguments are given, the constructor
 * waits until port 50051 accepts TCP connections. Send packs name/value pairs into one JSON
 * request under key "test" and reads the first reply. Dispose closes the channel, kills the
 * process tree if it is still running, and deletes the data folder. Test parallelization is off
 * for the assembly because every instance uses the same fixed port.
 */
using System.Diagnostics;
using System.Net.Sockets;
using System.Text.Json;
using Grpc.Net.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PortService.Tests
{
    /// <summary>
    /// Runs the built service as its own process with a fresh XDG_DATA_HOME, as the tests need
    /// a process that BeatStream and kill may end.
    /// </summary>
    public sealed class ServiceProcess : IDisposable
    {
        /// <summary>
        /// Five levels up from the test output folder, e.g.
        /// tests/PortService.Tests/bin/Debug/net10.0, is the repository root.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", ".."));
        /// <summary>
        /// The parent of the target framework folder gives the configuration name, e.g. Debug.
        /// BuiltPath uses it to look in the same configuration the tests were built in.
        /// </summary>
        static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;

        public readonly string DataHome = Directory.CreateTempSubdirectory("portservice").FullName;
        public readonly Process Process;
        readonly GrpcChannel channel = GrpcChannel.ForAddress("http://127.0.0.1:50051");
        public readonly StreamQuery.StreamQueryClient Client;

        public ServiceProcess(params string[] args)
        {
            var info = new ProcessStartInfo("dotnet") { UseShellExecute = false };
            info.ArgumentList.Add(BuiltPath("src", "PortService.dll"));
            foreach (var arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            info.Environment["XDG_DATA_HOME"] = DataHome;
            Process = Process.Start(info)!;
            Client = new StreamQuery.StreamQueryClient(channel);
            // The wait happens only when no arguments are given. It gives up after 100 tries of
            // 100 ms, or earlier if the process exits.
            for (var i = 0; args.Length == 0 && !Listening(); i++)
            {
                if (i == 100 || Process.HasExited)
                {
                    throw new InvalidOperationException("the service did not start listening");
                }
                Thread.Sleep(100);
            }
        }

        public static string BuiltPath(string project, string file)
        {
            // For example, BuiltPath("src", "PortService.dll") gives
            // Root/src/bin/Debug/net10.0/PortService.dll.
            return Path.Combine(Root, project, "bin", Configuration, "net10.0", file);
        }

        public static bool Listening()
        {
            try
            {
                // A connection that succeeds is closed again right away by the using statement.
                using var socket = new TcpClient("127.0.0.1", 50051);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public async Task<Dictionary<string, string>> Send(params string[] pairs)
        {
            var message = new Dictionary<string, string>();
            // Arguments are read two at a time as name and value. A later duplicate name
            // overwrites an earlier one, and an odd count throws IndexOutOfRangeException.
            for (var i = 0; i < pairs.Length; i += 2)
            {
                message[pairs[i]] = pairs[i + 1];
            }
            using var call = Client.SendStream();
            await call.RequestStream.WriteAsync(new StreamRequest { Key = "test", Message = JsonSerializer.Serialize(message) });
            // The request stream is completed after one write and only the first reply is read.
            // Its key must echo "test".
            await call.RequestStream.CompleteAsync();
            Assert.True(await call.ResponseStream.MoveNext(CancellationToken.None));
            Assert.Equal("test", call.ResponseStream.Current.Key);
            return JsonSerializer.Deserialize<Dictionary<string, string>>(call.ResponseStream.Current.Message)!;
        }

        public static void AssertAnswer(string result, string message, Dictionary<string, string> answer)
        {
            // The whole dictionary is compared, so any extra key in the answer fails the assert.
            Assert.Equal(new Dictionary<string, string> { { "result", result }, { "message", message } }, answer);
        }

        public bool Exited(int seconds)
        {
            // Returns true only if the process exits within the time given and its exit code is 0.
            return Process.WaitForExit(seconds * 1000) && Process.ExitCode == 0;
        }

        public void Dispose()
        {
            channel.Dispose();
            if (!Process.HasExited)
            {
                // Kills the whole process tree and waits for it to end, so the data folder is
                // deleted only after the process has stopped.
                Process.Kill(true);
                Process.WaitForExit();
            }
            Directory.Delete(DataHome, true);
        }
    }
}
