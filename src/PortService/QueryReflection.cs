#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pbr = global::Google.Protobuf.Reflection;

namespace PortService {

  /// <summary>Holder for reflection information generated from Protos/query.proto</summary>
  public static class QueryReflection {
    #region Descriptor
    /// <summary>File descriptor for Protos/query.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The first read of this getter triggers the static constructor. The CLR runs that
      // constructor exactly once and makes other threads wait until it finishes, so every caller
      // sees the same fully built descriptor. If construction threw, this and every later access
      // to the class rethrows a TypeInitializationException instead of returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only inside the static constructor and not marked readonly, so keeping every write
    /// inside that constructor is what keeps one shared instance for the life of the process. Until
    /// the assignment at the end of the constructor completes, the field is still null. Nothing
    /// earlier in the constructor may therefore read it, directly or through Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs two steps in a fixed order: decode the text into bytes, then parse those bytes into a
    /// descriptor and link it to the message types. Any exception here leaves the whole class
    /// unusable for the rest of the process, because the runtime does not retry a failed type
    /// initializer. Examples are a FormatException from malformed base64 or a failure while
    /// building the descriptor from the bytes and the type table.
    /// </summary>
    static QueryReflection() {
      // string.Concat joins the pieces with no separator into one base64 string.
      // Convert.FromBase64String needs the non-whitespace length to be a multiple of four, with
      // padding only at the very end. The pieces therefore have to stay in this order and be
      // replaced as a whole, never edited one by one. The decoded bytes go unchanged to
      // FromGeneratedCode, which does all the parsing.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChJQcm90b3MvcXVlcnkucHJvdG8SBXF1ZXJ5Ii0KDVN0cmVhbVJlcXVlc3QS",
            "CwoDa2V5GAEgASgJEg8KB21lc3NhZ2UYAiABKAkiLgoOU3RyZWFtUmVzcG9u",
            "c2USCwoDa2V5GAEgASgJEg8KB21lc3NhZ2UYAiABKAkiMQoRU3RyZWFtQmVh",
            "dFJlcXVlc3QSCwoDa2V5GAEgASgJEg8KB21lc3NhZ2UYAiABKAkiMgoSU3Ry",
            "ZWFtQmVhdFJlc3BvbnNlEgsKA2tleRgBIAEoCRIPCgdtZXNzYWdlGAIgAygJ",
            "Ii8KD1F1ZXVlTmV3UmVxdWVzdBILCgNrZXkYASABKAkSDwoHbWF4c2l6ZRgC",
            "IAEoBSIjChBRdWV1ZU5ld1Jlc3BvbnNlEg8KB3N1Y2Nlc3MYASABKAgiLgoO",
            "TGlzdE5ld1JlcXVlc3QSCwoDa2V5GAEgASgJEg8KB21heHNpemUYAiABKAUi",
            "IgoPTGlzdE5ld1Jlc3BvbnNlEg8KB3N1Y2Nlc3MYASABKAgiLwoPU3RhY2tO",
            "ZXdSZXF1ZXN0EgsKA2tleRgBIAEoCRIPCgdtYXhzaXplGAIgASgFIiMKEFN0",
            "YWNrTmV3UmVzcG9uc2USDwoHc3VjY2VzcxgBIAEoCCIxChFTdG9yYWdlTmV3",
            "UmVxdWVzdBILCgNrZXkYASABKAkSDwoHbWF4c2l6ZRgCIAEoBSIlChJTdG9y",
            "YWdlTmV3UmVzcG9uc2USDwoHc3VjY2VzcxgBIAEoCCIuChBTdGFja1B1c2hS",
            "ZXF1ZXN0EgsKA2tleRgBIAEoCRINCgV2YWx1ZRgCIAEoDCIsCg5FbnF1ZXVl",
            "UmVxdWVzdBILCgNrZXkYASABKAkSDQoFdmFsdWUYAiABKAwiIgoPRW5xdWV1",
            "ZVJlc3BvbnNlEg8KB3N1Y2Nlc3MYASABKAgiHQoORGVxdWV1ZVJlcXVlc3QS",
            "CwoDa2V5GAEgASgJIjEKD0RlcXVldWVSZXNwb25zZRINCgV2YWx1ZRgBIAEo",
            "DBIPCgdzdWNjZXNzGAIgASgIIiwKDkxpc3RBZGRSZXF1ZXN0EgsKA2tleRgB",
            "IAEoCRINCgV2YWx1ZRgCIAEoDCIiCg9MaXN0QWRkUmVzcG9uc2USDwoHc3Vj",
            "Y2VzcxgBIAEoCCIsCg5MaXN0R2V0UmVxdWVzdBILCgNrZXkYASABKAkSDQoF",
            "aW5kZXgYAiABKAUiMQoPTGlzdEdldFJlc3BvbnNlEg0KBXZhbHVlGAEgASgM",
            "Eg8KB3N1Y2Nlc3MYAiABKAgiJAoTTGlzdFJlbW92ZUF0UmVxdWVzdBINCgVp",
            "bmRleBgBIAEoBSInChRMaXN0UmVtb3ZlQXRSZXNwb25zZRIPCgdzdWNjZXNz",
            "GAEgASgIIiQKEVN0YWNrUHVzaFJlc3BvbnNlEg8KB3N1Y2Nlc3MYASABKAgi",
            "HgoPU3RhY2tQb3BSZXF1ZXN0EgsKA2tleRgBIAEoCSIyChBTdGFja1BvcFJl",
            "c3BvbnNlEg0KBXZhbHVlGAEgASgMEg8KB3N1Y2Nlc3MYAiABKAgiQAoRU3Rv",
            "cmFnZVNldFJlcXVlc3QSCwoDa2V5GAEgASgJEg8KB2l0ZW1rZXkYAiABKAkS",
            "DQoFdmFsdWUYAyABKAwiJQoSU3RvcmFnZVNldFJlc3BvbnNlEg8KB3N1Y2Nl",
            "c3MYASABKAgiMQoRU3RvcmFnZUdldFJlcXVlc3QSCwoDa2V5GAEgASgJEg8K",
            "B2l0ZW1rZXkYAiABKAkiNAoSU3RvcmFnZUdldFJlc3BvbnNlEg0KBXZhbHVl",
            "GAEgASgMEg8KB3N1Y2Nlc3MYAiABKAgiNgoWU3RvcmFnZVJlbW92ZUF0UmVx",
            "dWVzdBILCgNrZXkYASABKAkSDwoHaXRlbWtleRgCIAEoCSI5ChdTdG9yYWdl",
            "UmVtb3ZlQXRSZXNwb25zZRINCgV2YWx1ZRgBIAEoDBIPCgdzdWNjZXNzGAIg",
            "ASgIIhsKDENsZWFyUmVxdWVzdBILCgNrZXkYASABKAkiIAoNQ2xlYXJSZXNw",
            "b25zZRIPCgdzdWNjZXNzGAEgASgIMscKCgtTdHJlYW1RdWVyeRI9CgpTZW5k",
            "U3RyZWFtEhQucXVlcnkuU3RyZWFtUmVxdWVzdBoVLnF1ZXJ5LlN0cmVhbVJl",
            "c3BvbnNlKAEwARJFCgpCZWF0U3RyZWFtEhgucXVlcnkuU3RyZWFtQmVhdFJl",
            "cXVlc3QaGS5xdWVyeS5TdHJlYW1CZWF0UmVzcG9uc2UoATABEj8KCFF1ZXVl",
            "TmV3EhYucXVlcnkuUXVldWVOZXdSZXF1ZXN0GhcucXVlcnkuUXVldWVOZXdS",
            "ZXNwb25zZSgBMAESQQoMUXVldWVFbnF1ZXVlEhUucXVlcnkuRW5xdWV1ZVJl",
            "cXVlc3QaFi5xdWVyeS5FbnF1ZXVlUmVzcG9uc2UoATABEkEKDFF1ZXVlRGVx",
            "dWV1ZRIVLnF1ZXJ5LkRlcXVldWVSZXF1ZXN0GhYucXVlcnkuRGVxdWV1ZVJl",
            "c3BvbnNlKAEwARI7CgpRdWV1ZUNsZWFyEhMucXVlcnkuQ2xlYXJSZXF1ZXN0",
            "GhQucXVlcnkuQ2xlYXJSZXNwb25zZSgBMAESPAoHTGlzdE5ldxIVLnF1ZXJ5",
            "Lkxpc3ROZXdSZXF1ZXN0GhYucXVlcnkuTGlzdE5ld1Jlc3BvbnNlKAEwARI8",
            "CgdMaXN0QWRkEhUucXVlcnkuTGlzdEFkZFJlcXVlc3QaFi5xdWVyeS5MaXN0",
            "QWRkUmVzcG9uc2UoATABEjwKB0xpc3RHZXQSFS5xdWVyeS5MaXN0R2V0UmVx",
            "dWVzdBoWLnF1ZXJ5Lkxpc3RHZXRSZXNwb25zZSgBMAESSwoMTGlzdFJlbW92",
            "ZUF0EhoucXVlcnkuTGlzdFJlbW92ZUF0UmVxdWVzdBobLnF1ZXJ5Lkxpc3RS",
            "ZW1vdmVBdFJlc3BvbnNlKAEwARI6CglMaXN0Q2xlYXISEy5xdWVyeS5DbGVh",
            "clJlcXVlc3QaFC5xdWVyeS5DbGVhclJlc3BvbnNlKAEwARI/CghTdGFja05l",
            "dxIWLnF1ZXJ5LlN0YWNrTmV3UmVxdWVzdBoXLnF1ZXJ5LlN0YWNrTmV3UmVz",
            "cG9uc2UoATABEkIKCVN0YWNrUHVzaBIXLnF1ZXJ5LlN0YWNrUHVzaFJlcXVl",
            "c3QaGC5xdWVyeS5TdGFja1B1c2hSZXNwb25zZSgBMAESPwoIU3RhY2tQb3AS",
            "Fi5xdWVyeS5TdGFja1BvcFJlcXVlc3QaFy5xdWVyeS5TdGFja1BvcFJlc3Bv",
            "bnNlKAEwARI7CgpTdGFja0NsZWFyEhMucXVlcnkuQ2xlYXJSZXF1ZXN0GhQu",
            "cXVlcnkuQ2xlYXJSZXNwb25zZSgBMAESRQoKU3RvcmFnZU5ldxIYLnF1ZXJ5",
            "LlN0b3JhZ2VOZXdSZXF1ZXN0GhkucXVlcnkuU3RvcmFnZU5ld1Jlc3BvbnNl",
            "KAEwARJFCgpTdG9yYWdlU2V0EhgucXVlcnkuU3RvcmFnZVNldFJlcXVlc3Qa",
            "GS5xdWVyeS5TdG9yYWdlU2V0UmVzcG9uc2UoATABEkUKClN0b3JhZ2VHZXQS",
            "GC5xdWVyeS5TdG9yYWdlR2V0UmVxdWVzdBoZLnF1ZXJ5LlN0b3JhZ2VHZXRS",
            "ZXNwb25zZSgBMAESVAoPU3RvcmFnZVJlbW92ZUF0Eh0ucXVlcnkuU3RvcmFn",
            "ZVJlbW92ZUF0UmVxdWVzdBoeLnF1ZXJ5LlN0b3JhZ2VSZW1vdmVBdFJlc3Bv",
            "bnNlKAEwARI9CgxTdG9yYWdlQ2xlYXISEy5xdWVyeS5DbGVhclJlcXVlc3Qa",
            "FC5xdWVyeS5DbGVhclJlc3BvbnNlKAEwAUIOqgILUG9ydFNlcnZpY2ViBnBy",
            "b3RvMw=="));
      // The empty dependency array means the descriptor imports no other proto files; any import
      // would need its FileDescriptor listed here. The outer entry passes null for file-level
      // enums and extensions, then 34 message entries that the runtime pairs with the descriptor's
      // messages by position, not by name. The list order is therefore fixed: StackPushResponse
      // sitting after ListRemoveAtResponse is part of that pairing and must not be moved. Each
      // name array lists C# properties in field order; StorageSetRequest, for example, maps Key,
      // Itemkey and Value to its three fields. The four trailing nulls mean no oneofs, nested
      // enums, extensions or nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StreamRequest), global::PortService.StreamRequest.Parser, new[]{ "Key", "Message" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StreamResponse), global::PortService.StreamResponse.Parser, new[]{ "Key", "Message" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StreamBeatRequest), global::PortService.StreamBeatRequest.Parser, new[]{ "Key", "Message" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StreamBeatResponse), global::PortService.StreamBeatResponse.Parser, new[]{ "Key", "Message" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.QueueNewRequest), global::PortService.QueueNewRequest.Parser, new[]{ "Key", "Maxsize" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.QueueNewResponse), global::PortService.QueueNewResponse.Parser, new[]{ "Success" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.ListNewRequest), global::PortService.ListNewRequest.Parser, new[]{ "Key", "Maxsize" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.ListNewResponse), global::PortService.ListNewResponse.Parser, new[]{ "Success" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StackNewRequest), global::PortService.StackNewRequest.Parser, new[]{ "Key", "Maxsize" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StackNewResponse), global::PortService.StackNewResponse.Parser, new[]{ "Success" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StorageNewRequest), global::PortService.StorageNewRequest.Parser, new[]{ "Key", "Maxsize" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StorageNewResponse), global::PortService.StorageNewResponse.Parser, new[]{ "Success" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StackPushRequest), global::PortService.StackPushRequest.Parser, new[]{ "Key", "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.EnqueueRequest), global::PortService.EnqueueRequest.Parser, new[]{ "Key", "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.EnqueueResponse), global::PortService.EnqueueResponse.Parser, new[]{ "Success" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.DequeueRequest), global::PortService.DequeueRequest.Parser, new[]{ "Key" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.DequeueResponse), global::PortService.DequeueResponse.Parser, new[]{ "Value", "Success" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.ListAddRequest), global::PortService.ListAddRequest.Parser, new[]{ "Key", "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.ListAddResponse), global::PortService.ListAddResponse.Parser, new[]{ "Success" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.ListGetRequest), global::PortService.ListGetRequest.Parser, new[]{ "Key", "Index" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.ListGetResponse), global::PortService.ListGetResponse.Parser, new[]{ "Value", "Success" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.ListRemoveAtRequest), global::PortService.ListRemoveAtRequest.Parser, new[]{ "Index" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.ListRemoveAtResponse), global::PortService.ListRemoveAtResponse.Parser, new[]{ "Success" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StackPushResponse), global::PortService.StackPushResponse.Parser, new[]{ "Success" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StackPopRequest), global::PortService.StackPopRequest.Parser, new[]{ "Key" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StackPopResponse), global::PortService.StackPopResponse.Parser, new[]{ "Value", "Success" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StorageSetRequest), global::PortService.StorageSetRequest.Parser, new[]{ "Key", "Itemkey", "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StorageSetResponse), global::PortService.StorageSetResponse.Parser, new[]{ "Success" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StorageGetRequest), global::PortService.StorageGetRequest.Parser, new[]{ "Key", "Itemkey" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StorageGetResponse), global::PortService.StorageGetResponse.Parser, new[]{ "Value", "Success" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StorageRemoveAtRequest), global::PortService.StorageRemoveAtRequest.Parser, new[]{ "Key", "Itemkey" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.StorageRemoveAtResponse), global::PortService.StorageRemoveAtResponse.Parser, new[]{ "Value", "Success" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.ClearRequest), global::PortService.ClearRequest.Parser, new[]{ "Key" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PortService.ClearResponse), global::PortService.ClearResponse.Parser, new[]{ "Success" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
