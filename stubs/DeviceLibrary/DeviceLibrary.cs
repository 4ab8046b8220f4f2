// Stand-in for the device libraries that PortService loads with "calllibrary": no real device is
// here, so the helper keeps in memory what the calls set and answers from it. Like a real library,
// it holds a type that calllibrary cannot create: the static class Lists.
using System.Text.Json;

namespace DeviceLibrary
{
    public class LibraryAttribute : Attribute
    {
        public Helper Helper { get; } = new Helper();
    }

    [Library]
    public class Device
    {
    }

    public static class Lists
    {
        public static string Join<T>(IEnumerable<T> items)
        {
            return string.Join(",", items);
        }
    }

    public class Helper : IDisposable
    {
        string key = "";
        string host = "";
        string model = "";
        byte[] memory = new byte[0];
        string[] initArgs = new string[0];
        Dictionary<string, string> messages = new Dictionary<string, string>();
        Dictionary<string, int> debugFlags = new Dictionary<string, int>();
        HashSet<string> running = new HashSet<string>();
        Dictionary<string, List<string>> sessions = new Dictionary<string, List<string>>();

        public void SetKey(string key)
        {
            this.key = key;
        }

        public void SetHost(string host)
        {
            this.host = host;
        }

        public string SetMemoryData(string name, int size)
        {
            if (size <= 0)
            {
                return "failed: size " + size;
            }
            memory = new byte[size];
            return $"{key}: {size} bytes for {name} at {host}";
        }

        public string GetMemoryData(string name, string key)
        {
            int index;
            return int.TryParse(key, out index) && index >= 0 && index < memory.Length ? $"{name}[{index}]={memory[index]}" : "";
        }

        public string GetGetMessages(string name)
        {
            string value;
            return messages.TryGetValue(name, out value) ? $"{name}={value}" : Lists.Join(messages);
        }

        public string GetSetMessages(string name)
        {
            return Lists.Join(messages.Keys);
        }

        public string GetMappingMessages(string name)
        {
            var mapping = new List<string>();
            foreach (var message in messages.Keys)
            {
                mapping.Add($"{message}:{mapping.Count}");
            }
            return Lists.Join(mapping);
        }

        public string GetEnumCodeList(string name)
        {
            return Lists.Join(new SortedSet<string>(messages.Values));
        }

        public string CallSetMessage(string message, string setvalue)
        {
            messages[message] = setvalue;
            return $"{message}={setvalue}";
        }

        public string CallHistory(string session)
        {
            return string.Join(";", Calls(session));
        }

        public string LoadModel(string modelname)
        {
            if (string.IsNullOrEmpty(modelname))
            {
                return "failed: no model name";
            }
            model = modelname;
            return "loaded " + model;
        }

        public string Run(string key, string name)
        {
            if (model == "")
            {
                return "failed: no model loaded in " + name;
            }
            running.Add(key);
            return $"{key} runs {model}";
        }

        public string Debugging(string key, int flag)
        {
            debugFlags[key] = flag;
            return $"{key} debug {flag}";
        }

        public string GetStatus(string key)
        {
            int flag;
            debugFlags.TryGetValue(key, out flag);
            return $"{key} {(running.Contains(key) ? "running" : "stopped")} {model} debug {flag} at {host} args {string.Join(" ", initArgs)}";
        }

        public string GetMatching(string session)
        {
            return $"{session} matches {model} after {Calls(session).Count} calls";
        }

        public string CallValid(string session, string jsonargs)
        {
            Calls(session).Add("valid " + jsonargs);
            try
            {
                JsonDocument.Parse(jsonargs).Dispose();
                return $"{session}: valid {jsonargs}";
            }
            catch (JsonException)
            {
                return $"{session}: invalid {jsonargs}";
            }
        }

        public string CallMethod(string session, string jsonargs)
        {
            Calls(session).Add("method " + jsonargs);
            return $"{session} call {Calls(session).Count}: {jsonargs}";
        }

        public bool Init(string[] args)
        {
            var given = new List<string>();
            foreach (var arg in args)
            {
                if (arg != "")
                {
                    given.Add(arg);
                }
            }
            initArgs = given.ToArray();
            return initArgs.Length > 0;
        }

        public string Stop(string name)
        {
            if (running.Count == 0)
            {
                return "nothing runs in " + name;
            }
            running.Clear();
            return "ok";
        }

        public string Terminated(string session)
        {
            var count = Calls(session).Count;
            sessions.Remove(session);
            return $"{session} terminated after {count} calls";
        }

        public void Dispose()
        {
            running.Clear();
            sessions.Clear();
        }

        List<string> Calls(string session)
        {
            List<string> calls;
            if (!sessions.TryGetValue(session, out calls))
            {
                calls = new List<string>();
                sessions[session] = calls;
            }
            return calls;
        }
    }
}
