/*
 * Finds devices by sending UDP echo requests and lists each device that replies, so the user can
 * pick one. Replies arrive on the channel's receive thread and are marshalled to the UI thread,
 * where one row per IP address holds its DeviceInfo in Tag. Selecting a row fills SelectedDevice
 * and enables OK.
 */
using System;
using System.Windows.Forms;
using System.Net;
using VeldeLio.Properties;

namespace VeldeLio
{
	public partial class NetScanDialog : Form
	{
		private int sendCounter = 0;

		/// <summary>
		/// Port 0 binds to a port the system picks, and replies come back to that port.
		/// </summary>
		private UdpChannel chnl = new UdpChannel(0);
		DeviceInfo _selectedDevice = null;
		/// <summary>
		/// Each activation sends to this address, so set ScanAddress before showing the dialog; the
		/// default is the limited broadcast address.
		/// </summary>
		IPAddress _scanAddress = IPAddress.Broadcast;

		public NetScanDialog()
		{
			InitializeComponent();

			this.chnl.MessageReceived += new UdpChannelMessageReceivedEventHandler(chnl_MessageReceived);
		}


		public DeviceInfo SelectedDevice
		{
			get { return _selectedDevice; }
		}

		public IPAddress ScanAddress
		{
			get { return _scanAddress; }
			set { _scanAddress = value; }
		}

		/// <summary>
		/// Runs on every activation, not only the first, so returning to the dialog rescans from an
		/// empty list with OK disabled.
		/// </summary>
		private void NetScanDialog_Activated(object sender, EventArgs e)
		{
			btnOk.Enabled = false;

			RefreshList();
		}

		private void RefreshList()
		{
			this.lvDevices.Items.Clear();
			BroadcastRequest();
			// The first request is already sent, so ticks at counter 1, 2 and 3 send three more
			// and the fourth tick stops the timer: four requests, 150 ms apart.
			sendCounter = 1;
			timerSend.Interval = 150;
			timerSend.Start();
		}

		private void BroadcastRequest()
		{
			UdpChannelMessage request = new UdpChannelMessage();
			request.Add("request", "echo");
			chnl.SendMessage(request, new IPEndPoint(_scanAddress, 8002));
		}

		/// <summary>
		/// Runs on the socket's callback thread. Missing keys leave fields null; a missing ip_addr
		/// falls back to the sender's address and a missing http_port to "80".
		/// </summary>
		private void chnl_MessageReceived(object sender, UdpChannelMessageReceivedEventArgs e)
		{
			DeviceInfo hipInfo = new DeviceInfo();

			e.Message.TryGetValue("description", out hipInfo.description);
			e.Message.TryGetValue("serial-number", out hipInfo.serialNumber);
			e.Message.TryGetValue("mac-address", out hipInfo.macAddress);
			e.Message.TryGetValue("ip_addr", out hipInfo.ipAddress);
			e.Message.TryGetValue("http_port", out hipInfo.httpPort);
			e.Message.TryGetValue("sw-version", out hipInfo.version);
			e.Message.TryGetValue("camera-resolution", out hipInfo.cameraResolution);

			if (hipInfo.ipAddress == null)
			{
				hipInfo.ipAddress = ((IPEndPoint)e.Source).Address.ToString();
			}
			if (hipInfo.httpPort == null)
			{
				hipInfo.httpPort = "80";
			}

			lvDevices.Invoke(new AddDeviceToListInvoker(AddDeviceToList), hipInfo);
		}

		private void timerSend_Tick(object sender, EventArgs e)
		{
			if (sendCounter < 4)
			{
				BroadcastRequest();
				sendCounter++;
			}
			else
				timerSend.Stop();
		}

		delegate void AddDeviceToListInvoker(DeviceInfo hipInfo);

		private void AddDeviceToList(DeviceInfo hipInfo)
		{
			foreach (ListViewItem lvi in lvDevices.Items)
			{
				// Several requests go out per scan, so one device can answer more than once; only
				// its first reply becomes a row.
				if (lvi.Text == hipInfo.ipAddress) return; // no duplicates
			}

			ListViewItem newLvi = lvDevices.Items.Add(hipInfo.ipAddress);
			newLvi.Tag = hipInfo;
			newLvi.SubItems.Add(hipInfo.serialNumber);
			newLvi.SubItems.Add(hipInfo.description);
			newLvi.SubItems.Add(hipInfo.version);
			newLvi.SubItems.Add(hipInfo.cameraResolution);
		}

		private void lvDevices_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lvDevices.SelectedItems.Count > 0)
			{
				_selectedDevice = (DeviceInfo)lvDevices.SelectedItems[0].Tag;
				btnOk.Enabled = true;
			}
			else
			{
				_selectedDevice = null;
				btnOk.Enabled = false;
			}
		}

		private void lvDevices_DoubleClick(object sender, EventArgs e)
		{
			if (lvDevices.SelectedItems.Count > 0)
			{
				DialogResult = System.Windows.Forms.DialogResult.OK;
			}
		}
	}

	public class DeviceInfo
	{
		public string ipAddress;
		public string httpPort;
		public string description;
		public string macAddress;
		public string version;
		public string serialNumber;
		public string cameraResolution;
	}
}
