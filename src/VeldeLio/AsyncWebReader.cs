/*
 * Streams an HTTP response body on a thread-pool thread and raises DataReady for each block read,
 * with the block's bytes and the count of bytes delivered before it. Start creates the request and
 * queues the read; Stop aborts it, which ends the read loop through its exception handler.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;

namespace VeldeLio
{
	public delegate void AsyncWebReaderDataReadyEventHandler(object sender, AsyncWebReaderDataReadyEventArgs e);

	public class AsyncWebReaderDataReadyEventArgs : EventArgs
	{
		WebResponse _response;
		Int32 _offset;
		Byte[] _data;

		public AsyncWebReaderDataReadyEventArgs(WebResponse response, int offset, byte[] data)
		{
			_response = response;
			_offset = offset;
			_data = data;
		}

		public Byte[] Data
		{
			get { return _data; }
		}

		public WebResponse Response
		{
			get { return _response; }
		}

		public int Offset
		{
			get { return _offset; }
		}
	}

	public class AsyncWebReader
	{
		WebRequest _request;

		public AsyncWebReader()
		{
		}

		public event AsyncWebReaderDataReadyEventHandler DataReady;

		public void Start(Uri uri)
		{
			_request = WebRequest.Create(uri);
			ThreadPool.QueueUserWorkItem(new WaitCallback(Read), _request);
		}

		/// <summary>
		/// Aborts only the request made by the most recent Start; before any Start it does nothing.
		/// </summary>
		public void Stop()
		{
			if (_request != null)
				_request.Abort();
		}

		// reads on a pool thread, never on the caller's, until the stream ends or Stop aborts the request
		private void Read(object request)
		{
			try
			{
				using (WebResponse response = ((WebRequest)request).GetResponse())
				using (Stream stream = response.GetResponseStream())
				{
					byte[] buffer = new byte[4096];
					int offset = 0;
					int count;
					while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
					{
						// Each event gets its own array of exactly count bytes, because the shared
						// buffer is overwritten by the next read.
						byte[] data = new byte[count];
						Array.Copy(buffer, data, count);
						if (DataReady != null)
							DataReady(this, new AsyncWebReaderDataReadyEventArgs(response, offset, data));
						offset += count;
					}
				}
			}
			catch (Exception)
			{
				// the request was stopped or the connection ended: the reading ends quietly
			}
		}
	}
}
