/*
 * Stands in for a CommServer client without network traffic: host, port and connection flag live
 * only in a private cache. Connect just sets the flag, and Dispose clears the cache, so afterwards
 * IsConnected reads false and Host and Port fall back to their defaults.
 */
namespace RendaVio
{
	using ZendaZa;
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Mock implementation that does not communicate to a remote CommServer.
	/// </summary>
	public class FakeCommServerClient : ICommServerClient, IDisposable
	{
		private ICache cache = Moto.NewCache();

		private string TAG
		{
			get { return this.GetType().FullName; }
		}

		public void SetEndPoint(string host, int port)
		{
			cache.Store<string>("Host", host);
			cache.Store<int>("Port", port);
		}
		
		public void SetEndPoint(string host)
		{
			// Keeps the current port, which is 1337 if none was stored.
			this.SetEndPoint(host, Port);
		}
		
		public void Connect()
		{
			cache.Store<bool>("IsConnected", true);
		}
		
		public string Host
		{
			get { return cache.Read<string>("Host", "FakeHost"); }
		}
		
		public int Port
		{
			get { return cache.Read<int>("Port", 1337); }
		}
		
		public bool IsConnected()
		{
			return cache.Read<bool>("IsConnected", false);
		}
		
		public SortedList<string, string> SendCommand(string command)
		{
			return SendCommand(command, string.Empty);
		}
		
		public SortedList<string, string> SendCommand(string command, string data)
		{
			// Ignores both arguments and always returns a new empty list.
			return new SortedList<string, string>();
		}
		
		public void Dispose()
		{
			cache.Clear();
		}
	}
}
