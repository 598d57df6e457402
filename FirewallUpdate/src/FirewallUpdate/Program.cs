/*
 * Registers a program, and optionally a TCP port, with the Windows Firewall current profile
 * through COM, or removes the program's entry. Main checks the arguments, then either calls
 * removeProgram, or calls authorizeProgram and then authorizePort. Each of these gets its own
 * manager from winFirewallManager and edits a collection of CurrentProfile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using NetFwTypeLib;

namespace FirewallUpdate
{
  class Program
  {
    /// <summary>
    /// Name given to both the program rule and the port rule.
    /// </summary>
    const string appTitle = "InControl Server";

    static void Main(string[] args)
    {
      if (args.Count() <= 0)
      {
        Console.WriteLine("Please include location and filename for to allow through.");
        return;
      }

      // The path must name an existing file even when uninstalling, because this check runs before
      // the -uninstall switch is read.
      if (!File.Exists(args[0]))
      {
        Console.WriteLine("Location invalid, please provide a file path and filename for user client exe.");
        return;
      }
      if (args.Count() > 1)
      {
        if (args[1].ToLower() == "-uninstall")
        {
          Console.WriteLine(string.Format("Rule Remove success = {0}", removeProgram(args[0])));

          return;
        }
      }
      Console.WriteLine(string.Format("Auth success = {0}", authorizeProgram(appTitle, args[0],
        NET_FW_SCOPE_.NET_FW_SCOPE_ALL, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY)));
      // The second argument does double duty: for "app.exe 8080" the program is authorized and
      // then TCP port 8080 is opened, while a non-numeric value opens no port.
      if (args.Length >= 2)
      {
        int port = 0;
        if (int.TryParse(args[1], out port))
        {
          authorizePort(port);
        }
      }
    }
    public static INetFwMgr winFirewallManager()
    {
      // Creates the firewall manager COM object by class ID; the as cast yields null if the object
      // does not expose INetFwMgr.
      Type objectType = Type.GetTypeFromCLSID(Guid.Parse("{304CE942-6E39-40D8-943A-B913C40C9CD4}"));
      return Activator.CreateInstance(objectType) as INetFwMgr;
    }

    public static void authorizePort(int port)
    {
      // Any failure here is swallowed, so Main prints nothing about the port rule either way.
      try
      {
        Type portType = Type.GetTypeFromProgID("HNetCfg.FwOpenPort");
        INetFwOpenPort fwPort = Activator.CreateInstance(portType) as INetFwOpenPort;
        fwPort.Port = port;
        fwPort.Protocol = NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
        fwPort.Name = appTitle;
        fwPort.IpVersion = NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY;
        fwPort.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
        fwPort.Enabled = true;
        INetFwMgr manager = winFirewallManager();
        manager.LocalPolicy.CurrentProfile.GloballyOpenPorts.Add(fwPort);
      }
      catch (Exception exc)
      {
        // Do not handle exception here!
      }
    }
    /// <summary>
    /// Returns "True" on success or the exception message on failure, and Main prints whichever
    /// text comes back.
    /// </summary>
    public static string authorizeProgram(string title, string path, NET_FW_SCOPE_ scope, NET_FW_IP_VERSION_ ipver)
    {
      try
      {
        Type objectType = Type.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication");
        INetFwAuthorizedApplication fwApp = Activator.CreateInstance(objectType)
            as INetFwAuthorizedApplication;
        fwApp.Name = title;
        fwApp.ProcessImageFileName = path;
        fwApp.Scope = scope;
        fwApp.IpVersion = ipver;
        fwApp.Enabled = true;
        INetFwMgr manager = winFirewallManager();
        manager.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(fwApp);
      }
      catch (Exception exc)
      {
        return exc.Message;
      }
      return true.ToString();
    }
    static string removeProgram(string path)
    {
      try
      {
        INetFwMgr manager = winFirewallManager();
        // Entries are removed by executable path, so this must be the same path that was given to
        // authorizeProgram.
        manager.LocalPolicy.CurrentProfile.AuthorizedApplications.Remove(path);
      }
      catch (Exception exc)
      {
        return exc.Message;
      }
      return true.ToString();
    }
  }
}
