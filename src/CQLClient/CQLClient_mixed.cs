using System;
using System.Data;
using System.Runtime.InteropServices;

namespace CQLClient {
    /// <summary>
    /// Wraps a CQL command.
    /// </summary>
    public class Command {
        /**
          * These are exposed as DataSet objects to the world
          */
        public DataSet Errors;
        public DataSet Results;
        public DataSet Disassembly;

        unsafe cql_progress_managed_unmanaged_bridge_type* bridge;

        unsafe cql_client_cplus.cql_client_agent_type* cql_client_agent;

        Server server;

        /// <summary>
        /// The agent is allocated first because the bridge is then registered on it. If
        /// construction throws, the raw memory is released before rethrowing.
        /// </summary>
        public unsafe Command(Server _server)
        {
            // allocate cql_client_agent
            void* agentMemory = Module.@new(10424u);
            try {
                // A null allocation leaves the agent pointer null rather than throwing here.
                cql_client_agent = agentMemory != null ? Module.ConstructAgent(agentMemory) : null;
            } catch {
                Module.delete(agentMemory);
                throw;
            }

            // allocate DFC callback bridge
            void* bridgeMemory = Module.@new(8u);
            try {
                bridge = bridgeMemory != null ? Module.ConstructProgressBridge(bridgeMemory) : null;
            } catch {
                Module.delete(bridgeMemory);
                throw;
            }

            // hook up the callback
            Module.RegisterProgressHandler(cql_client_agent, (cql_client_cplus.cql_progress_handler_type*)bridge);

            // store a reference to the the server with which we wish to connect
            server = _server;
        }

        /// <summary>
        /// This writes through the bridge's GCHandle slot at offset 4, so the bridge must already
        /// exist. Passing null silences progress without freeing the handle.
        /// </summary>
        public virtual unsafe void SetProgressHandler(CommandProgressHandler _commandProgressHandler)
        {
            //store a reference to the CommandProgressHandler which the DFC callback will notify
            GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)((nint)bridge + 4)));
            handle.Target = _commandProgressHandler;
        }
    }

    /// <summary>
    /// Interface required by a command which wishes to receive progress events as it is being executed.
    /// </summary>
    public interface CommandProgressHandler {
        void OnProgress(int _progress);
    }

    /// <summary>
    /// Instances of Server are references to cql servers.
    /// </summary>
    public class Server {
        /// <summary>
        /// Native connection pointer; its lifetime is not managed by this class.
        /// </summary>
        public unsafe cql_client_cplus.cql_connection_type* cql_connection;
        public String ipaddress;
        public String username;
        public String password;
        public int port;
    }
}
