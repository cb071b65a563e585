using System;
using System.Collections.Generic;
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
				Assert.IsTrue(Pump.Until(delegate { return view.ImageCounter >= 2; }, 10000));
				Assert.IsNotNull(((PictureBox)view.Controls["pictureBox"]).Image);
				view.StopReceive();
				Pump.For(500);
				int count = view.ImageCounter;
				Pump.For(1000);
				Assert.AreEqual(count, view.ImageCounter);
			}
		}

		[Test]
		public void ReaderGivesEveryBlockAtItsOffset()
		{
			AsyncWebReader reader = new AsyncWebReader();
			reader.DataReady += new AsyncWebReaderDataReadyEventHandler(DataReady);
			reader.Start(_uri);
			bool enough = Pump.Until(delegate { lock (_blocks) return _blocks.Count >= 4; }, 10000);
			reader.Stop();
			Assert.IsTrue(enough);
			lock (_blocks)
			{
				Assert.AreEqual(0, _blocks[0].Offset);
				StringAssert.StartsWith("multipart/x-mixed-replace;boundary=", _blocks[0].Response.ContentType);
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
