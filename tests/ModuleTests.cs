/*
 * Exercises the native helpers directly: the lifecycle of a progress bridge, a handle root that
 * holds a managed handler until it is destroyed, and a name builder's initial state and element
 * copying.
 */
using System;
using CQLClient;
using Xunit;

public class ModuleTests {
    [Fact]
    public unsafe void TearingDownABridgeFreesItsHandle() {
        var bridge = Module.ConstructProgressBridge(Module.@new(8u));
        Module.DestroyProgressBridge(bridge);
        // Destroying clears the handle word at offset 4, and a second destroy of the same bridge
        // is expected to throw.
        Assert.Equal(0, *(int*)((nint)bridge + 4));
        Assert.ThrowsAny<InvalidOperationException>(() => Module.DestroyProgressBridge(bridge));

        var deleted = Module.ConstructProgressBridge(Module.@new(8u));
        // Deleting hands back the same pointer it was given.
        Assert.Equal((IntPtr)deleted, (IntPtr)Module.DeleteProgressBridge(deleted, 1u));
    }

    [Fact]
    public unsafe void AHandleRootHoldsItsHandlerUntilDestroyed() {
        handle_root_type root;
        Module.ConstructHandleRoot(&root);
        Assert.Null(Module.GetHandleTarget(&root));
        var handler = new Recorder();
        Module.AssignHandleRoot(&root, handler);
        Assert.Same(handler, Module.GetHandleTarget(&root));
        Assert.Same(handler, Module.ConvertHandleRoot(&root));
        Module.DestroyHandleRoot(&root);
        Assert.Equal(0, *(int*)&root);
    }

    [Fact]
    public unsafe void ANameBuilderReservesAnEmptyBufferOfIntElements() {
        collections.name_builder_type builder;
        Module.ConstructNameBuilder(&builder);
        Assert.Equal(0, ((int*)&builder)[0]);
        // A fresh builder holds zero in its first int and 65536 in its second.
        Assert.Equal(65536, ((int*)&builder)[1]);
        Assert.Equal(4u, Module.SizeOfElement(0));
        int source = 7, destination = 0;
        Module.CopyElement(&destination, &source);
        Assert.Equal(7, destination);
    }
}
