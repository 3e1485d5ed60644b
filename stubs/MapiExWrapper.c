/* Stand-in for the native MapiExWrapper.dll, built as libMapiExWrapper.so for Mono.
 * It reads a string property from the IMessage pointer that Connect hands it, through that
 * interface's vtable (the stand-in IMessage of stubs/Outlook.cs), so the text comes from the mail. */
#include <stdint.h>
typedef struct IMessage IMessage;
typedef struct {
    int32_t (*QueryInterface)(IMessage *self, const void *iid, void **out);
    uint32_t (*AddRef)(IMessage *self);
    uint32_t (*Release)(IMessage *self);
    int32_t (*GetStringProp)(IMessage *self, int32_t tag, uint16_t *buffer, int32_t size, int32_t *length);
} IMessageVtbl;
struct IMessage { const IMessageVtbl *lpVtbl; };
/* Length in characters of the property, 0 when the mail has none. */
int32_t GetStringPropertyLen(IMessage *msg, int32_t tag) {
    int32_t length = 0;
    msg->lpVtbl->GetStringProp(msg, tag, 0, 0, &length);
    return length;
}
/* Copies at most size characters and a terminator; 0, or the positive code of a missing property. */
int32_t GetStringProperty(IMessage *msg, int32_t tag, uint16_t *buffer, int32_t size) {
    int32_t length = 0;
    int32_t hr = msg->lpVtbl->GetStringProp(msg, tag, buffer, size, &length);
    buffer[length < size ? length : size] = 0;
    return hr;
}
