using System;
using System.Collections.Generic;
using System.Linq;

using ZendaZa;

/// <summary>
/// Local moto interface, which is really just the layer that pass 
/// through to call the moto wrapper component and ZendaZa classes.
/// </summary>
internal abstract class MotoLink : ZendaZa.ZendaZa
{
    /// <summary>Singleton instance of the implimentating class</summary>
    protected static MotoLink moto;

    /// <summary>Loads the implementing componant</summary>
    protected abstract MotoLink LoadMoto();


    /// <summary>
    /// The interface loader provided to moto from the host application.
    /// </summary>
    public ILoader loader { get; set; }


    #region ZendaZa computed properties

    /// <summary>
    /// Get the IApp inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IApp app { get { return CachedInterface<ZendaZa.IApp>(); } }


    /// <summary>
    /// Get the IDeviceManager inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IDeviceManager deviceManager { get { return CachedInterface<ZendaZa.IDeviceManager>(); } }


    /// <summary>
    /// Get the ISecurity inteface from the underlying moto library
    /// </summary>
    public ZendaZa.ISecurity security { get { return CachedInterface<ZendaZa.ISecurity>(); } }


    /// <summary>
    /// Get the IThread inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IThread thread { get { return CachedInterface<ZendaZa.IThread>(); } }


    /// <summary>
    /// Get the IUser inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IUser user { get { return CachedInterface<ZendaZa.IUser>(); } }


    /// <summary>
    /// Get the ILocale inteface from the underlying moto library
    /// </summary>
    public ZendaZa.ILocale locale { get { return CachedInterface<ZendaZa.ILocale>(); } }


    /// <summary>
    /// Get the IGraphics inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IGraphics graphics { get { return CachedInterface<ZendaZa.IGraphics>(); } }


    /// <summary>
    /// Get the IFile inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IFile file { get { return CachedInterface<ZendaZa.IFile>(); } }


    /// <summary>
    /// Get the IZip inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IZip zip { get { return CachedInterface<ZendaZa.IZip>(); } }


    /// <summary>
    /// Get the ISerialize inteface from the underlying moto library
    /// </summary>
    public ZendaZa.ISerialize serialize { get { return CachedInterface<ZendaZa.ISerialize>(); } }


    /// <summary>
    /// Get the INet inteface from the underlying moto library
    /// </summary>
    public ZendaZa.INet net { get { return CachedInterface<ZendaZa.INet>(); } }


    /// <summary>
    /// Get the IConvert inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IConvert convert { get { return CachedInterface<ZendaZa.IConvert>(); } }


    /// <summary>
    /// Get the ILog inteface from the underlying moto library
    /// </summary>
    public ZendaZa.ILog log { get { return CachedInterface<ZendaZa.ILog>(); } }


    /// <summary>
    /// Get the IRsd inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IRsd rsd { get { return CachedInterface<ZendaZa.IRsd>(); } }


    /// <summary>
    /// Get the IWeb inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IWeb web { get { return CachedInterface<ZendaZa.IWeb>(); } }


    /// <summary>
    /// Get the IAdb inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IAdb adb { get { return CachedInterface<ZendaZa.IAdb>(); } }


    /// <summary>
    /// Get the IMessages inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IMessages messages { get { return CachedInterface<ZendaZa.IMessages>(); } }


    /// <summary>
    /// Get the IHealthCheck inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IHealthCheck healthCheck { get { return CachedInterface<ZendaZa.IHealthCheck>(); } }


    /// <summary>
    /// Get the IPowerMeterV3500 inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IPowerMeterV3500 powerMeterV3500 { get { return CachedInterface<ZendaZa.IPowerMeterV3500>(); } }


    /// <summary>
    /// Get the IPowerSupply_Agilent inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IPowerSupply_Agilent powerSupplyAgilent { get { return CachedInterface<ZendaZa.IPowerSupply_Agilent>(); } }


