/*
 * Stand-in for the COM activation part of ole32.dll, which Mono's runtime calls to create a
 * ComImport class (System.__ComObject -> CoCreateInstance). There is no COM registry here: a
 * server registers its class factory with CoRegisterClassObject, as a running COM server does,
 * and CoCreateInstance asks that factory for the object. Built as libole32.so (that soname is
 * what Mono's probing for "ole32.dll" finds once the library is loaded).
 */
#include <string.h>

typedef struct { unsigned char b[16]; } GUID;
typedef struct IClassFactory IClassFactory;
typedef struct {
    int (*QueryInterface)(IClassFactory *, const GUID *, void **);
    unsigned (*AddRef)(IClassFactory *);
    unsigned (*Release)(IClassFactory *);
    int (*CreateInstance)(IClassFactory *, void *, const GUID *, void **);
    int (*LockServer)(IClassFactory *, int);
} IClassFactoryVtbl;
struct IClassFactory { const IClassFactoryVtbl *v; };

#define E_FAIL 0x80004005
#define CLASS_E_NOAGGREGATION 0x80040110
#define REGDB_E_CLASSNOTREG 0x80040154
static const GUID IID_IClassFactory = {{1, 0, 0, 0, 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static struct { GUID clsid; IClassFactory *factory; } classes[32];

int CoRegisterClassObject(const GUID *clsid, IClassFactory *unk, unsigned ctx, unsigned flags, unsigned *cookie)
{
    IClassFactory *cf;
    for (unsigned i = 0; i < sizeof classes / sizeof *classes; i++) {
        if (classes[i].factory) continue;
        int hr = unk->v->QueryInterface(unk, &IID_IClassFactory, (void **)&cf);
        if (hr) return hr;
        classes[i].clsid = *clsid; classes[i].factory = cf; *cookie = i + 1;
        return 0;
    }
    return E_FAIL;
}

int CoCreateInstance(const GUID *clsid, void *outer, unsigned ctx, const GUID *iid, void **ppv)
{
    *ppv = 0;
    if (outer) return CLASS_E_NOAGGREGATION;
    for (unsigned i = 0; i < sizeof classes / sizeof *classes; i++)
        if (classes[i].factory && !memcmp(&classes[i].clsid, clsid, sizeof *clsid))
            return classes[i].factory->v->CreateInstance(classes[i].factory, 0, iid, ppv);
    return REGDB_E_CLASSNOTREG;
}
