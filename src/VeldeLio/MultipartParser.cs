/*
 * Splits a multipart body, fed in blocks of any size, into its parts and raises ResponseReady once
 * per part with that part's headers and content. ParseMultipartContent finds delimiters byte by
 * byte, keeping match progress across calls, and passes each part's bytes to ProcessEmbeddedData.
 * That method's state machine skips the rest of the delimiter line, collects header lines up to
 * the empty line, then copies the content.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace VeldeLio
{
	public class ResponseHeaders: Dictionary<string, string>
	{
		public ResponseHeaders()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	public delegate void MultipartResponseReadyEventHandler(object sender, MultipartResponseReadyEventArgs e);

	public class MultipartResponseReadyEventArgs: EventArgs
	{
		Stream _contentStream;
		ResponseHeaders _headers;

		public MultipartResponseReadyEventArgs(ResponseHeaders headers, Stream contentStream)
		{
			_contentStream = contentStream;
			_headers = headers;
		}

		public Stream ContentStream
		{
			get { return _contentStream; }
		}

		public ResponseHeaders Headers
		{
			get { return _headers; }
		}
	}

	public class MultipartParser
	{
		public event MultipartResponseReadyEventHandler ResponseReady;

		string _boundary;
		int _boundaryPos;
		bool _preamble;
		bool _epilog;

		ResponseState _responseState;
		Regex regexHeaderLine = new Regex(@"(?:(?<id>[-a-zA-Z0-9/]+):)(?:\s*(?<value>.+)?)");
		StringBuilder _headerLine;
		Stream _contentStream;
		ResponseHeaders _headers;

		enum ResponseState
		{
			BoundaryCRLF, InHeaderLine, AfterCR, InContent
		}

		public MultipartParser(string boundary)
		{
			// For boundary "xyz" this is "--xyz--", 7 characters: the first 5 form the delimiter
			// between parts, and all 7 form the closing one.
			_boundary = "--" + boundary + "--";
			_boundaryPos = 0;
			_preamble = true;
			_epilog = false;
			_contentStream = new MemoryStream();
			_headerLine = new StringBuilder();
			_responseState = ResponseState.BoundaryCRLF;
			_headers = new ResponseHeaders();
		}

		public void ParseMultipartContent(byte[] data)
		{
			int startPos = 0;
			int endPos = 0;
			for (int i = 0; i < data.Length; i++)
			{
				if (_boundaryPos < _boundary.Length)
				{
					if (data[i] == _boundary[_boundaryPos])
					{
						if (_boundaryPos == 0)
							endPos = i;
						_boundaryPos++;
					}
					else
					{
						// Fewer than "--" plus the boundary matched, so this is not a delimiter.
						// If the match began in an earlier block (_boundaryPos > i), those bytes
						// were held back there, so they are rebuilt from _boundary and passed on
						// as content.
						if (_boundaryPos < _boundary.Length - 2)
						{
							if (_boundaryPos > i && !_preamble && !_epilog)
								ProcessEmbeddedData(Encoding.ASCII.GetBytes(_boundary), 0, _boundaryPos - i, false);
							_boundaryPos = 0;
						}
						else
						{
							// A full delimiter followed by a byte other than "-": the bytes before
							// the delimiter end the current part, and the next part starts here;
							// with _boundaryPos at 5 for "--xyz", startPos is i, the byte right
							// after the delimiter.
							if (!_preamble)
							{
								ProcessEmbeddedData(data, startPos, endPos - startPos, true);
							}
							startPos = i - (_boundaryPos - (_boundary.Length - 2));
							_boundaryPos = 0;
							_preamble = false;
						}
					}
				}
				else
				{
					// All 7 bytes matched: the closing delimiter ends the last part, and every
					// byte after it is epilogue and ignored.
					if (!_preamble && !_epilog)
					{
						ProcessEmbeddedData(data, startPos, endPos - startPos, true);
					}
					_epilog = true;
				}
			}
			// The open part's bytes read so far are passed on; if a delimiter match is still
			// pending at the block's end, bytes from its first character are held back until the
			// next block settles it.
			if (!_preamble && !_epilog)
			{
				ProcessEmbeddedData(data, startPos, (_boundaryPos > 0 ? endPos : data.Length) - startPos, false);
			}
		}

		/// <summary>
		/// Process data received from the camera
		/// </summary>
		public void ProcessEmbeddedData(byte[] data, int offset, int count, bool lastChunk)
		{
			while (count > 0)
			{
				switch (_responseState)
				{
					case ResponseState.InContent:
						_contentStream.Write(data, offset, count);
						offset += count;
						count = 0;
						break;

					case ResponseState.InHeaderLine:
						// Header lines end with CRLF or a bare LF; an empty line ends the headers
						// and switches to content.
						char c = (char)data[offset++];
						count--;
						if (c == '\r')
						{
							_responseState = ResponseState.AfterCR;
						}
						else if (c == '\n')
						{
							if (_headerLine.Length == 0)
							{
								_responseState = ResponseState.InContent;
							}
							else
							{
								_responseState = ResponseState.InHeaderLine;
								ProcessHeaderLine(_headerLine.ToString());
								_headerLine.Length = 0;
							}
						}
						else
						{
							_headerLine.Append(c);
						}
						break;

					case ResponseState.AfterCR:
						c = (char)data[offset++];
						count--;
						if (c == '\n')
						{
							if (_headerLine.Length == 0)
							{
								_responseState = ResponseState.InContent;
							}
							else
							{
								_responseState = ResponseState.InHeaderLine;
								ProcessHeaderLine(_headerLine.ToString());
								_headerLine.Length = 0;
							}
						}
						else
						{
							// A CR that is not followed by LF stays in the header line; a second
							// CR leaves the state at AfterCR.
							_headerLine.Append('\r');
							if (c != '\r')
							{
								_headerLine.Append(c);
								_responseState = ResponseState.InHeaderLine;
							}
						}
						break;

					case ResponseState.BoundaryCRLF:
						c = (char)data[offset++];
						count--;
						if (c == '\n')
						{
							_responseState = ResponseState.InHeaderLine;
						}
						break;
				}
			}

			// The stream is rewound for the handler and then replaced, so each event keeps its own
			// stream and headers.
			if (lastChunk)
			{
				_contentStream.Seek(0, SeekOrigin.Begin);

				OnResponseReady(new MultipartResponseReadyEventArgs(_headers, _contentStream));
				_contentStream = new MemoryStream();
				_headers = new ResponseHeaders();
				_responseState = ResponseState.BoundaryCRLF;
				_headerLine.Length = 0;
			}
		}

		private void ProcessHeaderLine(string line)
		{
			Match m = regexHeaderLine.Match(line);
			if (m != null)
			{
				try
				{
					string id = m.Result("${id}");
					string value = m.Result("${value}");
					_headers.Add(id, value);
				}
				catch (ArgumentException)
				{
					// if there are duplicate keys, just ignore the second one
				}
			}
		}

		protected virtual void OnResponseReady(MultipartResponseReadyEventArgs e)
		{
			if (ResponseReady != null)
				ResponseReady(this, e);
		}
	}
}