    /// <summary>
    /// Get the IPowerSupply_Keithley inteface from the underlying moto library
    /// </summary>
    public ZendaZa.IPowerSupply_Keithley powerSupplyKeithley { get { return CachedInterface<ZendaZa.IPowerSupply_Keithley>(); } }


    /// <summary>
    /// Get the ITestSetAgilent8960 inteface from the underlying moto library
    /// </summary>
    public ZendaZa.ITestSetAgilent8960 testSetAgilent8960 { get { return CachedInterface<ZendaZa.ITestSetAgilent8960>(); } }


    /// <summary>
    /// Get the ITestSetCMW500 inteface from the underlying moto library
    /// </summary>
    public ZendaZa.ITestSetCMW500 testSetCMW500 { get { return CachedInterface<ZendaZa.ITestSetCMW500>(); } }


    /// <summary>
    /// Get the IDMM_34972A_34901A inteface from the underlying moto library
    /// </summary>
	public ZendaZa.IDMM_34972A_34901A dmm_34972A_34901A { get { return CachedInterface<ZendaZa.IDMM_34972A_34901A>(); } }

	#endregion ZendaZa computed properties




	#region ZendaZa object constructors

	/// <summary>
	/// Get's the container class for application options.
	/// </summary>
	/// <param name="appName">The application name</param>
	/// <returns>The application options interface</returns>
	public ZendaZa.IAppOptions appOptions(string appName)
    {
        // Cached per interface type name and appName, so each appName gets its own instance.
        return CachedInterface<ZendaZa.IAppOptions>(appName);
    }


    /// <summary>
    /// Get's a new object of type ICache.
    /// </summary>
    /// <returns>A new caching class object.</returns>
    public ZendaZa.ICache newcache() { return loader.LoadInterface<ZendaZa.ICache>(); }


    /// <summary>
    /// Get's a new object of type ICommServerClient.
    /// </summary>
    /// <returns>A new object of type ICommServerClient.</returns>
    public ZendaZa.ICommServerClient newcommserver() { return loader.LoadInterface<ZendaZa.ICommServerClient>(); }


    /// <summary>
    /// Get's a new object of type ICitUser.
    /// </summary>
    /// <returns>A new object of type ICitUser.</returns>
    public ZendaZa.ICitUser newcituser() { return loader.LoadInterface<ZendaZa.ICitUser>(); }

    /// <summary>
    /// Get's a new object of type ICsvFile.
    /// </summary>
    /// <returns>A new object of type ICsvFile.</returns>
    public ZendaZa.ICsvFile newcsvfile() { return loader.LoadInterface<ZendaZa.ICsvFile>(); }

    /// <summary>
    /// Get's a new object of type ITimedCache.
    /// </summary>
    /// <returns>A new object of type ITimedCache.</returns>
    public ZendaZa.ITimedCache newtimedcache() { return loader.LoadInterface<ZendaZa.ITimedCache>(); }


    /// <summary>
    /// Get's a new object of type IDownloadRequest.
    /// </summary>
    /// <returns>A new object of type IDownloadRequest.</returns>
    public ZendaZa.IDownloadRequest newdownloadrequest() { return loader.LoadInterface<ZendaZa.IDownloadRequest>(); }

	#endregion ZendaZa object constructors




	#region ZendaZa support methods

	/// <summary>
	/// Called from the implimenting derivitive class to give it the chance to 
	/// set it's singleton instance to itself allowing it to be used by other classes in
	/// this library.
	/// </summary>
	/// <param name="loader">The ILoader interface provided to the library when loaded.</param>
	/// <seealso cref="ILoader"/>
    public void SetStatic(ZendaZa.ILoader loader)
    {
        // SetStatic replaces the shared static instance with a fresh one from LoadMoto rather than
        // using this object, so the loader is set on that new instance and this object's own
        // loader stays as it was.
        moto = LoadMoto();
        // The loader must be set before any cached property is read, because every load delegate
        // calls loader.LoadInterface when the cache first misses.
        moto.loader = loader;
    }

