/*
 * Checks that a new command keeps its server and links its native agent to a progress bridge, and
 * that progress sent through the bridge reaches only a handler attached before it was sent.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using CQLClient;
using Xunit;

class Recorder : CommandProgressHandler {
    public List<int> Got = new List<int>();
    public void OnProgress(int _progress) { Got.Add(_progress); }
}

public class CommandTests {
    // Mono's FieldInfo.GetValue misreads pointer fields, so they are loaded with ldfld.
    static IntPtr PointerField(Command command, string name) {
        var method = new DynamicMethod(name, typeof(IntPtr), new[] { typeof(Command) }, typeof(Command), true);
        var il = method.GetILGenerator();
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldfld, typeof(Command).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance));
        il.Emit(OpCodes.Ret);
        return ((Func<Command, IntPtr>)method.CreateDelegate(typeof(Func<Command, IntPtr>)))(command);
    }

    [Fact]
    public unsafe void CommandRoutesTheAgentsProgressToItsHandler() {
        var server = new Server { ipaddress = "127.0.0.1", port = 9042 };
        var command = new Command(server);
        var bridge = (cql_progress_managed_unmanaged_bridge_type*)PointerField(command, "bridge");
        var agent = PointerField(command, "cql_client_agent");
        // The agent's first pointer-sized word must hold the bridge's address.
        Assert.Equal((IntPtr)bridge, *(IntPtr*)agent);
        Assert.Same(server, typeof(Command).GetField("server", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(command));

        var handler = new Recorder();
        // No handler is set yet, so 10 must not be recorded and only 42 arrives.
        Module.NotifyProgress(bridge, 10);
        command.SetProgressHandler(handler);
        Module.NotifyProgress(bridge, 42);
        Assert.Equal(new[] { 42 }, handler.Got);
    }
}
