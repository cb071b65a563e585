using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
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
	public class CameraViewTests
	{
		CameraDevice _device;
		Uri _uri;
		List<AsyncWebReaderDataReadyEventArgs> _blocks = new List<AsyncWebReaderDataReadyEventArgs>();

		[SetUp]
		public void StartDevice()
		{
			// Port 0 lets the system choose free UDP and HTTP ports; HttpPort then reports the
			// HTTP port the listener actually got.
			_device = new CameraDevice(0, 0);
			_device.Start();
			_uri = new Uri("http://127.0.0.1:" + _device.HttpPort + "/");
		}

		[TearDown]
		public void StopDevice()
		{
			_device.Stop();
		}

		[Test]
		public void ShowsFramesUntilStopped()
		{
			using (Form form = new Form())
			{
				CameraView view = new CameraView();
				view.Dock = DockStyle.Fill;
				form.Controls.Add(view);
				form.Show();
				view.StartReceive(_uri);
				// Two frames, not one, show the view kept decoding after the first; the picture
				// box is then found by its control name.
				Assert.IsTrue(Pump.Until(delegate { return view.ImageCounter >= 2; }, 10000));
				Assert.IsNotNull(((PictureBox)view.Controls["pictureBox"]).Image);
				view.StopReceive();
				// The first wait lets blocks already on their way arrive; after that the counter
				// must not move for a further second, which shows receiving really stopped.
				Pump.For(500);
				int count = view.ImageCounter;
				Pump.For(1000);
				Assert.AreEqual(count, view.ImageCounter);
			}
		}

		// a server that writes a space before the boundary parameter, a boundary that starts with dashes
		// and part headers in lower case
		[Test]
		public void ShowsFramesOfOtherHeaderForms()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			MemoryStream jpeg = new MemoryStream();
			using (Bitmap bitmap = new Bitmap(8, 8))
				bitmap.Save(jpeg, ImageFormat.Jpeg);
			using (Form form = new Form())
			{
				CameraView view = new CameraView();
				form.Controls.Add(view);
				form.Show();
				view.StartReceive(new Uri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/"));
				using (TcpClient client = listener.AcceptTcpClient())
				using (NetworkStream stream = client.GetStream())
				{
					StreamReader request = new StreamReader(stream, Encoding.ASCII);
					while (request.ReadLine().Length > 0)
					{
					}
					// The closing delimiter "----frame--" ends the body, and the connection closes
					// before any message is pumped, so the single part must come out of data
					// already sent.
					Write(stream, "HTTP/1.0 200 OK\r\nContent-Type: multipart/x-mixed-replace; boundary=--frame\r\n\r\n"
						+ "----frame\r\ncontent-type: image/jpeg\r\n\r\n");
					stream.Write(jpeg.ToArray(), 0, (int)jpeg.Length);
					Write(stream, "\r\n----frame--\r\n");
				}
				listener.Stop();
				// Exactly one image: the epilogue after the closing delimiter must not count as a
				// frame.
				Assert.IsTrue(Pump.Until(delegate { return view.ImageCounter == 1; }, 5000));
			}
		}

		private static void Write(Stream stream, string text)
		{
			byte[] data = Encoding.ASCII.GetBytes(text);
			stream.Write(data, 0, data.Length);
		}

		[Test]
		public void ReaderGivesEveryBlockAtItsOffset()
		{
			AsyncWebReader reader = new AsyncWebReader();
			reader.DataReady += new AsyncWebReaderDataReadyEventHandler(DataReady);
			reader.Start(_uri);
			// Reading stops once four or more blocks have arrived, or after ten seconds; the lock
			// is taken because the handler adds to the list.
			bool enough = Pump.Until(delegate { lock (_blocks) return _blocks.Count >= 4; }, 10000);
			reader.Stop();
			Assert.IsTrue(enough);
			lock (_blocks)
			{
				Assert.AreEqual(0, _blocks[0].Offset);
				StringAssert.StartsWith("multipart/x-mixed-replace;boundary=", _blocks[0].Response.ContentType);
				// Each block must start where the previous one ended, e.g. blocks of 100 and 150
				// bytes at offsets 0 and 100 make the next offset 250, so there are no gaps or
				// overlaps.
				for (int i = 1; i < _blocks.Count; i++)
					Assert.AreEqual(_blocks[i - 1].Offset + _blocks[i - 1].Data.Length, _blocks[i].Offset);
			}
		}

		private void DataReady(object sender, AsyncWebReaderDataReadyEventArgs e)
		{
			lock (_blocks)
				_blocks.Add(e);
		}
	}
}
