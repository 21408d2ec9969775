/*
 * Service locator base class. Each service property, and appOptions, resolves a framework
 * interface through loader on first use and keeps the result in a per-instance dictionary. The
 * new* methods skip that dictionary and load a fresh object on every call. Subclasses supply
 * LoadMoto, and SetStatic stores the instance it produces in the shared static moto field and
 * gives that instance the loader. Any cached property needs loader set first, because the load
 * delegate reads loader when a cache miss occurs.
 */
using System;
using System.Collections.Generic;
using ZendaZa;

public abstract class MotoLink: ZendaZa.ZendaZa
{
    /// <summary>
    /// Deferred factory that LoadCached invokes only on a cache miss.
    /// </summary>
    protected delegate ObjectType LoadObject<ObjectType>();

    /// <summary>
    /// Shared by all instances and set by SetStatic.
    /// </summary>
    static protected MotoLink moto = null;

    abstract protected MotoLink LoadMoto();

    protected MotoLink() { }

    static MotoLink() { }

    public ZendaZa.ILoader loader { get; set; }

    public ZendaZa.IApp app
    {
        get
        {
            return CachedInterface<ZendaZa.IApp>();
        }
    }

    public ZendaZa.IDeviceManager deviceManager
    {
        get
        {
            return CachedInterface<ZendaZa.IDeviceManager>();
        }
    }

    public ZendaZa.ISecurity security
    {
        get
        {
            return CachedInterface<ZendaZa.ISecurity>();
        }
    }

    public ZendaZa.IThread thread
    {
        get
        {
            return CachedInterface<ZendaZa.IThread>();
        }
    }

    public ZendaZa.IUser user
    {
        get
        {
            return CachedInterface<ZendaZa.IUser>();
        }
    }

    public ZendaZa.ILocale locale
    {
        get
        {
            return CachedInterface<ZendaZa.ILocale>();
        }
    }

    public ZendaZa.IGraphics graphics
    {
        get
        {
            return CachedInterface<ZendaZa.IGraphics>();
        }
    }

    public ZendaZa.IFile file
    {
        get
        {
            return CachedInterface<ZendaZa.IFile>();
        }
    }

    public ZendaZa.IZip zip
    {
        get
        {
            return CachedInterface<ZendaZa.IZip>();
        }
    }

    public ZendaZa.ISerialize serialize
    {
        get
        {
            return CachedInterface<ZendaZa.ISerialize>();
        }
    }

    public ZendaZa.INet net
    {
        get
        {
            return CachedInterface<ZendaZa.INet>();
        }
    }

    public ZendaZa.IConvert convert
    {
        get
        {
            return CachedInterface<ZendaZa.IConvert>();
        }
    }

    public ZendaZa.ILog log
    {
        get
        {
            return CachedInterface<ZendaZa.ILog>();
        }
    }

    public ZendaZa.IRsd rsd
    {
        get
        {
            return CachedInterface<ZendaZa.IRsd>();
        }
    }

    public ZendaZa.IWeb web
    {
        get
        {
            return CachedInterface<ZendaZa.IWeb>();
        }
    }

    public ZendaZa.IAdb adb
    {
        get
        {
            return CachedInterface<ZendaZa.IAdb>();
        }
    }

    public ZendaZa.IMessages messages
    {
        get
        {
            return CachedInterface<ZendaZa.IMessages>();
        }
    }

    public ZendaZa.IHealthCheck healthCheck
    {
        get { return CachedInterface<ZendaZa.IHealthCheck>(); }
    }

    public ZendaZa.IPowerMeterV3500 powerMeterV3500
    {
        get { return CachedInterface<ZendaZa.IPowerMeterV3500>(); }
    }

    public ZendaZa.IPowerSupply_Agilent powerSupplyAgilent
    {
        get { return CachedInterface<ZendaZa.IPowerSupply_Agilent>(); }
    }

