/* Stand-in for the native cql_client_cplus agent and collections buffer, which can't be had:
   only the members that CQLClient calls. */
#include <stdlib.h>
#include <string.h>

/* Constructs the 10424-byte agent: cleared, with no progress handler. */
void *ConstructAgent(void *agent) { return memset(agent, 0, 10424); }

/* Registers the progress handler: the agent keeps its pointer at the start. */
void RegisterProgressHandler(void *agent, void *handler) { *(void **)agent = handler; }

/* The collections buffer: room for capacity 4-byte elements, empty at first. */
typedef struct { int count, capacity; int *elements; } buffer;

buffer *ConstructBuffer(buffer *b, int capacity) {
    b->count = 0;
    b->capacity = capacity;
    b->elements = malloc(capacity * sizeof(int));
    return b;
}
