/*
 * Contracts linking output devices to local drivers and to remote communication servers.
 * IOutputDevice runs commands and answers which operations are possible. IOutputDriver is the
 * disposable driver side raising state and progress events, with logging and extended progress
 * split into optional interfaces. ICommClient, ICommClientCommunicator and ICommServerDevice
 * reference each other through Communicator, Driver, OutputDevice and POSClient properties.
 * ICommServer starts and stops a server, and ISendGalvirenJob submits jobs by command key.
 */
using Galviren.ConvertObjects;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Galviren
{
	public interface IOutputDevice
	{
		bool DeviceCreated { get; set; }

		DeviceState4 DeviceState { get; }

		/// <summary>
		/// sourceServerType is a CommServerType while ICommServer.ServerType is a CommClientType;
		/// their numbers differ for the same names, so converting between them by cast mixes up
		/// server kinds.
		/// </summary>
		Answer ExecuteCommand(CommandDef cmd, CommServerType sourceServerType);

		void ExecuteCommands(Bill bill, bool isFromBillSale, bool isBeforeSale, CommServerType sourceServerType);

		string GetDeviceFirstCode();

		string GetDeviceName();

		Answer GetUprocessedRequests(bool showMsg);

		DeviceType GetUseDevice();

		void HandleException(Exception ex, bool showMsg);

		/// <summary>
		/// Overload with a user-facing message; userMessage may be null.
		/// </summary>
		void HandleException(Exception ex, bool showMsg, string? userMessage);
		 
		bool InitializeDevice();

		bool IsFunctionAllow(Operation operation);

		/// <summary>
		/// Is possible execute Operation on device
		/// </summary>
		/// <param name="operation"></param>
		/// <returns></returns>
		bool IsPossible(Operation operation);

		/// <summary>
		/// Is possible execute Operation on device
		/// </summary>
		/// <param name="operation"></param>
		/// <returns></returns>
		bool IsPossible(Operation operation, DeviceType device);

		bool IsPossiblePOSServerClient(Operation operation);

		bool IsPossibleServerDevice(Operation operation);
	}

	public interface IOutputDriver : IDisposable
	{
		bool TestDevice(int situation = 0);

		event DeviceState4.ChangeStateHandler ChangeState;

		event ShowProgressEventHandler ShowProgress;

		bool CheckPortIdentity(PortChangeEventArgs e);

		void InitDriver();

		InfoDevice GetDeviceInfo();
	}

	public interface IOutputDriverLog
	{
		event LogDeviceEventHandler LogDevice;
	}

	public interface IOutputDriverProgress
	{
		event ShowProgressExtEventHandler ShowProgressExt;
	}

	/// <summary>
	/// Declares Dispose without extending IDisposable, so a using statement cannot take an
	/// ICommClient and callers must call Dispose or Close themselves.
	/// </summary>
	public interface ICommClient
	{
		ICommClientCommunicator Communicator { get; set; }

		ICommServerDevice Driver { get; set; }

		bool IsOpen { get; }

		bool IsServerConnected { get; }

		IOutputDevice OutputDevice { get; set; }

		void Close();

		void Dispose();

		CommServerAnswer[] SendXml(GalvirenJobData xmlTask);

		/// <summary>
		/// Overload that lets the caller choose whether failures show a message or throw.
		/// </summary>
		CommServerAnswer[] SendXml(GalvirenJobData xmlTask, bool showMessage, bool throwEx);

		void SetDevicesSates(ServerState ret);

		ServerState TestServer(GalvirenJobData xmlTask, bool handleException = true);

		bool TestDevice(GalvirenJobData xmlTask, string deviceCode, bool handleException = true);

		bool CancelJob(GalvirenJobData jobData, bool throwEx);

		bool WasFirstRequest { get; }
	}

	public interface ICommClientHubCommunicator
	{
		bool IsServerConnected { get; }
	}

	/// <summary>
	/// Mirrors the client's SendXml, CancelJob, TestServer, IsOpen, Close and Dispose members and
	/// adds ReconnectAllClients.
	/// </summary>
	public interface ICommClientCommunicator
	{
		IOutputDevice OutputDevice { get; set; }

		ICommServerDevice Driver { get; set; }

		CommServerAnswer[] SendXml(GalvirenJobData xmlTask);

		bool CancelJob(GalvirenJobData jobData, bool throwEx = false);

		ServerState TestServer(GalvirenJobData xmlTask);

		bool IsOpen { get; }

		void Dispose();

		void Close();

		void ReconnectAllClients(int milisecondToReconnect);
	}

	public interface ICommServerDevice
	{
		DeviceType DeviceType { get; }

		IOutputDevice OutputDevice { get; set; }
		/// <summary>
		/// Read-only back reference from the server device to its POS client, while the client's
		/// Driver property points the other way.
		/// </summary>
		ICommClient POSClient { get; }
		List<string> ServerDeviceCodes { get; set; }
		List<DeviceState4> ServerDevicesStates { get; set; }
		event DeviceState4.ChangeStateHandler ChangeState;
		event ShowProgressEventHandler ShowProgress;
	}

	public interface ICommServer : IDisposable
	{
		Task StartServer();
		void StopServer();
		bool IsRunning { get; }
		bool IsActive { get; }

		CommClientType ServerType { get; }

		CommServerState ServerState { get; }
	}

	public interface ISendGalvirenJob
	{
		void SendGalvirenJob(GalvirenJob job, string commandKey, string commandName = null);
	}

}