	/// <summary>
	/// Get's a cached interface based on its Type (e.g. IRsd) name.  Note this is being done
	/// because of the multiple interface classes that can exist in Moto.
	/// </summary>
	/// <returns>The interface</returns>
	protected InterfaceType CachedInterface<InterfaceType>()
	{
		// The interface is cached under its short type name, so two interfaces with the same Name
		// in different namespaces would share one cache entry and the cast in LoadCached would
		// fail for the second.
		return LoadCached(typeof(InterfaceType).Name, LoadMethod<InterfaceType>());
	}

	/// <summary>
	/// Get's a cached interface based on its Type (e.g. IRsd) name.  Note this is being done
	/// because of the multiple interface classes that can exist in Moto.
	/// </summary>
	/// <param name="assemblyName">The assembly name to search for within the loaded library</param>
	/// <returns>The interface</returns>
	protected InterfaceType CachedInterface<InterfaceType>(string assemblyName)
	{
		// The assembly name is part of the key, so each assembly name keeps its own instance.
		return LoadCached(typeof(InterfaceType).Name + "|" + assemblyName, LoadMethod<InterfaceType>(assemblyName));
	}

	/// <summary>
	/// Makes a delegate for an object load method because of the 
	/// generic.
	/// </summary>
	/// <typeparam name="InterfaceType">The interface type</typeparam>
	/// <returns>The delegate</returns>
	protected LoadObject<InterfaceType> LoadMethod<InterfaceType>()
	{
		// The delegate defers the loader call until LoadCached finds no entry, so a cache hit
		// never touches the loader.
		return delegate()
		{
			return loader.LoadInterface<InterfaceType>();
		};
	}

	/// <summary>
	/// Makes a delegate for an object load method because of the 
	/// generic.
	/// </summary>
	/// <typeparam name="InterfaceType">The interface type</typeparam>
	/// <param name="assemblyName">The assembly name to search for within the loaded library</param>
	/// <returns>The delegate</returns>
	protected LoadObject<InterfaceType> LoadMethod<InterfaceType>(string assemblyName)
	{
		// The assembly name is captured by the closure and read only when the delegate runs inside
		// the cache lock.
		return delegate()
		{
			return loader.LoadInterface<InterfaceType>(assemblyName);
		};
	}

	/// <summary>
	/// Generic caching method
	/// </summary>
	/// <typeparam name="ObjectType">The object type to be cached</typeparam>
	/// <param name="name">The moto object name (e.g. IRsd, or ISecurity)</param>
	/// <param name="load">The delegate that loads the moto object interface</param>
	/// <returns>The moto object interface</returns>
	protected ObjectType LoadCached<ObjectType>(string name, LoadObject<ObjectType> load)
    {
		// The lock makes the check and the add one step, so two threads missing at once still load
		// each interface only once; the load runs inside the lock, so a slow load blocks every
		// other cached lookup on this instance.
		lock (cacheLock)
		{
			if (!cache.ContainsKey(name))
			{
				// If load throws, nothing is added and the next call tries again; a null result is
				// stored and returned from then on without reloading.
				cache.Add(name, load());
			}

			// The cast throws InvalidCastException if an entry with the same name was stored under
			// a different type.
			return (ObjectType)cache[name];
		}
    }

	#endregion ZendaZa support methods




	#region ZendaZa support types

	/// <summary>Is the delegate type used for the cache loader method</summary>
	protected delegate ObjectType LoadObject<ObjectType>();

	#endregion ZendaZa support types




	#region ZendaZa support members

	/// <summary>
	/// The lock object for the caching dictionary
	/// </summary>
	private object cacheLock = new object();

	/// <summary>
	/// The interface object cache
	/// </summary>
	private Dictionary<string, object> cache = new Dictionary<string, object>();

	#endregion ZendaZa support members
}
