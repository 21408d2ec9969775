/*
 * Stand-in for oleaut32.dll's VariantClear, which QPSTAutomation calls on the VARIANTs it built for
 * a call. Strings (BSTR, as Mono allocates them: a 4-byte length before the text) are freed and
 * interfaces released; the VARIANT is left VT_EMPTY.
 */
#include <stdlib.h>
#include <string.h>

typedef struct IUnknown IUnknown;
struct IUnknown { struct { void *QueryInterface; unsigned (*AddRef)(IUnknown *); unsigned (*Release)(IUnknown *); } *v; };
typedef struct { unsigned short vt, r1, r2, r3; union { char *bstr; IUnknown *unk; long long ll; } u; } VARIANT;

enum { VT_EMPTY = 0, VT_BSTR = 8, VT_DISPATCH = 9, VT_UNKNOWN = 13, VT_BYREF = 0x4000, VT_ARRAY = 0x2000 };

int VariantClear(VARIANT *v)
{
    if (!v) return 0x80070057; /* E_INVALIDARG */
    if (!(v->vt & (VT_BYREF | VT_ARRAY))) {
        if (v->vt == VT_BSTR && v->u.bstr) free(v->u.bstr - 4);
        else if ((v->vt == VT_DISPATCH || v->vt == VT_UNKNOWN) && v->u.unk) v->u.unk->v->Release(v->u.unk);
    }
    memset(v, 0, sizeof *v);
    return 0;
}
