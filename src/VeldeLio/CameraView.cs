/*
 * Shows a motion-JPEG camera stream: the body read by AsyncWebReader is split into parts by
 * MultipartParser, and each JPEG part is decoded and put into the picture box on the UI thread.
 * Both callbacks run on the reader's pool thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace VeldeLio
{
	public partial class CameraView : UserControl
	{
		Regex _regexContentType;
		private int _imageCounter = 0;

		public CameraView()
		{
			_imageCounter = 0;
			_asyncWebReader = new AsyncWebReader();
			_asyncWebReader.DataReady += new AsyncWebReaderDataReadyEventHandler(DataReady);
			_regexContentType = new Regex(@"(?<value>[-a-zA-Z0-9/]+)(?:;\s*boundary=(?<boundary>[-a-zA-Z0-9]+))?");
			InitializeComponent();
		}

		AsyncWebReader _asyncWebReader;
		MultipartParser _multipartParser;

		private void DataReady(object sender, AsyncWebReaderDataReadyEventArgs e)
		{
			// Offset 0 marks the first block of a response, the only point where Content-Type is
			// read; a response that is not multipart/x-mixed-replace gets no parser, and all its
			// data is dropped.
			if (e.Offset == 0)
			{
				Match m = _regexContentType.Match(e.Response.ContentType);
				if (m != null && m.Result("${value}") == "multipart/x-mixed-replace")
				{
					_multipartParser = new MultipartParser(m.Result("${boundary}"));
					_multipartParser.ResponseReady += new MultipartResponseReadyEventHandler(ResponseReady);
				}
				else
				{
					_multipartParser = null;
				}
			}
			if (_multipartParser != null)
			{
				_multipartParser.ParseMultipartContent(e.Data);
			}
		}

		private void ResponseReady(object sender, MultipartResponseReadyEventArgs e)
		{
			// A part without a Content-Type header, or one whose bytes do not decode as an image,
			// throws here and is skipped.
			try
			{
				if (e.Headers["Content-Type"] == "image/jpeg")
				{
					// post new image to  pictureBox
					Image image = Image.FromStream(e.ContentStream);
					pictureBox.Invoke(new SetPictureBoxImageDelegate(SetPictureBoxImage), image);
					_imageCounter++;
				}
			}
			catch
			{
			}
		}

		delegate void SetPictureBoxImageDelegate(Image image);

		private void SetPictureBoxImage(Image image)
		{
			this.pictureBox.Image = image;
		}

		public void StartReceive(Uri uri)
		{
			this.pictureBox.Image = null;
			_asyncWebReader.Start(uri);
		}

		public void StopReceive()
		{
			_asyncWebReader.Stop();
		}

		public int ImageCounter
		{
			get { return _imageCounter; }
		}
	}

}
