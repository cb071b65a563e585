/*
 * Lets a user pick a device in the scan dialog, then shows that device's camera in a window until
 * it closes. The first argument, if any, sets the address the dialog scans. Cancelling the dialog
 * ends the program with no window. The two static fields carry the selection and the view from
 * Main to the Shown and FormClosed handlers.
 */
using System;
using System.Net;
using System.Windows.Forms;
using VeldeLio;

namespace VeldeLio.Example
{
	// A caller of the library: picks a device with the scan dialog, then shows its camera until the window closes.
	static class Program
	{
		static DeviceInfo _device;
		static CameraView _cameraView;

		[STAThread]
		static void Main(string[] args)
		{
			using (NetScanDialog dialog = new NetScanDialog())
			{
				if (args.Length > 0)
					dialog.ScanAddress = IPAddress.Parse(args[0]);
				if (dialog.ShowDialog() != DialogResult.OK)
					return;
				_device = dialog.SelectedDevice;
			}

			Form form = new Form();
			form.Text = _device.description;
			form.ClientSize = new System.Drawing.Size(640, 480);
			_cameraView = new CameraView();
			_cameraView.Dock = DockStyle.Fill;
			form.Controls.Add(_cameraView);
			form.Shown += new EventHandler(form_Shown);
			form.FormClosed += new FormClosedEventHandler(form_FormClosed);
			Application.Run(form);
		}

		static void form_Shown(object sender, EventArgs e)
		{
			_cameraView.StartReceive(new Uri("http://" + _device.ipAddress + ":" + _device.httpPort + "/"));
		}

		static void form_FormClosed(object sender, FormClosedEventArgs e)
		{
			_cameraView.StopReceive();
		}
	}
}
