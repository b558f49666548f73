/*
 * Connects managed progress handlers to a native client library through raw memory. Memory comes
 * from libc malloc and free, and native constructors run in place on it. A progress bridge keeps a
 * 32-bit slot at byte offset 4 holding a GCHandle value. ConstructHandleRoot fills that slot with
 * a handle whose target is null, the Command class later assigns its handler through it, and
 * NotifyProgress reads it to call OnProgress. DestroyProgressBridge frees the handle and zeroes
 * the slot, so it must come last.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module {
    /// <summary>
    /// Maps to malloc, which returns null on failure; the Command constructor checks for null
    /// before running a constructor on the memory.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [DllImport("libc", EntryPoint = "malloc")]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void* @new(nuint p0);
    /// <summary>
    /// Maps to free, which releases the raw memory without running any destructor.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [DllImport("libc", EntryPoint = "free")]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void delete(void* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [DllImport("cql_client_cplus")]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe cql_client_cplus.cql_client_agent_type* ConstructAgent(void* p0);
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [DllImport("cql_client_cplus")]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe void RegisterProgressHandler(cql_client_cplus.cql_client_agent_type* p0, cql_client_cplus.cql_progress_handler_type* p1);
    /// <summary>
    /// Constructs the bridge: its handle root at offset 4 starts with no target.
    /// </summary>
    public static unsafe CQLClient.cql_progress_managed_unmanaged_bridge_type* ConstructProgressBridge(void* memory) {
        // Only the handle slot 4 bytes into the memory is initialised; the first 4 bytes are left
        // as allocated.
        ConstructHandleRoot((handle_root_type*)((nint)memory + 4));
        return (CQLClient.cql_progress_managed_unmanaged_bridge_type*)memory;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [DllImport("cql_client_cplus")]
    [System.Runtime.CompilerServices.SpecialName]
    [System.Security.SuppressUnmanagedCodeSecurityAttribute]
    public static extern unsafe collections.buffer_type* ConstructBuffer(collections.buffer_type* p0, int p1);
    /// <summary>
    /// Bit 1 of flags chooses whether to free the memory as well: flags 1 destroys and frees, flags
    /// 0 only destroys. The pointer is returned either way and must not be dereferenced after a
    /// free.
    /// </summary>
    public static unsafe void* DeleteProgressBridge(CQLClient.cql_progress_managed_unmanaged_bridge_type* bridge, uint flags) {
        DestroyProgressBridge(bridge);
        if ((flags & 1u) != 0u) {
            delete(bridge);
        }
        return bridge;
    }
    public static unsafe void DestroyProgressBridge(CQLClient.cql_progress_managed_unmanaged_bridge_type* bridge) {
        // The slot must hold a live handle; a second call finds 0, which FromIntPtr rejects by
        // throwing.
        int* handleSlot = (int*)((nint)bridge + 4);
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*handleSlot));
        handle.Free();
        *handleSlot = 0;
    }
    public static unsafe void NotifyProgress(CQLClient.cql_progress_managed_unmanaged_bridge_type* bridge, int _percentage) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)((nint)bridge + 4)));
        // The target stays null until a handler is assigned, so progress reported before that is
        // dropped.
        if (handle.Target != null) {
            ((CQLClient.CommandProgressHandler)handle.Target).OnProgress(_percentage);
        }
    }
    [System.Runtime.CompilerServices.SpecialName]
    public static unsafe handle_root_type* ConstructHandleRoot(handle_root_type* root) {
        // A handle with a null target lets the target be swapped later without allocating a new
        // handle.
        GCHandle handle = GCHandle.Alloc(null);
        *(int*)root = GCHandle.ToIntPtr(handle).ToInt32();
        return root;
    }
    public static unsafe void DestroyHandleRoot(handle_root_type* root) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        handle.Free();
        *(int*)root = 0;
    }
    public static unsafe handle_root_type* AssignHandleRoot(handle_root_type* root, CQLClient.CommandProgressHandler handler) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        // Replaces the target in place, so the slot value stays the same.
        handle.Target = handler;
        return root;
    }
    public static unsafe CQLClient.CommandProgressHandler GetHandleTarget(handle_root_type* root) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        // Returns null for an unset target and throws InvalidCastException if the target is not a
        // CommandProgressHandler.
        return (CQLClient.CommandProgressHandler)handle.Target;
    }
    public static unsafe CQLClient.CommandProgressHandler ConvertHandleRoot(handle_root_type* root) {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        // Behaves exactly like GetHandleTarget.
        return (CQLClient.CommandProgressHandler)handle.Target;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public static unsafe collections.name_builder_type* ConstructNameBuilder(collections.name_builder_type* builder) {
        // The buffer is constructed in place at the start of the builder's memory.
        ConstructBuffer((collections.buffer_type*)builder, 65536);
        return builder;
    }
    public static uint SizeOfElement(int _src) {
        // Always 4 whatever the argument, matching the int elements that CopyElement copies.
        return 4u;
    }
    public static unsafe void CopyElement(int* _dest, int* _src) {
        *_dest = *_src;
    }
}
