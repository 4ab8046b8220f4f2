/*
 * Hosts a gRPC service that loads plugin assemblies at run time and drives them by method name
 * through reflection. SendStream reads JSON messages from a client stream, turns each one into a
 * LibActionMessage of string pairs and hands it to Action. Action switches on api-name, looks up a
 * loaded helper object in the static store by its store name and invokes a method of that name on
 * it. calllibrary fills the store and destroylibrary, remove and clear empty it, so most other
 * commands answer failed until a library has been loaded under the same store name. BeatStream
 * ties the process lifetime to a heartbeat stream, and every reply is a result/message string
 * dictionary serialized back to JSON.
 */
using Grpc.Core;
using PortService;
using Serilog;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace PortService.Services
{
    /// <summary>
    /// Instance fields such as recvtime and opened_mmap belong to one QueryService object, while
    /// store and _lock are static, so loaded libraries are shared by every instance the host
    /// creates and outlive any single call.
    /// </summary>
    public class QueryService : StreamQuery.StreamQueryBase
    {
        /// <summary>
        /// Flat view of one request: the JSON object in StreamRequest.Message is deserialized
        /// straight into these string pairs, so every value must be a JSON string for
        /// System.Text.Json to accept it. The properties index directly and throw
        /// KeyNotFoundException on a missing key, while the Get methods below fall back to an empty
        /// string, false or zero.
        /// </summary>
        public class LibActionMessage : Dictionary<string, string>
        {
            /// <summary>
            /// Reads the "path" key with the indexer, so a message without it throws; calllibrary
            /// uses GetPath("path") instead, which also resolves the value to a full path.
            /// </summary>
            public string RelationPath
            {
                get
                {
                    return this["path"];
                }
            }
            /// <summary>
            /// Indexer read of "store"; Action reads the same key through GetValue, so commands
            /// without a store name get an empty name rather than an exception.
            /// </summary>
            public string Store_name
            {
                get
                {
                    return this["store"];
                }
            }
            /// <summary>
            /// Selects the branch in Action and decides in SendStream whether a message is logged
            /// or counted as a heartbeat. The indexer throws when "api-name" is absent; inside
            /// Action that lands in the catch and becomes a system exception reply.
            /// </summary>
            public string API_Name
            {
                get
                {
                    return this["api-name"];
                }
            }
            /// <summary>
            /// Resolves the value with Path.GetFullPath, which makes relative paths absolute
            /// against the current working directory and collapses . and .. segments; calllibrary
            /// relies on that normalized form for its folder check. A missing key gives an empty
            /// string without calling GetFullPath, which would reject an empty path.
            /// </summary>
            public string GetPath(string key)
            {
                if (this.ContainsKey(key))
                {
                    return Path.GetFullPath(this[key]);
                }
                return "";
            }
            /// <summary>
            /// Tolerant lookup that Action uses for command arguments: a missing key yields an
            /// empty string, so library methods receive "" rather than null for absent arguments.
            /// </summary>
            public string GetValue(string key)
            {
                if (this.ContainsKey(key))
                {
                    return this[key];
                }
                return "";
            }
            /// <summary>
            /// Uses bool.TryParse, which accepts "true" or "false" in any letter case with
            /// surrounding whitespace; "1", "yes", an empty value or a missing key all give false.
            /// </summary>
            public bool GetValueBool(string key)
            {
                if (this.ContainsKey(key))
                {
                    string str = this.GetValue(key);
                    bool r;
                    if(bool.TryParse(str,out r))
                    {
                        return r;
                    }
                }
                return default(bool);
            }
            /// <summary>
            /// A missing key reaches int.TryParse as an empty string and so gives 0, as do text
            /// such as "abc" and values past Int32 range such as "3000000000"; "42" gives 42.
            /// debugging passes this value as its flag argument.
            /// </summary>
            public int GetValueInt(string key)
            {
                string str = this.GetValue(key);
                int i;
                if(int.TryParse(str,out i))
                {
                    return i;
                }
                return default(int);
            }
            /// <summary>
            /// Renders each pair as "key: value" on its own line in dictionary enumeration order;
            /// for example {store: a, api-name: run} becomes the lines "store: a" and "api-name:
            /// run", each ended by Environment.NewLine.
            /// </summary>
            internal string ToText()
            {
                StringBuilder txt = new StringBuilder();
                foreach(var kv in this)
                {
                    txt.Append(kv.Key).Append(": ").Append(kv.Value).Append(Environment.NewLine);
                }
                return txt.ToString();
            }
        }
        /// <summary>
        /// Initial capacity for the store dictionary, passed with the processor count as its
        /// concurrency level; it sizes the table up front and does not cap how many libraries can
        /// be stored.
        /// </summary>
        const int store_size = 255;
        const string logsource = "portservice";
        /// <summary>
        /// Maps store names to the helper objects registered by calllibrary; every other command
        /// finds its target here by the message's "store" value. It is a ConcurrentDictionary seen
        /// through IDictionary, so Add throws ArgumentException when the name is already present
        /// and Remove returns false when it is not.
        /// </summary>
        static IDictionary<string,object> store = new System.Collections.Concurrent.ConcurrentDictionary<string, object>(Environment.ProcessorCount, store_size);
        Dictionary<string, Lib> dllptrs = new Dictionary<string, Lib>();
        /// <summary>
        /// Guards recvtime between the heartbeat branch of SendStream, which writes it, and
        /// DelayTime, which reads it.
        /// </summary>
        Mutex m_mutex = new Mutex();
        /// <summary>
        /// Time of the last "areyouthere" message handled by this instance, starting at
        /// construction time.
        /// </summary>
        DateTime recvtime { get; set; } = DateTime.Now;
        /// <summary>
        /// List that destroylibrary removes a store name from after the library's Stop call returns
        /// "ok".
        /// </summary>
        List<string> opened_mmap = new List<string>();
        /// <summary>
        /// Serializes the clear command's sweep of the store; the other commands in Action do not
        /// take this lock.
        /// </summary>
        static readonly object _lock = new object();

        public QueryService()
        {
            
        }
        /// <summary>
        /// Seconds since the last heartbeat, for example 2.5 when the last "areyouthere" arrived
        /// two and a half seconds ago; the mutex is released in finally so a throwing read cannot
        /// leave it held.
        /// </summary>
        public double DelayTime
        { 
            get
            {
                m_mutex.WaitOne();
                try{
                    var t = (DateTime.Now - recvtime);
                    return t.TotalSeconds;
                }
                finally{
                    m_mutex.ReleaseMutex();
                }
            }
        }
        /// <summary>
        /// Builds &lt;LocalApplicationData&gt;/port/logs/service and creates it on first read,
        /// together with any missing parent folders, so callers can write into the returned folder
        /// straight away.
        /// </summary>
        public static string DefaultServiceLogPath
        {
            get
            {
                var service_path = Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"port","logs","service");
                if (!Path.Exists(service_path))
                {
                    Directory.CreateDirectory(service_path); // ensured
                }
                return service_path;
            }            
        }
        /// <summary>
        /// Drains the whole request stream before replying. Each message is handled in turn, but
        /// resp is reused, so only the Key and result of the last message are written to the
        /// response stream and returned. A stream with no messages produces a reply whose Key and
        /// Message are both empty.
        /// </summary>
        public override Task<StreamResponse> SendStream(
        IAsyncStreamReader<StreamRequest> requestStream,
        IServerStreamWriter<StreamResponse> responseStream,
        ServerCallContext context)
        {
            StreamResponse resp = new StreamResponse(){Key="",Message =""};
            try
            {                
                // The reading loop runs on a thread-pool task and the handler blocks on it with
                // Wait, so the call thread stays occupied until the client completes its side of
                // the stream.
                var task = Task.Run(async () =>
                {
                    await foreach(var message in requestStream.ReadAllAsync())
                    {
                        resp.Key = message.Key;
                        if (message.Message != null)
                        {
                            // A message that is not a JSON object of string values makes
                            // Deserialize throw, which ends the loop; a JSON null gives a null
                            // result and that message is skipped.
                            var action_message = JsonSerializer.Deserialize<LibActionMessage>(message.Message);
                            if(action_message != null)
                            {    
                                // Action's dictionary is serialized back to JSON text, for example
                                // {"result":"ok","message":"i'm here"} for a heartbeat.
                                resp.Message = JsonSerializer.Serialize(Action(action_message));
                                // API_Name is read after Action has already run; heartbeats are
                                // kept out of the log and refresh recvtime instead, while every
                                // other command is logged with its raw request and reply.
                                if(action_message.API_Name != "areyouthere")
                                {
                                    Log.Information("[RECV]" + message.Message);
                                    Log.Information("[SEND]" + resp.Message);
                                }
                                else{
                                    /* update receive heartbeat time */
                                    m_mutex.WaitOne();
                                    recvtime = DateTime.Now;
                                    m_mutex.ReleaseMutex();
                                }                                                                
                                
                            }
                        }                        
                    }
                });
                // Wait rethrows any failure of the loop wrapped in an AggregateException; its
                // message is what the catch logs, and in that case nothing is written to
                // responseStream.
                task.Wait();
                // The single write happens only after the read loop ends; it is waited on so a
                // failed write is caught below like any handler error.
                responseStream.WriteAsync(resp).Wait();
            }
            catch (Exception ex)
            {         
                // Errors are logged at information level with only their message text, and the
                // method still returns resp as filled so far.
                Log.Information("[ERROR]" + ex.Message);
            }            
            // The same resp object that was written is also returned as the call's result, as an
            // already completed task.
            return Task.FromResult(resp);
        }
        /// <summary>
        /// Answers every heartbeat frame with an empty StreamBeatResponse. When the client closes
        /// the stream, cancels the call or the stream fails, the finally block logs the disconnect
        /// and ends the whole process with exit code 0, so the service lives only as long as its
        /// heartbeat client stays connected.
        /// </summary>
        public override async Task BeatStream(
            IAsyncStreamReader<StreamBeatRequest> requestStream,
            IServerStreamWriter<StreamBeatResponse> responseStream,
            ServerCallContext context)
        {
            Log.Information("[BEAT]Client connected.");
            try
            {
                // MoveNext with the call's cancellation token throws once the call is cancelled;
                // that goes through the catch and then takes the same exit path as a normal end of
                // stream.
                while (await requestStream.MoveNext(context.CancellationToken))
                {
                    StreamBeatResponse response = new StreamBeatResponse();                    
                    await responseStream.WriteAsync(response);
                }                
            }
            catch (Exception ex)
            {                
                Log.Information("[BEAT]Error: " + ex.Message);
            }
            finally
            {   
                Log.Information("[BEAT]Client disconnected.");
                Environment.Exit(0);
            }
        }       
        /// <summary>
        /// Dispatches one command by api-name and always answers with a string dictionary holding
        /// at least "result". Most branches look up the object stored under the message's store
        /// name and call a public method on it by name through reflection, so a library only has to
        /// expose matching method names, not a shared interface. An absent method or a null return
        /// leads to a failed reply, and a thrown exception becomes a "system exception failed"
        /// reply.
        /// </summary>
        public Dictionary<string,string> Action(LibActionMessage message)
        {
            // Read once with GetValue, so commands that take no store name see an empty string,
            // and lookups with it simply miss.
            var store_name = message.GetValue("store");
            try
            {
            // Reflection calls here use GetMethod by name alone: if a library type has several
            // public overloads of that name, GetMethod throws AmbiguousMatchException. Exceptions
            // thrown inside an invoked method arrive wrapped in TargetInvocationException, and
            // both kinds reach the catch at the end.
            switch(message.API_Name)
            {
                case "areyouthere":
                {
                    // Heartbeat branch. The first Collect queues unreachable objects with
                    // finalizers, WaitForPendingFinalizers runs those finalizers, and the second
                    // Collect reclaims what they released; this full collection runs on every
                    // heartbeat the client sends.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();                                       
                    return new Dictionary<string,string>{
                        { "result", "ok" },
                        { "message", "i'm here" }                        
                    };
                }
#region "special commands"                
                case "sethost":
                {
                    var address = message.GetValue("address");
                    // Updates the host of an already loaded library by invoking its SetHost with
                    // the "address" value; the reply is ok even when the store name is unknown or
                    // the object has no SetHost method.
                    if (store.TryGetValue(store_name, out var dll))
                    {
                        dll?.GetType()?.GetMethod("SetHost")?.Invoke(dll, new object[]{ address });
                    }
                    return new Dictionary<string,string>{
                        { "result", "ok" },
                        { "message", "i'm here" }                        
                    };
                }
                case "exists":
                {
                    // Reports whether a library is registered under the store name; the stored
                    // object itself is not called.
                    if (store.ContainsKey(store_name))
                    {
                        return new Dictionary<string,string>{
                            { "result", "ok" },
                            { "message", "exists " + store_name }                        
                        };
                    }
                    return new Dictionary<string,string>{
                        { "result", "failed" },
                        { "message", "not exists:" + store_name }                        
                    };
                }                
#endregion
                case "getlist":
                {
                    // Lists every registered store name joined by commas, for example "a,b"; with
                    // an empty store the message is an empty string.
                    return new Dictionary<string,string>{
                        { "result", "ok" },
                        { "message", string.Join(",",store.Keys) ?? "" }                        
                    };
                }
                case "setmemorydata":
                {
                    // Default reply for the paths below that set nothing else: a size that does
                    // not parse as an integer, a stored null, or a SetMemoryData call whose return
                    // value is not a string.
                    var result = new Dictionary<string,string>{
                        { "result", "failed" },
                        { "message", "filaed-setmemorydata" }                        
                    };
                    if (store.Keys.Contains(store_name))
                    {
                        object dll = store[store_name];
                        if(dll != null)
                        {                                     
                            int size_val;   
                            // size must parse as an Int32; "1024" is passed on as 1024, while "1k"
                            // or a missing size leaves the default failed reply.
                            if(int.TryParse(message.GetValue("size"),out size_val))
                            {
                                // The library receives the store name and the size, and its string
                                // reply decides the outcome.
                                var v=dll?.GetType()?.GetMethod("SetMemoryData")?.Invoke(dll,new object[]{store_name,size_val});                                
                                var str = v as string;
                                if(str != null)
                                {                                    
                                    // Success is judged by text: a reply such as "ok" becomes the
                                    // message under result ok, while any reply containing the
                                    // lowercase substring "failed", such as "alloc failed", is
                                    // passed back under a failed result.
                                    if (!str.Contains("failed"))
                                    {
                                        result = new Dictionary<string,string>{
                                            { "result", "ok" },
                                            { "message", $"{v}" }
                                        };                                        
                                    }
                                    else{
                                        result = new Dictionary<string,string>{
                                            { "result", "failed" },
                                            { "message", str ?? "" }                        
                                        };
                                    }
                                }                                
                            }
                        }    
                    }
                    else
                    {
                        result = new Dictionary<string,string>{
                            { "result", "failed" },
                            { "message", "not allocated relation object" }                        
                        };
                    }
                    return result;
                }
                case "getmemorydata":
                {
                    // Stays as the reply when the stored value is null, GetMemoryData is absent,
                    // or it returns null or an empty string.
                    var result = new Dictionary<string,string>{
                        { "result", "failed" },
                        { "message", "filaed-getmemorydata" }                        
                    };
                    if (store.Keys.Contains(store_name))
                    {
                        object dll = store[store_name];
                        if(dll != null)
                        {                            
                            // Passes the store name and the message's "key" value. Any non-null,
                            // non-empty result is turned into text by string interpolation, so
                            // non-string return values are accepted too.
                            var v=dll?.GetType()?.GetMethod("GetMemoryData")?.Invoke(dll,new object[]{store_name,message.GetValue("key")});                            
                            if(v != null && v as string != string.Empty)
                            {
                                result = new Dictionary<string,string>{
                                    { "result", "ok" },
                                    { "message", $"{v}" }
                                };
                            }
                        }    
                    }
                    else
                    {
                        result = new Dictionary<string,string>{
                            { "result", "failed" },
                            { "message", "not allocated relation object" }                        
                        };
                    }
                    return result;
                }                
                case "loadgetmessages":
                {
                    // The three load*messages branches and loadenumcodelist share one pattern: the
                    // stored object's method is called with the store name as its only argument,
                    // and any non-null return becomes an ok reply with that value as text.
                    if (store.Keys.Contains(store_name))
                    {                        
                        var dll = store[store_name];
                        if (dll != null)
                        {
                            // GetGetMessages is called here with the store name; callgetmessage
                            // calls the same method with the message's "message" value instead.
                            var result=dll?.GetType()?.GetMethod("GetGetMessages")?.Invoke(dll,new object[]{store_name});
                            if (result != null)
                            {
                                return new Dictionary<string, string>{
                                    { "result", "ok" },
                                    { "message", $"{result}" }
                                };
                            }                       
                        }
                    }
                    return new Dictionary<string, string>{
                        { "result", "failed" },
                        { "message", "not exists " + store_name }                        
                    };
                }
                case "loadsetmessages":
                {
                    if (store.Keys.Contains(store_name))
                    {
                        var dll = store[store_name];
                        if (dll != null)
                        {   
                            // Same pattern with GetSetMessages; every failure, including an
                            // unknown store name, gets the not-support message below.
                            var result=dll?.GetType()?.GetMethod("GetSetMessages")?.Invoke(dll,new object[]{store_name});
                            if (result != null)
                            {
                                return new Dictionary<string, string>{
                                    { "result", "ok" },
                                    { "message", $"{result}" }
                                };
                            }                       
                        }
                    }
                    return new Dictionary<string, string>{
                        { "result", "failed" },
                        { "message", "not support loadsetmessages" }                        
                    };
                }
                case "loadmapmessages":
                {
                    if (store.Keys.Contains(store_name))
                    {
                        var dll = store[store_name];
                        if (dll != null)
                        {                          
                            // Same pattern with GetMappingMessages.
                            var result=dll?.GetType()?.GetMethod("GetMappingMessages")?.Invoke(dll,new object[]{store_name});
                            if (result != null)
                            {
                                return new Dictionary<string, string>{
                                    { "result", "ok" },
                                    { "message", $"{result}" }
                                };
                            }                       
                        }
                    }
                    return new Dictionary<string, string>{
                        { "result", "failed" },
                        { "message", "not support loadmappingmessages" }                        
                    };
                }
                case "callhistory":
                {
                    if (store.ContainsKey(store_name))
                    {
                        var dll = store[store_name];
                        if (dll != null)
                        {
                            // CallHistory takes the "session" value only, not the store name.
                            var args = new object[]{message.GetValue("session")};                            
                            var result=dll?.GetType()?.GetMethod("CallHistory")?.Invoke(dll,args);
                            if (result != null)
                            {
                                return new Dictionary<string, string>{
                                    { "result", "ok" },
                                    { "message", $"{result}" }
                                };
                            }     
                        }                        
                    }
                    return new Dictionary<string, string>{
                        { "result", "failed" },
                        { "message", "[" + store_name + "] Not Exists" }                        
                    };
                }
                case "gethistory":
                {
                    // gethistory has no handler in this dispatcher and always answers failed,
                    // naming the command.
                    return new Dictionary<string, string>{
                        { "result", "failed" },
                        { "message", "not support " + message.API_Name }                        
                    };
                }
                case "loadenumcodelist":
                {
                    if (store.Keys.Contains(store_name))
                    {
                        var dll = store[store_name];
                        if (dll != null)
                        {    
                            // GetEnumCodeList takes the store name like the load*messages
                            // branches, and its return is converted with ToString.
                            var result=dll?.GetType()?.GetMethod("GetEnumCodeList")?.Invoke(dll,new object[]{store_name});                            
                            if (result != null)
                            {
                                return new Dictionary<string, string>{
                                    { "result", "ok" },
                                    { "message", result.ToString()??"" }
                                };
                            }                       
                        }
                    }
                    return new Dictionary<string, string>{
                        { "result", "failed" },
                        { "message", "not support loadenumcodelist" }                        
                    };
                }
                case "calllibrary":
                {
                    // GetPath returns the normalized full path, so a request such as
                    // <base>/../other.dll becomes a path outside the base folder and fails the
                    // prefix check below; a missing "path" gives an empty string, which fails it
                    // as well. A failed check or a missing file falls through to the "not exists"
                    // reply.
                    var dll_path = message.GetPath("path");
                    Log.Information("[READ]" + dll_path);
                    /* libraries load only from the service's own folder */
                    if(dll_path.StartsWith(AppContext.BaseDirectory, OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal)
                        && System.IO.File.Exists(dll_path))
                    {
                        Log.Information("Assembly LoadFrom : " + dll_path);
                        // Assembly.LoadFrom loads into the default context, where the assembly
                        // stays loaded for the rest of the process; removing the store entry later
                        // does not unload it.
                        Assembly? assembly = Assembly.LoadFrom(dll_path);
                        if (assembly == null)
                        {
                            return new Dictionary<string,string>{
                                { "result", "failed" },
                                { "message", "calllibrary assembly is null (call point : "+dll_path+")" }                        
                            };
                        }
                        // GetTypes throws ReflectionTypeLoadException when some types cannot be
                        // loaded, for example because a referenced assembly is missing, and that
                        // reaches the outer catch rather than this empty-type check.
                        Type[] types = assembly.GetTypes();
                        if(types.Length == 0)
                        {
                            return new Dictionary<string,string>{
                                { "result", "failed" },
                                { "message", "not exists type.pelase check ref-dll" }                        
                            };
                        }
                        // Set once any attribute on any type yields a helper that was added to the
                        // store.
                        bool success = false;                        
                        foreach(Type t in types)
                        {
                            object? instance = null;
                            try
                            {
                                // Only types with a public parameterless constructor produce an
                                // instance; the instance itself is not kept and only marks the
                                // type as one whose attributes are examined.
                                instance = Activator.CreateInstance(t);
                            }
                            catch(Exception)
                            {
                                /* a type that cannot be created, such as an interface or a static class, holds no library */
                            }
                            if (instance != null)
                            {
                                /* if library has library attribute */
                                foreach(var attrib in t.GetCustomAttributes(false))
                                {
                                    try
                                    {                                     
                                        // Each attribute is read through dynamic: an attribute
                                        // type without a public Helper property throws a binder
                                        // exception, which the catch below prints and skips, so
                                        // only attributes exposing Helper take part.
                                        dynamic? helper_obj=((dynamic?)attrib)?.Helper;
                                        var method_info = helper_obj?.GetType()?.GetMethod("SetKey");
                                        if(method_info != null)
                                        {
                                            // SetKey receives the store name before the helper is
                                            // stored, and SetHost receives the "address" value
                                            // only when one was sent; a helper without SetHost is
                                            // still stored.
                                            method_info.Invoke(helper_obj,new object[]{store_name});
                                            var url=message.GetValue("address");  
                                            if(!string.IsNullOrEmpty(url))
                                            {
                                                var helper_method_info=helper_obj?.GetType()?.GetMethod("SetHost");
                                                if(helper_method_info != null)
                                                {
                                                    helper_method_info.Invoke(helper_obj,new object[]{url});
                                                }
                                            }
                                            if(helper_obj != null)
                                            {
                                                // The helper object, not the created type instance,
                                                // becomes the store entry that later commands call
                                                // into. A second helper for the same store name, or
                                                // a name already registered by an earlier
                                                // calllibrary, makes Add throw; the first case keeps
                                                // success from the first helper, while the second
                                                // leaves success false and the request answers
                                                // failed.
                                                store.Add(store_name,helper_obj);
                                                success = true;                                        
                                            }
                                        }
                                    }
                                    catch(Exception ex)
                                    {
                                        // Failures for one attribute go to the console, not the
                                        // Serilog log, and the scan continues with the next
                                        // attribute.
                                        Console.WriteLine(ex.ToString());
                                    }                                                                        
                                }
                            }
                        }
                        if(success)
                        {
                            return new Dictionary<string,string>{
                                { "result", "ok" },
                                { "message", "load compelete " + dll_path + " : " + store_name}                        
                            };
                        }
                    }
                    // Also reached when the assembly loaded but no attribute produced a helper, so
                    // the "not exists" text does not by itself mean the file was missing.
                    return new Dictionary<string,string>{
                        { "result", "failed" },
                        { "message", "not exists:" + dll_path }                        
                    };
                }
                case "destroylibrary":
                {
                    // Stops a library through its Stop method, passing the store name, and drops
                    // it from the store only when Stop returns exactly "ok"; any other non-null
                    // return answers failed and keeps the entry.
                    if (store.TryGetValue(store_name, out var inst))
                    {
                        if (inst != null)
                        {
                            object?[]? args = new object[] { store_name };
                            Type? type = inst.GetType();
                            if (type != null)
                            {
                                MethodInfo? methodInfo = type.GetMethod("Stop");
                                if (methodInfo != null)
                                {
                                    object? val = methodInfo.Invoke(inst, args);
                                    if (val != null)
                                    {
                                        if (val.ToString() == "ok")
                                        {
                                            opened_mmap.Remove(store_name);
                                            store.Remove(store_name);
                                            return new Dictionary<string, string>{
                                                { "result", "ok" },
                                                { "message", " " }
                                            };
                                        }
                                        else
                                        {
                                            return new Dictionary<string, string>{
                                                { "result", "failed" },
                                                { "message", " " }
                                            };
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Reached when the name is unknown, the entry is null, the object has no Stop
                    // method or Stop returns null; the reply is ok in each of these cases, and an
                    // object without Stop stays in the store.
                    return new Dictionary<string,string>{
                        { "result", "ok" },
                        { "message", "already destroy" }                        
                    };
                }
                case "loadmodel":
                {
                    if (store.ContainsKey(store_name))
                    {
                        var dll = store[store_name];
                        if (dll != null)
                        {
                            // LoadModel receives only the "modelname" value.
                            var args = new object[]{ message.GetValue("modelname") };
                            MethodInfo? methodInfo = dll.GetType().GetMethod("LoadModel");
                            if (methodInfo != null)
                            {
                                var val = methodInfo.Invoke(dll, args);
                                if (val != null)
                                {
                                    var v = val.ToString();
                                    // A return containing "failed" gives a failed reply with that
                                    // text; otherwise the return text itself goes into "result",
                                    // so a library answering "ok" yields result ok and message
                                    // "run <store>". A null return falls through to the Not Exists
                                    // reply.
                                    if (v?.IndexOf("failed") >= 0)
                                    {
                                        return new Dictionary<string, string>{
                                        { "result", "failed" },
                                        { "message", v??"" }
                                    };
                                    }
                                    return new Dictionary<string, string>{
                                    { "result", v??"" },
                                    { "message", "run " + store_name }
                                };
                                }
                            }
                        }
                    }
                    return new Dictionary<string, string>{
                        { "result", "failed" },
                        { "message", "[" + store_name + "] Not Exists" }                        
                    };
                }
                case "run":
                {
                    if (store.ContainsKey(store_name))
                    {
                        var dll = store[store_name];
                        if (dll != null)
                        {
                            // Run receives the "key" value first and the store name second.
                            var args = new object[]{ message.GetValue("key"), store_name };                            
                            MethodInfo? methodInfo = dll.GetType().GetMethod("Run");
                            if(methodInfo != null)
                            {
                                var val=methodInfo.Invoke(dll,args);
                                if(val != null)
                                {
                                    var v = val.ToString();
                                    // Same text rule as loadmodel: any return containing the
                                    // lowercase substring "failed" is passed back as a failed
                                    // reply carrying that text.
                                    if (v?.IndexOf("failed") >= 0)
                                    {
                                        return new Dictionary<string, string>{
                                            { "result", "failed" },
                                            { "message", v??"" }
                                        };
                                    }
                                    // result carries the library's own text rather than a fixed
                                    // "ok"; for example a return of "done" yields result "done"
                                    // and message "run <store>".
                                    return new Dictionary<string, string>{
                                        { "result", v??"" },
                                        { "message", "run " + store_name }
                                    };
                                }                            
                            }
                        }                        
                    }
                    return new Dictionary<string,string>{
                        { "result", "failed" },
                        { "message", "[" + store_name + "] Not Exists" }                        
                    };
                }
                
                case "debugging":
                {
                    if (store.ContainsKey(store_name))
                    {
                        var dll = store[store_name];
                        if (dll != null)
                        {
                            // Debugging receives the "key" value and the flag as an Int32 from
                            // GetValueInt, so a missing or non-numeric flag is passed as 0.
                            var args = new object[]{ message.GetValue("key"), message.GetValueInt("flag") };                            
                            MethodInfo? methodInfo = dll.GetType().GetMethod("Debugging");
                            if(methodInfo != null)
                            {
                                var val=methodInfo.Invoke(dll,args);
                                if(val != null)
                                {
                                    // Unlike run, no "failed" text check is made; whatever
                                    // Debugging returns is copied into result.
                                    return new Dictionary<string, string>{
                                        { "result", val.ToString()??"" },
                                        { "message", "debugging " + store_name }
                                    };
                                }                            
                            }
                        }                        
                    }
                    return new Dictionary<string,string>{
                        { "result", "failed" },
                        { "message", "[" + store_name + "] Not Exists" }                        
                    };
                }
                case "getstatus":
                {
                    if (store.ContainsKey(store_name))
                    {
                        var dll = store[store_name];
                        if (dll != null)
                        {
                            // GetStatus receives the "key" value, and its text is returned as the
                            // message under result ok.
                            var args = new object[]{ message.GetValue("key") };                            
                            MethodInfo? methodInfo = dll.GetType().GetMethod("GetStatus");
                            if(methodInfo != null)
                            {
                                var val=methodInfo.Invoke(dll,args);
                                if(val != null)
                                {
                                    return new Dictionary<string, string>{
                                        { "result", "ok" },
                                        { "message", val.ToString()??"" }
                                    };
                                }                            
                            }
                        }                        
                    }
                    return new Dictionary<string,string>{
                        { "result", "failed" },
                        { "message", "[" + store_name + "] Not Exists" }                        
                    };
                }                
                case "getmatching":
                {
                    if (store.ContainsKey(store_name))
                    {
                        var dll = store[store_name];
                        if (dll != null)
                        {
                            // GetMatching receives the "session" value, and its return text goes
                            // into result rather than message.
                            var args = new object[]{ message.GetValue("session") };
                            MethodInfo? methodInfo = dll.GetType().GetMethod("GetMatching");
                            if(methodInfo != null)
                            {
                                var val=methodInfo.Invoke(dll,args);
                                if(val != null)
                                {
                                    return new Dictionary<string, string>{
                                        { "result", val.ToString()??"" },
                                        { "message", "run " + store_name }
                                    };
                                }                            
                            }
                            // Reached both when the stored object has no GetMatching method and
                            // when the method returns null.
                            return new Dictionary<string, string>{
                                { "result", "failed" },
                                { "message", "unsupport method GetMatching"}
                            };
                        }                        
                    }
                    return new Dictionary<string,string>{
                        { "result", "failed" },
                        { "message", "[" + store_name + "] Not Exists" }                        
                    };
                }
                case "callmessage":
                {
                    // callmessage has no handler and always answers failed with the Not Exists
                    // text, whatever the store name.
                    return new Dictionary<string,string>{
                        { "result", "failed" },
                        { "message", "[" + store_name + "] Not Exists" }                        
                    };
                }
                case "callvalid":
                {
                    if (store.ContainsKey(store_name))
                    {
                        var dll = store[store_name];
                        if (dll != null)
                        {
                            // CallValid, like CallMethod below, receives the "session" and
                            // "jsonargs" values as two strings; the JSON text is handed on
                            // unparsed.
                            var args = new object[]{ message.GetValue("session"), message.GetValue("jsonargs") };                            
                            var t = dll.GetType();
                            if(t != null)
                            {
                                // A missing CallValid method and a null return both produce the
                                // "result is null" reply below, since the null-conditional chain
                                // yields null in both cases.
                                var v=t?.GetMethod("CallValid")?.Invoke(dll,args);
                                if (v != null)
                                {
                                    return new Dictionary<string, string>{
                                        { "result", "ok" },
                                        { "message", v.ToString()??"" }
                                    };
                                }
                                else{
                                    return new Dictionary<string, string>{
                                        { "result", "failed" },
                                        { "message", "[CallValid]["+store_name+"] result is null"}
                                    };
                                }
                            }
                            else{
                                return new Dictionary<string, string>{
                                    { "result", "failed" },
                                    { "message", "[CallValid]["+store_name+"] type is null"}
                                };
                            }
                        }
                        else{
                            return new Dictionary<string, string>{
                                    { "result", "failed" },
                                    { "message", "[CallValid]["+store_name+"] not exists"}
                                };
                        }
                    }
                    return new Dictionary<string,string>{
                        { "result", "failed" },
                        { "message", "[CallValid][" + store_name + "] Not Exists" }                        
                    };
                }
                case "callmethod":
                {
                    if (store.ContainsKey(store_name))
                    {
                        var dll = store[store_name];
                        if (dll != null)
                        {
                            var args = new object[]{ message.GetValue("session"), message.GetValue("jsonargs") };                            
                            var t = dll.GetType();
                            if(t != null)
                            {
                                // Any null along this chain, including a missing CallMethod
                                // method, ends at the single failure reply after this branch.
                                var v=t?.GetMethod("CallMethod")?.Invoke(dll,args);
                                if (v != null)
                                {
                                    return new Dictionary<string, string>{
                                        { "result", "ok" },
                                        { "message", v.ToString()??"" }
                                    };
                                }
                            }
                        }                        
                    }
                    return new Dictionary<string,string>{
                        { "result", "failed" },
                        { "message", "[CallMethod][" + store_name + "] Not Exists" }                        
                    };
                }
                case "callinit":
                {
                    if (store.ContainsKey(store_name))
                    {
                        var dll = store[store_name];
                        if (dll != null)
                        {                            
                            // Only argstype "array" is accepted; any other value, including a
                            // missing one, answers invalid arguments.
                            var argstype=message.GetValue("argstype");
                            if(argstype == "array")
                            {
                                // The "args" value is split on commas into one string array passed
                                // as Init's single parameter; for example "a,b,c" becomes ["a",
                                // "b", "c"], and an empty or missing value becomes an array
                                // holding one empty string.
                                var args = new object[]{ message.GetValue("args").Split(",") };
                                var t = dll.GetType();
                                if(t != null)
                                {
                                    var v=t?.GetMethod("Init")?.Invoke(dll,args);
                                    if (v != null)
                                    {
                                        // Init must return a bool: true answers ok and false
                                        // answers failed, while a return of another type makes
                                        // this cast throw InvalidCastException, which the outer
                                        // catch turns into a system exception reply.
                                        if((bool)v)
                                        {
                                            return new Dictionary<string, string>{
                                                { "result", "ok" },
                                                { "message", "initialization" }
                                            };
                                        }
                                        return new Dictionary<string, string>{
                                            { "result", "failed" },
                                            { "message", "initialization failed" }
                                        };
                                    }
                                    // Returned when Init is missing or returns null.
                                    return new Dictionary<string, string>{
                                        { "result", "failed" },
                                        { "message", "invalid package object" }
                                    };                                    
                                }
                                return new Dictionary<string, string>{
                                    { "result", "failed" },
                                    { "message", "invalid type casting" }
                                };
                            }
                            return new Dictionary<string, string>{
                                { "result", "failed" },
                                { "message", "invalid arguments" }
                            };                            
                        }
                        return new Dictionary<string,string>{
                            { "result", "failed" },
                            { "message", "initialization failed" }                        
                        };                        
                    }                    
                    return new Dictionary<string,string>{
                        { "result", "failed" },
                        { "message", "[" + store_name + "] Not Exists" }                        
                    };
                }
                case "callgetmessage":
                {
                    if (store.ContainsKey(store_name))
                    {
                        var dll = store[store_name];
                        if (dll != null)
                        {
                            // GetGetMessages is called with the message's "message" value here,
                            // whereas loadgetmessages passes the store name.
                            var args = new object[]{ message.GetValue("message") };                            
                            var v=dll?.GetType()?.GetMethod("GetGetMessages")?.Invoke(dll, args);
                            if (v != null)
                            {
                                return new Dictionary<string, string>{
                                    { "result", "ok" },
                                    { "message", v.ToString()??"" }
                                };
                            }
                        }                        
                    }
                    return new Dictionary<string,string>{
                        { "result", "failed" },
                        { "message", "[" + store_name + "] Not Exists" }                        
                    };
                }
                case "callsetmessage":
                {
                    if (store.ContainsKey(store_name))
                    {
                        var dll = store[store_name];
                        if (dll != null)
                        {
                            // CallSetMessage receives the "message" and "setvalue" values as two
                            // strings, and any non-null return is sent back as text under result
                            // ok.
                            var args = new object[]{ message.GetValue("message"), message.GetValue("setvalue") };                            
                            var t = dll.GetType();
                            if(t != null)
                            {
                                var v=t?.GetMethod("CallSetMessage")?.Invoke(dll,args);
                                if (v != null)
                                {
                                    return new Dictionary<string, string>{
                                        { "result", "ok" },
                                        { "message", v.ToString()??"" }
                                    };
                                }  
                            }                                                      
                        }                        
                    }
                    return new Dictionary<string,string>{
                        { "result", "failed" },
                        { "message", "[" + store_name + "] Not Exists" }                        
                    };
                }
                case "remove":
                {
                    if (store.ContainsKey(store_name))
                    {
                        var dll = store[store_name];
                        if (dll != null)
                        {
                            // Terminated receives the "session" value; once it returns non-null,
                            // the entry is removed from the store and the returned text becomes
                            // the message. Unlike destroylibrary, the store name is not removed
                            // from opened_mmap, and nothing is disposed.
                            var args = new object[]{ message.GetValue("session") };                            
                            var t = dll.GetType();
                            if(t != null)
                            {
                                var methodInfo=t.GetMethod("Terminated");
                                if(methodInfo != null)
                                {
                                    var b=methodInfo.Invoke(dll,args);
                                    if(b != null)
                                    {
                                        var r=b.ToString();
                                        if (r != null)
                                        {
                                            // If another request removed the entry between the
                                            // lookup and this call, Remove returns false and the
                                            // reply is the Not Exists failure.
                                            if (store.Remove(store_name))
                                            {
                                                return new Dictionary<string, string>{
                                                    { "result", "ok" },
                                                    { "message", r}
                                                }; 
                                            }
                                        }
                                        
                                    }
                                }
                            }                                                        
                        }                        
                    }
                    return new Dictionary<string,string>{
                        { "result", "failed" },
                        { "message", "[" + store_name + "] Not Exists" }                        
                    };
                }
                case "clear":
                {
                    lock(_lock)
                    {
                        /* destroy all objects */
                        List<string> keys = new List<string>();
                        // Keys are copied into a list first so that entries can be removed while
                        // walking the copy instead of the live dictionary.
                        foreach(var key in store.Keys)
                        {
                            keys.Add(key);
                        }
                        foreach(var key in keys)
                        {                            
                            /* 기본적으로 dispose가 있어요 */
                            if (store[key] is IDisposable disposable)
                            {
                                // Objects implementing IDisposable are disposed before removal,
                                // others are only dropped, and neither Stop nor Terminated is
                                // called on any of them.
                                disposable.Dispose();
                            }
                            if(store.ContainsKey(key))
                                store.Remove(key); /* expiration */
                            
                        }
                 
                        // The reply carries only "result", with no "message" key.
                        return new Dictionary<string,string>{
                            { "result", "ok" }
                        };
                    }
                }
                case "kill":
                {
                    // The exit runs on a separate task so that this reply can still be returned;
                    // the one-second delay leaves time for SendStream to write it before
                    // Environment.Exit ends the process with code 0.
                    Task.Factory.StartNew(() => 
                    {
                        Task.Delay(1000).Wait(); // delay 1 sec...
                        Environment.Exit(0);
                    });
                    return new Dictionary<string,string>{
                        { "result", "ok" }
                    }; 
                }
                // Unknown api-name values leave the switch here and get the not-support reply at
                // the end.
                default:
                {                    
                }
                break;
            }     
            }
            catch (Exception ex)
            {
                // Unlike ordinary failures, result here is not plain "failed". The message joins
                // the exception's message with its inner exception, and for a method called
                // through Invoke that inner exception is the library's own error, so its text
                // shows the real cause.
                return new Dictionary<string,string>{
                    { "result", "system exception failed" },
                    { "message", $"{ex.Message}:{ex.InnerException}" }
                };
            }
            // Only the default branch reaches this reply, because every case above returns on all
            // of its paths.
            return new Dictionary<string,string>{
                { "result", "failed" },
                { "message", "not support " + message.API_Name }
            };
        }
    }
}
