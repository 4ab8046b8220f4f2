/*
 * Each test starts its own service process and checks one behavior of the whole process. These are
 * the answers to areyouthere and to an unknown api name, the log written under the data folder,
 * the plain-text reply to an HTTP/2 GET, and the three ways the process ends: kill, the end of a
 * beat stream, and the /Install switch.
 */
using System.Net;
using static PortService.Tests.ServiceProcess;
using Xunit;

namespace PortService.Tests
{
    public class ServiceTests
    {
        [Fact]
        public async Task AreYouThereAnswersImHere()
        {
            using var service = new ServiceProcess();
            AssertAnswer("ok", "i'm here", await service.Send("api-name", "areyouthere"));
        }

        [Fact]
        public async Task UnknownApiNameIsNotSupported()
        {
            using var service = new ServiceProcess();
            AssertAnswer("failed", "not support nosuchapi", await service.Send("api-name", "nosuchapi"));
        }

        [Fact]
        public async Task CallsButHeartbeatsAreLogged()
        {
            using var service = new ServiceProcess();
            await service.Send("api-name", "areyouthere");
            await service.Send("api-name", "getlist");
            // The service writes its log under port/logs/service in the fresh data folder. Single
            // requires exactly one matching file.
            var logs = Path.Combine(service.DataHome, "port", "logs", "service");
            var log = File.ReadAllText(Directory.GetFiles(logs, "service*.log").Single());
            Assert.Contains("[RECV]{\"api-name\":\"getlist\"}", log);
            Assert.Contains("[SEND]{\"result\":\"ok\",\"message\":\"\"}", log);
            // areyouthere was sent but must not appear, so heartbeat calls are left out of the
            // log.
            Assert.DoesNotContain("areyouthere", log);
        }

        [Fact]
        public async Task GetOverHttp2AnswersTheHint()
        {
            using var service = new ServiceProcess();
            // RequestVersionExact forces HTTP/2 over plain http, with no fallback to HTTP/1.1.
            using var http = new HttpClient
            {
                DefaultRequestVersion = HttpVersion.Version20,
                DefaultVersionPolicy = HttpVersionPolicy.RequestVersionExact
            };
            var text = await http.GetStringAsync("http://127.0.0.1:50051/");
            Assert.Equal("Communication with gRPC endpoints must be made through a gRPC client.", text);
        }

        [Fact]
        public async Task KillEndsTheProcess()
        {
            using var service = new ServiceProcess();
            Assert.Equal("ok", (await service.Send("api-name", "kill"))["result"]);
            Assert.True(service.Exited(5));
        }

        [Fact]
        public async Task EndOfBeatStreamEndsTheProcess()
        {
            using var service = new ServiceProcess();
            using var call = service.Client.BeatStream();
            // Each of the three beats gets a reply before the request stream is completed.
            // Completing the stream is what must end the process.
            for (var i = 0; i < 3; i++)
            {
                await call.RequestStream.WriteAsync(new StreamBeatRequest { Key = "beat" });
                Assert.True(await call.ResponseStream.MoveNext(CancellationToken.None));
            }
            await call.RequestStream.CompleteAsync();
            Assert.True(service.Exited(10));
        }

        [Fact]
        public void InstallSwitchDoesNotStartTheService()
        {
            // Because an argument is given, the constructor does not wait for the port. The
            // process must exit with code 0 and never start listening.
            using var service = new ServiceProcess("/Install");
            Assert.True(service.Exited(10));
            Assert.False(ServiceProcess.Listening());
        }
    }
}
