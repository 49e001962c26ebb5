using System;
using System.Linq;
using System.Net.Sockets;
using NotifyPropertyChangedPattern;
using System.ComponentModel;

namespace Environmental_DustTrak_Checkout.Services
{
	/// <summary>
	/// Manages the communication with the instrument and background thread to get the data
	/// </summary>
	public partial class EnvDustTrakDataSource : ObservableViewModelObject
	{
		BackgroundWorker worker;
		readonly ObservableEnvDustTrakData observables;
		Boolean errorOccurred;

		/// <summary>
		/// Parametrized constructor populates the private fields.
		/// It connects to the device
		/// </summary>
		/// <param name="addr"> IP Address of device </param>
		/// <param name="port"> Port Number of device </param>
		public EnvDustTrakDataSource(String addr, int port)
		{
			device = new DeviceCommunication(addr, port);
			worker = new BackgroundWorker();
			worker.WorkerSupportsCancellation = true;
			observables = new ObservableEnvDustTrakData();
			// Property changes on the observables are re-raised through this object's handler.
			observables.PropertyChanged += RaisePropertyChangedEvent;
			// Neither model type flag is set at construction.
			observables.IsBasicType = false;
			observables.IsAdvancedType = false;

			if (!ConnectToDevice(addr, port, true))
			{
				Disconnect();
			}
		}

		/// <summary>
		/// Disconnect from instrument
		/// </summary>
		public void Disconnect()
		{
			// CancelAsync only sets CancellationPending, and the worker must check it. The call
			// returns without waiting for the worker to stop.
			worker.CancelAsync();
			observables.Disconnect();
			// ensure the communication interface is disconnected
			device.Disconnect();
		}

		#region Properties
		public ObservableEnvDustTrakData Observables
		{
			get { return observables; }
		}
		#endregion
	}
}
