/*
 * Declares opaque value types for native objects of fixed byte size, which managed code reaches
 * only through pointers and never through fields.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// The native value types of the mixed-mode assembly: fixed sizes, no fields.
namespace CQLClient {
    /// <summary>
    /// These eight bytes end in a handle word at offset 4, which the tests expect to be zero after
    /// the bridge is destroyed.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    internal struct cql_progress_managed_unmanaged_bridge_type { }
}

namespace cql_client_cplus {
    [StructLayout(LayoutKind.Sequential, Size = 10424), NativeCppClass]
    internal struct cql_client_agent_type { }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass]
    internal struct cql_progress_handler_type { }

    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass]
    public struct cql_connection_type { }
}

namespace collections {
    [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
    internal struct buffer_type { }

    [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
    internal struct name_builder_type { }
}

/// <summary>
/// These four bytes are read by the tests as one int, which must be zero once the root is
/// destroyed.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass]
internal struct handle_root_type { }
