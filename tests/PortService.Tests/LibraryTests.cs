using static PortService.Tests.ServiceProcess;
using Xunit;

namespace PortService.Tests
{
    /// <summary>The actions on a library that calllibrary loaded, here the stand-in device library.</summary>
    public class LibraryTests
    {
        /// <summary>
        /// BuiltLibraryPath is the stub project's build output, and LibraryPath is the same file
        /// name beside PortService.dll in the src build folder.
        /// </summary>
        static readonly string BuiltLibraryPath = ServiceProcess.BuiltPath(Path.Combine("stubs", "DeviceLibrary"), "DeviceLibrary.dll");
        static readonly string LibraryPath = ServiceProcess.BuiltPath("src", "DeviceLibrary.dll");

        static LibraryTests()
        {
            // Overwriting lets a rerun replace a copy left by an earlier run.
            File.Copy(BuiltLibraryPath, LibraryPath, true);
        }

        static ServiceProcess Loaded()
        {
            var service = new ServiceProcess();
            // Loaded is synchronous, so it blocks on the Send task with Result.
            var answer = service.Send("api-name", "calllibrary", "path", LibraryPath, "store", "dev", "address", "host1").Result;
            // The process is disposed before the assert throws, so a failed load does not leave a
            // service running on the shared port.
            if (answer["result"] != "ok")
            {
                service.Dispose();
            }
            Assert.Equal("ok", answer["result"]);
            return service;
        }

        [Fact]
        public async Task CallLibraryKeepsTheLibraryUnderItsStore()
        {
            using var service = Loaded();
            AssertAnswer("ok", "exists dev", await service.Send("api-name", "exists", "store", "dev"));
            AssertAnswer("ok", "dev", await service.Send("api-name", "getlist"));
            var missing = ServiceProcess.BuiltPath("src", "missing.dll");
            // A missing path fails with "not exists:" followed by the path.
            AssertAnswer("failed", "not exists:" + missing, await service.Send("api-name", "calllibrary", "path", missing, "store", "other"));
            // The stub's own build output is expected to get the same answer as a missing file,
            // even though the static constructor copied from it.
            AssertAnswer("failed", "not exists:" + BuiltLibraryPath, await service.Send("api-name", "calllibrary", "path", BuiltLibraryPath, "store", "other"));
        }

        [Fact]
        public async Task MemoryDataIsAllocatedThenRead()
        {
            using var service = Loaded();
            // The text shows that the library got "dev" as its key and "host1" as its host from
            // calllibrary: size 4 gives "dev: 4 bytes for dev at host1".
            AssertAnswer("ok", "dev: 4 bytes for dev at host1", await service.Send("api-name", "setmemorydata", "store", "dev", "size", "4"));
            // A new array is all zeros, so index 3 of 4 reads 0.
            AssertAnswer("ok", "dev[3]=0", await service.Send("api-name", "getmemorydata", "store", "dev", "key", "3"));
            // Index 4 is outside a 4-byte array, so the library returns an empty string and the
            // service answers with its own fixed failure message.
            AssertAnswer("failed", "filaed-getmemorydata", await service.Send("api-name", "getmemorydata", "store", "dev", "key", "4"));
            // A size of 0 is refused and the library's text is passed through as the message.
            AssertAnswer("failed", "failed: size 0", await service.Send("api-name", "setmemorydata", "store", "dev", "size", "0"));
        }

        [Fact]
        public async Task MessagesShowWhatWasSet()
        {
            using var service = Loaded();
            AssertAnswer("ok", "speed=10", await service.Send("api-name", "callsetmessage", "store", "dev", "message", "speed", "setvalue", "10"));
            await service.Send("api-name", "callsetmessage", "store", "dev", "message", "mode", "setvalue", "auto");
            AssertAnswer("ok", "mode=auto", await service.Send("api-name", "callgetmessage", "store", "dev", "message", "mode"));
            // No message name is sent, so the lookup falls back to joining the whole dictionary,
            // whose pairs print as "[key, value]". The test expects them in the order they were
            // set.
            AssertAnswer("ok", "[speed, 10],[mode, auto]", await service.Send("api-name", "loadgetmessages", "store", "dev"));
            AssertAnswer("ok", "speed,mode", await service.Send("api-name", "loadsetmessages", "store", "dev"));
            // Each number is the mapping count before that key was added, so speed gets 0 and mode
            // gets 1.
            AssertAnswer("ok", "speed:0,mode:1", await service.Send("api-name", "loadmapmessages", "store", "dev"));
            // The values go through a SortedSet, so "10" sorts ahead of "auto".
            AssertAnswer("ok", "10,auto", await service.Send("api-name", "loadenumcodelist", "store", "dev"));
        }

