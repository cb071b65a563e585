/*
 * Feeds a multipart body to a MultipartParser for boundary "frame", cut into chunks at given
 * markers, and records each part it reports as its Content-Type header, a bar and its content. The
 * cuts put delimiters and headers across chunk ends, so the parts must come out as they would from
 * one unbroken body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NUnit.Framework;
using VeldeLio;

namespace VeldeLio.Tests
{
	[TestFixture]
	public class MultipartParserTests
	{
		List<string> _parts;

		private List<string> Parse(string body, params string[] cutsAfter)
		{
			_parts = new List<string>();
			MultipartParser parser = new MultipartParser("frame");
			parser.ResponseReady += new MultipartResponseReadyEventHandler(ResponseReady);
			byte[] data = Encoding.ASCII.GetBytes(body);
			int start = 0;
			foreach (string cut in cutsAfter)
			{
				// A cut ends just after the first match of its marker at or after the previous
				// cut; e.g. "first\r\n--fr" splits the next delimiter after "--fr".
				int end = body.IndexOf(cut, start) + cut.Length;
				parser.ParseMultipartContent(Chunk(data, start, end));
				start = end;
			}
			// Whatever follows the last cut goes in as the final chunk.
			parser.ParseMultipartContent(Chunk(data, start, data.Length));
			return _parts;
		}

		private static byte[] Chunk(byte[] data, int start, int end)
		{
			byte[] chunk = new byte[end - start];
			Array.Copy(data, start, chunk, 0, chunk.Length);
			return chunk;
		}

		private void ResponseReady(object sender, MultipartResponseReadyEventArgs e)
		{
			_parts.Add(e.Headers["Content-Type"] + "|" + new StreamReader(e.ContentStream, Encoding.ASCII).ReadToEnd());
		}

		// the line break before a delimiter stays with the part's content
		[Test]
		public void PartsCutAcrossChunksComeOutWhole()
		{
			List<string> parts = Parse("--frame\r\nContent-Type: text/plain\r\n\r\nfirst\r\n--frame\r\nContent-Type: image/jpeg\r\n\r\nsecond\r\n"
				+ "--frame\r\nContent-Type: text/html\r\n\r\nthird\r\n--frame--\r\n", "first\r\n--fr", "Content-Ty", "second\r\n--");
			Assert.AreEqual(new string[] { "text/plain|first\r\n", "image/jpeg|second\r\n", "text/html|third\r\n" }, parts.ToArray());
		}

		[Test]
		public void PreambleAndEpilogueGiveNoPart()
		{
			// The "--fra" in the preamble is not a delimiter, and the part after the closing
			// "--frame--" is epilogue, so only "only" is reported.
			List<string> parts = Parse("preamble\r\n--fra\r\n--frame\r\nContent-Type: text/plain\r\n\r\nonly\r\n--frame--\r\n"
				+ "epilogue\r\n--frame\r\nContent-Type: text/plain\r\n\r\nghost\r\n--frame--\r\n");
			Assert.AreEqual(new string[] { "text/plain|only\r\n" }, parts.ToArray());
		}

		[Test]
		public void NearBoundaryCutAtChunkEndStaysContent()
		{
			// The first chunk ends in "--fra", which could begin a delimiter; the "X" in the next
			// chunk shows it does not, so those bytes stay content.
			List<string> parts = Parse("--frame\r\nContent-Type: text/plain\r\n\r\na\r\n--fraX\r\n--frame--\r\n", "a\r\n--fra");
			Assert.AreEqual(new string[] { "text/plain|a\r\n--fraX\r\n" }, parts.ToArray());
		}
	}
}
