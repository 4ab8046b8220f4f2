/*
 * Runs either as a one-shot installer or as the gRPC host. With exactly one argument it handles
 * /Install or /Uninstall by editing machine-level environment variables, prints any exception and
 * exits. Any other single argument also exits without doing anything. Other argument counts build
 * a Kestrel host that writes a daily rolling Serilog file log and serves QueryService over
 * cleartext HTTP/2 on loopback port 50051.
 */
using System.Net;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using PortService.Services;
using Serilog;

const string __INSTALL__ = "/Install";
const string __UNINSTALL__ = "/Uninstall";

if (args != null
    && args.Length == 1)
{
    try
    {
        if (args[0] == __INSTALL__)
        {
            // Appends the executable's folder to the machine Path, so each repeated /Install adds
            // another copy. An unset Path yields a leading semicolon.
            var systemPath = String.Join(";",
            [
                Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.Machine) ?? "",
                AppContext.BaseDirectory
            ]);

            Environment.SetEnvironmentVariable("Path", systemPath, EnvironmentVariableTarget.Machine);

            var portPath = String.Join(";",
            [
                AppContext.BaseDirectory
            ]);

            Environment.SetEnvironmentVariable("PortPath", portPath, EnvironmentVariableTarget.Machine);
        }
        else if (args[0] == __UNINSTALL__)
        {
            var systemPath = Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.Machine);
            if (systemPath != null
                && systemPath != "")
            {
                // Empties every entry that is the folder but keeps the separators around it.
                systemPath = String.Join(";", systemPath.Split(';').Select(entry => entry == AppContext.BaseDirectory ? "" : entry));
            }

            // A null Path is written back as null, which deletes the machine variable; the empty
            // string on the next line deletes PortPath the same way. Without administrative rights
            // these calls throw, and the catch prints the error.
            Environment.SetEnvironmentVariable("Path", systemPath, EnvironmentVariableTarget.Machine);
            Environment.SetEnvironmentVariable("PortPath", "", EnvironmentVariableTarget.Machine);

        }
    }
    catch (Exception ex)
    {
        Console.WriteLine(ex);
    }

    return;
}

// Allows SocketsHttpHandler clients in this process to use HTTP/2 without TLS.
AppContext.SetSwitch("System.Net.Http.SocketsHttpHandler.Http2UnencryptedSupport", true);

var builder = WebApplication.CreateBuilder(new WebApplicationOptions());

builder.Services.AddHostFiltering(options =>
{
    options.AllowedHosts = ["*"];
    options.AllowEmptyHosts = true;
    options.IncludeFailureMessage = true;
});

builder.WebHost.ConfigureKestrel((context, serverOptions) =>
{
    serverOptions.ConfigureEndpointDefaults(listenOptions =>
    {
        // HTTP/2 only, with no TLS, so clients must open with HTTP/2 directly; an HTTP/1.1 request
        // such as a plain browser visit to / cannot be served.
        listenOptions.Protocols = HttpProtocols.Http2;
    });

    serverOptions.Listen(IPAddress.Loopback, 50051);
});

// log
{
    var logDir = QueryService.DefaultServiceLogPath;

    // Each file is capped at 1 GiB and at most 31 files are kept. Without rolling on size, events
    // past the cap are dropped until the next day's file.
    Log.Logger = new LoggerConfiguration()
        .WriteTo.File(System.IO.Path.Combine(logDir, "service.log"),
                rollingInterval: RollingInterval.Day,
                fileSizeLimitBytes: 1024 * 1024 * 1024,
                retainedFileCountLimit: 31)
        .CreateLogger();

    Log.Information("[STARTED]PORT SERVICE");
}

builder.Services.AddGrpc();


var app = builder.Build();

app.MapGrpcService<QueryService>();

app.MapGet("/", () => "Communication with gRPC endpoints must be made through a gRPC client.");

app.Run();