    public ZendaZa.IPowerSupply_Keithley powerSupplyKeithley
    {
        get { return CachedInterface<ZendaZa.IPowerSupply_Keithley>(); }
    }

    public ZendaZa.ITestSetAgilent8960 testSetAgilent8960
    {
        get { return CachedInterface<ZendaZa.ITestSetAgilent8960>(); }
    }

    public ZendaZa.ITestSetCMW500 testSetCMW500
    {
        get { return CachedInterface<ZendaZa.ITestSetCMW500>(); }
    }

    public ZendaZa.IDMM_34972A_34901A dmm_34972A_34901A
    {
        get { return CachedInterface<ZendaZa.IDMM_34972A_34901A>(); }
    }

    /// <summary>
    /// Cached per interface name and appName, so each appName gets its own instance.
    /// </summary>
    public ZendaZa.IAppOptions appOptions(string appName)
    {
        // The key becomes "IAppOptions|" plus the name, e.g. "IAppOptions|Foo", and "Foo" is
        // passed to the loader as its assembly name.
        return CachedInterface<ZendaZa.IAppOptions>(appName);
    }

    public ZendaZa.ICache newcache()
    {
        // Each call goes back to the loader instead of the cache, as do the other new* methods.
        return loader.LoadInterface<ZendaZa.ICache>( );
    }

    public ZendaZa.ICommServerClient newcommserver()
    {
        return loader.LoadInterface<ZendaZa.ICommServerClient>( );
    }

    public ZendaZa.ICitUser newcituser()
    {
        return loader.LoadInterface<ZendaZa.ICitUser>( );
    }

    public ZendaZa.ICsvFile newcsvfile()
    {
        return loader.LoadInterface<ZendaZa.ICsvFile>( );
    }

    public ZendaZa.ITimedCache newtimedcache()
    {
        return loader.LoadInterface<ZendaZa.ITimedCache>( );
    }

    public ZendaZa.IDownloadRequest newdownloadrequest()
    {
        return loader.LoadInterface<ZendaZa.IDownloadRequest>();
    }

    public void SetStatic(ILoader loader)
    {
        // The loader is assigned to the instance LoadMoto returns, not to this one, so this
        // object's own properties still need their loader set separately.
        moto = LoadMoto();
        moto.loader = loader;
    }

    protected InterfaceType CachedInterface<InterfaceType>()
    {
        // The key is the simple type name, e.g. "ILog" for ILog, so repeated reads of one property
        // share a single entry.
        return LoadCached<InterfaceType>(typeof(InterfaceType).Name, LoadMethod<InterfaceType>());
    }

    protected InterfaceType CachedInterface<InterfaceType>(string assemblyName)
    {
        return LoadCached<InterfaceType>(typeof(InterfaceType).Name + "|" + assemblyName, LoadMethod<InterfaceType>(assemblyName));
    }

    protected LoadObject<InterfaceType> LoadMethod<InterfaceType>()
    {
        // The delegate captures this instance, so loader is read when the delegate runs, not when
        // it is created; a loader assigned later is still picked up.
        return delegate()
        {
            return loader.LoadInterface<InterfaceType>( );
        };
    }

    protected LoadObject<InterfaceType> LoadMethod<InterfaceType>(string assemblyName)
    {
        return delegate()
        {
            return loader.LoadInterface<InterfaceType>(assemblyName);
        };
    }

    /// <summary>
    /// Guards cache; the load runs inside the lock, so a slow load blocks other lookups but two
    /// threads never load the same key twice.
    /// </summary>
    Object cacheLock = new Object();
    Dictionary<string, object> cache = new Dictionary<string, object>();

    protected InterfaceType LoadCached<InterfaceType>( string name, LoadObject<InterfaceType> load )
    {
        lock (cacheLock)
        {
            // If load throws, nothing is added and the next access tries again; a null result is
            // stored and returned on every later call without reloading.
            if (!(cache.ContainsKey(name)))
            {
                cache.Add(name, load( ));
            }
            return (InterfaceType)cache[name];
        }
    }
}
