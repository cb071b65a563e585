using System;
using System.Net;

namespace VeldeLio
{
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
}
