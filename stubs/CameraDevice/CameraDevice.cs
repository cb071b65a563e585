// Stand-in for the camera device that VeldeLio talks to; it is not the device itself. On 127.0.0.1 only, it
// answers hip/1.0 "request:echo" datagrams on UDP and streams JPEG frames that it draws, as
// multipart/x-mixed-replace over HTTP, so that the scan and the camera view run on this machine.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace VeldeLio.Stubs
{
	public class CameraDevice
	{
		const string Boundary = "veldelio-frame";
		const int Width = 320;
		const int Height = 240;

		UdpClient _udp;
		TcpListener _http;
		bool _running;

		public CameraDevice(int udpPort, int httpPort)
		{
			_udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, udpPort));
			_http = new TcpListener(IPAddress.Loopback, httpPort);
			_http.Start();
		}

		public int HttpPort
		{
			get { return ((IPEndPoint)_http.LocalEndpoint).Port; }
		}

		public void Start()
		{
			_running = true;
			StartThread(new ParameterizedThreadStart(AnswerEchoes), null);
			StartThread(new ParameterizedThreadStart(AcceptClients), null);
		}

		public void Stop()
		{
			_running = false;
			_udp.Close();
			_http.Stop();
		}

		private static void StartThread(ParameterizedThreadStart start, object state)
		{
			Thread thread = new Thread(start);
			thread.IsBackground = true;
			thread.Start(state);
		}

		private void AnswerEchoes(object state)
		{
			try
			{
				while (_running)
				{
					IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
					string request = Encoding.ASCII.GetString(_udp.Receive(ref sender));
					if (request.StartsWith("hip/1.0") && Array.IndexOf(request.Replace("\r", "").Split('\n'), "request:echo") > 0)
					{
						byte[] reply = Encoding.ASCII.GetBytes("hip/1.0\r\ndescription:VeldeLio stand-in camera\r\n"
							+ "serial-number:STANDIN-0001\r\nmac-address:02:00:00:00:00:01\r\nip_addr:127.0.0.1\r\n"
							+ "http_port:" + HttpPort + "\r\nsw-version:1.0-standin\r\ncamera-resolution:" + Width + "x" + Height + "\r\n");
						_udp.Send(reply, reply.Length, sender);
					}
				}
			}
			catch (Exception)
			{
				// stopped
			}
		}

		private void AcceptClients(object state)
		{
			try
			{
				while (_running)
					StartThread(new ParameterizedThreadStart(StreamFrames), _http.AcceptTcpClient());
			}
			catch (Exception)
			{
				// stopped
			}
		}

		private void StreamFrames(object state)
		{
			TcpClient client = (TcpClient)state;
			try
			{
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				while (reader.ReadLine().Length > 0)
				{
					// the request's lines, up to the blank one, ask for the stream whatever they say
				}
				Write(stream, "HTTP/1.0 200 OK\r\nContent-Type: multipart/x-mixed-replace;boundary=" + Boundary + "\r\n\r\n");
				for (int frame = 1; _running; frame++)
				{
					byte[] jpeg = DrawFrame(frame);
					Write(stream, "--" + Boundary + "\r\nContent-Type: image/jpeg\r\nContent-Length: " + jpeg.Length + "\r\n\r\n");
					stream.Write(jpeg, 0, jpeg.Length);
					Write(stream, "\r\n");
					Thread.Sleep(200);
				}
			}
			catch (Exception)
			{
				// the client went
			}
			finally
			{
				client.Close();
			}
		}

		private static void Write(Stream stream, string text)
		{
			byte[] data = Encoding.ASCII.GetBytes(text);
			stream.Write(data, 0, data.Length);
		}

		private static byte[] DrawFrame(int frame)
		{
			using (Bitmap bitmap = new Bitmap(Width, Height))
			using (Graphics graphics = Graphics.FromImage(bitmap))
			using (Font font = new Font(FontFamily.GenericSansSerif, 24))
			using (MemoryStream jpeg = new MemoryStream())
			{
				graphics.Clear(Color.SteelBlue);
				graphics.DrawString("Frame " + frame, font, Brushes.White, 20, 20);
				bitmap.Save(jpeg, ImageFormat.Jpeg);
				return jpeg.ToArray();
			}
		}

		public static void Main(string[] args)
		{
			CameraDevice device = new CameraDevice(8002, args.Length > 0 ? int.Parse(args[0]) : 8080);
			device.Start();
			Console.WriteLine("Stand-in camera device: hip/1.0 on udp://127.0.0.1:8002, stream on http://127.0.0.1:" + device.HttpPort + "/");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
