using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using NUnit.Framework;
using VeldeLio;
using VeldeLio.Stubs;

namespace VeldeLio.Tests
{
	[TestFixture]
	public class NetScanDialogTests
	{
		List<UdpChannelMessageReceivedEventArgs> _received = new List<UdpChannelMessageReceivedEventArgs>();
		NetScanDialog _dialog;
		List<string> _rows = new List<string>();
		bool _okBeforeSelection;
		bool _okAfterSelection;
		DeviceInfo _deviceBeforeSelection;
		DeviceInfo _deviceAfterSelection;

		[Test]
		public void ScanListsTheDeviceOnceAndSelectsIt()
		{
			// UDP 8002 is where the dialog sends its requests, as DisposedDialogReleasesItsPort
			// shows by listening there; HTTP port 0 picks a free port.
			CameraDevice device = new CameraDevice(8002, 0);
			device.Start();
			try
			{
				using (_dialog = new NetScanDialog())
				{
					_dialog.ScanAddress = IPAddress.Loopback;
					_dialog.Activated += new EventHandler(ScanAndSelect);
					_dialog.ShowDialog();
				}
				// One row, although the device answers each of the dialog's requests: address,
				// serial number, description and software version.
				Assert.AreEqual(new string[] { "127.0.0.1|STANDIN-0001|VeldeLio stand-in camera|1.0-standin" }, _rows.ToArray());
				// OK stays disabled and SelectedDevice stays null until a row is selected.
				Assert.IsFalse(_okBeforeSelection);
				Assert.IsNull(_deviceBeforeSelection);
				Assert.IsTrue(_okAfterSelection);
				Assert.AreEqual("127.0.0.1", _deviceAfterSelection.ipAddress);
				// httpPort holds text, so it is compared with the port number's string form.
				Assert.AreEqual(device.HttpPort.ToString(), _deviceAfterSelection.httpPort);
			}
			finally
			{
				device.Stop();
			}
		}

		// Runs in the dialog's own message loop, after the dialog's own Activated handler has started the scan,
		// as its user would: waits for the scan, notes what the dialog shows, selects the row.
		private void ScanAndSelect(object sender, EventArgs e)
		{
			// The handler removes itself at once, because Activated fires again whenever the
			// dialog is activated.
			_dialog.Activated -= new EventHandler(ScanAndSelect);
			ListView list = (ListView)_dialog.Controls["lvDevices"];
			Button ok = (Button)_dialog.Controls["btnOk"];
			Pump.Until(delegate { return list.Items.Count > 0; }, 5000);
			Pump.For(1000); // the answers to all four requests come in
			foreach (ListViewItem item in list.Items)
				_rows.Add(item.Text + "|" + item.SubItems[1].Text + "|" + item.SubItems[2].Text + "|" + item.SubItems[3].Text);
			_okBeforeSelection = ok.Enabled;
			_deviceBeforeSelection = _dialog.SelectedDevice;
			foreach (ListViewItem item in list.Items)
				item.Selected = true;
			_okAfterSelection = ok.Enabled;
			_deviceAfterSelection = _dialog.SelectedDevice;
			_dialog.Close();
		}

		[Test]
		public void ChannelDeliversHipMessagesOnly()
		{
			// Fixed ports 48001 and 48002 must be free on the test machine.
			UdpChannel sender = new UdpChannel(48001);
			UdpChannel receiver = new UdpChannel(48002);
			receiver.MessageReceived += new UdpChannelMessageReceivedEventHandler(MessageReceived);
			using (UdpClient raw = new UdpClient())
			{
				byte[] junk = Encoding.ASCII.GetBytes("junk/1.0\nrequest:echo\n");
				raw.Send(junk, junk.Length, "127.0.0.1", 48002);
			}
			UdpChannelMessage message = new UdpChannelMessage();
			message.Add("request", "echo");
			message.Add("http_port", "8080");
			sender.SendMessage(message, new IPEndPoint(IPAddress.Loopback, 48002));
			sender.SendMessage(message, new IPEndPoint(IPAddress.Loopback, 48002));

			// More than one message must arrive: the handler throws on the first, so the second
			// shows the channel went on receiving.
			Assert.IsTrue(Pump.Until(delegate { lock (_received) return _received.Count > 1; }, 5000));
			lock (_received)
			{
				Assert.AreEqual(message, _received[0].Message);
				// Source is the sending channel's own bound port.
				Assert.AreEqual(new IPEndPoint(IPAddress.Loopback, 48001), _received[0].Source);
			}
		}

		// fails as a handler may, on a dialog that is gone: the channel must go on receiving
		private void MessageReceived(object sender, UdpChannelMessageReceivedEventArgs e)
		{
			lock (_received)
				_received.Add(e);
			throw new ObjectDisposedException("NetScanDialog");
		}

		[Test]
		public void DisposedDialogReleasesItsPort()
		{
			using (UdpClient device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 8002)))
			{
				// The receive timeout turns a missing request into a failure instead of a hang.
				device.Client.ReceiveTimeout = 5000;
				using (_dialog = new NetScanDialog())
				{
					_dialog.ScanAddress = IPAddress.Loopback;
					_dialog.Activated += new EventHandler(CloseDialog);
					_dialog.ShowDialog();
				}
				IPEndPoint dialogEnd = null;
				// The first datagram is the dialog's request, which reveals the dialog's endpoint.
				device.Receive(ref dialogEnd);
				// Connecting to the dialog's endpoint lets a refusal of the next datagram come
				// back as an error on Receive, which shows no socket holds that port any more.
				device.Connect(dialogEnd);
				device.Send(new byte[1], 1);
				SocketException refused = Assert.Throws<SocketException>(delegate { device.Receive(ref dialogEnd); });
				Assert.AreEqual(SocketError.ConnectionRefused, refused.SocketErrorCode);
			}
		}

		private void CloseDialog(object sender, EventArgs e)
		{
			_dialog.Close();
		}
	}
}