        [Fact]
        public async Task RunNeedsALoadedModel()
        {
            using var service = Loaded();
            // Without a loaded model, run fails and the library's text becomes the message.
            AssertAnswer("failed", "failed: no model loaded in dev", await service.Send("api-name", "run", "store", "dev", "key", "k1"));
            // With modelname left out, loadmodel fails with the library's no-model-name text.
            AssertAnswer("failed", "failed: no model name", await service.Send("api-name", "loadmodel", "store", "dev"));
            // On success the library's text is the result and the message is "run dev".
            AssertAnswer("loaded m1", "run dev", await service.Send("api-name", "loadmodel", "store", "dev", "modelname", "m1"));
            AssertAnswer("k1 runs m1", "run dev", await service.Send("api-name", "run", "store", "dev", "key", "k1"));
            AssertAnswer("k1 debug 2", "debugging dev", await service.Send("api-name", "debugging", "store", "dev", "key", "k1", "flag", "2"));
            // The args part is empty because callinit was never sent, which leaves the trailing
            // space.
            AssertAnswer("ok", "k1 running m1 debug 2 at host1 args ", await service.Send("api-name", "getstatus", "store", "dev", "key", "k1"));
            await service.Send("api-name", "callmethod", "store", "dev", "session", "s1", "jsonargs", "{}");
            // The single callmethod just sent for session s1 makes the count 1.
            AssertAnswer("s1 matches m1 after 1 calls", "run dev", await service.Send("api-name", "getmatching", "store", "dev", "session", "s1"));
            // Entries are joined with ";", and here there is one.
            AssertAnswer("ok", "method {}", await service.Send("api-name", "callhistory", "store", "dev", "session", "s1"));
        }

        [Fact]
        public async Task CallInitNeedsArrayArguments()
        {
            using var service = Loaded();
            // With argstype "array", "a,b" reaches Init as the two arguments a and b.
            AssertAnswer("ok", "initialization", await service.Send("api-name", "callinit", "store", "dev", "argstype", "array", "args", "a,b"));
            // No model is loaded, so there are two spaces after "stopped". A key with no flag set
            // reports debug 0.
            AssertAnswer("ok", "k1 stopped  debug 0 at host1 args a b", await service.Send("api-name", "getstatus", "store", "dev", "key", "k1"));
            // Empty arguments are filtered out, Init returns false, and the service answers
            // "initialization failed".
            AssertAnswer("failed", "initialization failed", await service.Send("api-name", "callinit", "store", "dev", "argstype", "array", "args", ""));
            // Without argstype "array" the call is refused before it reaches the library.
            AssertAnswer("failed", "invalid arguments", await service.Send("api-name", "callinit", "store", "dev", "args", "a"));
        }

        [Fact]
        public async Task CallValidAndCallMethodAnswerFromTheirSession()
        {
            using var service = Loaded();
            // callvalid records the call in the session whether or not the JSON parses, and it
            // answers ok in both cases.
            AssertAnswer("ok", "s1: valid {\"a\":1}", await service.Send("api-name", "callvalid", "store", "dev", "session", "s1", "jsonargs", "{\"a\":1}"));
            AssertAnswer("ok", "s1: invalid {", await service.Send("api-name", "callvalid", "store", "dev", "session", "s1", "jsonargs", "{"));
            // The two callvalid calls already added two entries to s1, so this callmethod is the
            // third.
            AssertAnswer("ok", "s1 call 3: []", await service.Send("api-name", "callmethod", "store", "dev", "session", "s1", "jsonargs", "[]"));
            // Each session keeps its own history, so s2 starts at 1.
            AssertAnswer("ok", "s2 call 1: []", await service.Send("api-name", "callmethod", "store", "dev", "session", "s2", "jsonargs", "[]"));
        }

        [Fact]
        public async Task SetHostHandsTheAddressToTheLibrary()
        {
            using var service = Loaded();
            AssertAnswer("ok", "i'm here", await service.Send("api-name", "sethost", "store", "dev", "address", "host2"));
            // The status now ends with the new host. "args " has nothing after it because Init was
            // not called.
            Assert.EndsWith("at host2 args ", (await service.Send("api-name", "getstatus", "store", "dev", "key", "k1"))["message"]);
        }

        [Fact]
        public async Task LibrariesAreDestroyedRemovedAndCleared()
        {
            using var service = Loaded();
            await service.Send("api-name", "loadmodel", "store", "dev", "modelname", "m1");
            await service.Send("api-name", "run", "store", "dev", "key", "k1");
            // The first destroy answers a single space and the second one answers "already
            // destroy".
            AssertAnswer("ok", " ", await service.Send("api-name", "destroylibrary", "store", "dev"));
            AssertAnswer("ok", "already destroy", await service.Send("api-name", "destroylibrary", "store", "dev"));
            await service.Send("api-name", "calllibrary", "path", LibraryPath, "store", "dev");
            await service.Send("api-name", "callmethod", "store", "dev", "session", "s1", "jsonargs", "{}");
            // Removing with a session reports that session's call count and then drops the store
            // itself, as the next exists check shows.
            AssertAnswer("ok", "s1 terminated after 1 calls", await service.Send("api-name", "remove", "store", "dev", "session", "s1"));
            AssertAnswer("failed", "not exists:dev", await service.Send("api-name", "exists", "store", "dev"));
            await service.Send("api-name", "calllibrary", "path", LibraryPath, "store", "dev2");
            // Clear answers with only a result key and no message.
            Assert.Equal(new Dictionary<string, string> { { "result", "ok" } }, await service.Send("api-name", "clear"));
            // After clear, dev2 is gone and the list is empty.
            AssertAnswer("ok", "", await service.Send("api-name", "getlist"));
        }
    }
}
