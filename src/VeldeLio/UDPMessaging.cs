/*
 * Sends and receives text messages over one UDP socket. A message is a header line "hip/1.0"
 * followed by one "name:value" line per entry, in ASCII. The constructor binds the socket and
 * starts a receive loop: each completed receive parses the datagram, raises MessageReceived on the
 * callback thread, and starts the next receive. Close ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Text.RegularExpressions;

namespace VeldeLio
{
	public class UdpChannelMessage : Dictionary<string, string>
	{
		public UdpChannelMessage()
			: base()
		{
		}
	}

	public delegate void UdpChannelMessageReceivedEventHandler(object sender, UdpChannelMessageReceivedEventArgs e);

	public class UdpChannelMessageReceivedEventArgs : EventArgs
	{
		UdpChannelMessage message;
		EndPoint source;

		public UdpChannelMessageReceivedEventArgs(UdpChannelMessage message, EndPoint source)
			: base()
		{
			this.Message = message;
			this.Source = source;
		}

		public UdpChannelMessage Message
		{
			get { return message; }
			set { message = value; }
		}

		public EndPoint Source
		{
			get { return source; }
			set { source = value; }
		}
	}

	public class UdpChannel
	{
		Socket _socket;
		Regex _reMessage;

		public UdpChannel(int port)
		{
			_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			// Needed for sending to a broadcast address.
			_socket.EnableBroadcast = true;
			_socket.Bind(new IPEndPoint(IPAddress.Any, port));

			_reMessage = new Regex(@"(?:(?<name>[-a-zA-Z0-9/_]+):)(?:\s*(?<value>.+)?)");
			BeginReceiveNextMessage();
		}

		public event UdpChannelMessageReceivedEventHandler MessageReceived;

		protected virtual void OnMessageReceived(UdpChannelMessage message, EndPoint source)
		{
			if (MessageReceived != null)
				MessageReceived(this, new UdpChannelMessageReceivedEventArgs(message, source));
		}

		public void SendMessage(UdpChannelMessage message, EndPoint destination)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("hip/1.0");
			foreach (string key in message.Keys)
			{
				// For a request of "echo" the datagram is "hip/1.0" then "request:echo", each line
				// ended by Environment.NewLine.
				sb.AppendLine(key + ":" + message[key]);
			}

			byte[] data = System.Text.Encoding.ASCII.GetBytes(sb.ToString());
			_socket.SendTo(data, destination);
		}

		public void Close()
		{
			_socket.Close();
		}

		private void BeginReceiveNextMessage()
		{
			EndPoint rxSource = new IPEndPoint(IPAddress.Any, 0);
			// A new buffer for each receive travels to the callback as the async state, so the
			// callback reads the bytes of its own receive.
			byte[] rxBuffer = new byte[1536];

			try
			{
				_socket.BeginReceiveFrom(rxBuffer, 0, rxBuffer.Length, SocketFlags.None, ref rxSource, DataReceivedCallback, rxBuffer);
			}
			catch (ObjectDisposedException)
			{
				// the channel is closed: receiving ends
			}
		}

		private void DataReceivedCallback(IAsyncResult ar)
		{
			try
			{
				EndPoint rxSource = new IPEndPoint(IPAddress.Any, 0);
				int bytesReceived = _socket.EndReceiveFrom(ar, ref rxSource);

				byte[] rxBuffer = (byte[])ar.AsyncState;
				string dataString = System.Text.Encoding.ASCII.GetString(rxBuffer, 0, bytesReceived);

				UdpChannelMessage message = StringToMessage(dataString);
				if (message != null)
				{
					OnMessageReceived(message, rxSource);
				}
			}
			catch (Exception)
			{
				// neither a socket error nor a failing handler may end the process or the receiving
			}

			// Rearmed even after an error, so one bad datagram does not stop receiving; after
			// Close, BeginReceiveFrom throws ObjectDisposedException and the loop ends.
			BeginReceiveNextMessage();
		}


		private UdpChannelMessage StringToMessage(string text)
		{
			UdpChannelMessage message = new UdpChannelMessage();

			string[] lines = text.Split('\n');
			// A datagram without the "hip/1.0" first line returns null and raises no event.
			if ((lines.Length > 0) && lines[0].StartsWith("hip/1.0"))
			{
				for (int i = 1; i < lines.Length; i++)
				{
					// Lines are split on LF and trailing CR is trimmed, so CRLF and LF endings
					// both parse; lines without "name:" are skipped, and a repeated name keeps its
					// first value.
					string line = lines[i].TrimEnd('\r', '\n');
					Match m = _reMessage.Match(line);
					if (m.Success)
					{
						try
						{
							string key = m.Result("${name}");
							string value = m.Result("${value}");
							message.Add(key, value);
						}
						catch (ArgumentException)
						{
						}
					}
				}
			}
			else
				return null;
			return message;
		}
	}
}
