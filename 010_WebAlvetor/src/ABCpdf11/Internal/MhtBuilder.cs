/*
 * Builds an MHTML (multipart/related MIME) archive in memory from the pages a UrlExplorer has
 * visited, then writes it to disk as UTF-8. Create must run before SaveToFile. It writes the
 * message headers, then the start page's part, then a part for each other visited entry, then a
 * closing boundary. Parts with a detected text encoding are written as quoted-printable; all
 * others are written as base64. Create removes the start page from the explorer's Visited map, so
 * the explorer is changed by the call.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Reflection;
using System.Security.Cryptography;

#endregion


namespace WebAlvetor.ABCpdf11.Internal {
	internal sealed class MhtBuilder {
		private UrlExplorer _explorer;
		private StringBuilder _body = new StringBuilder();
		private string _mimeBoundaryTag;
		
		public MhtBuilder(UrlExplorer explorer) {
			_explorer = explorer;
			// The boundary is the prefix followed by digit groups of 3, 4, 8 and 3, e.g.
			// "----=_NextPart_123_4567_12345678.123". The random digits make it unlikely to occur
			// inside any part's content.
			_mimeBoundaryTag = "----=_NextPart_" + GenerateRandomString(3) + "_" + GenerateRandomString(4) + "_" + GenerateRandomString(8) + "." + GenerateRandomString(3);
		}

		private string GenerateRandomString(int size) {
			StringBuilder result = new StringBuilder();
			byte[] randomBytes = new byte[size];
			RNGCryptoServiceProvider rand = new RNGCryptoServiceProvider();
			// Each random byte is reduced mod 10, so it becomes one decimal digit and the string
			// has exactly size digits.
			rand.GetNonZeroBytes(randomBytes);
			for( int tick = 0; tick < size; tick++ )
				result.Append((randomBytes[tick] % 10).ToString());
			return result.ToString();
		}

		public void Create() {
			AppendHeader();

			// make sure the starting page comes before the remanent
			WebFile file = null;
			string startUrl = _explorer.StartPage;
			// The start page is written first and then removed from Visited, so the loop below
			// does not emit it a second time.
			if( startUrl != null && _explorer.Visited.TryGetValue(startUrl, out file) ) {
				AppendFile(startUrl, file);
				_explorer.Visited.Remove(startUrl);
			}

			// now the rest
			foreach( string fileName in _explorer.Visited.Keys )
				AppendFile(fileName, _explorer.Visited[fileName]);

			AppendBoundaryMarker();
		}

		private void AppendHeader() {
			AppendLine("From: <Saved by " + Environment.UserName + " on @" + Environment.MachineName + ">");
			AppendLine("Subject: " + _explorer.Title);
			AppendLine("Date: " + DateTime.Now.ToString("ddd, dd MMM yyyy HH:mm:ss zzz"));
			AppendLine("MIME-Version: 1.0");
			AppendLine("Content-Type: multipart/related;");
			// Character 9 is a tab, which marks these lines as folded continuations of the
			// Content-Type header.
			AppendLine(Convert.ToChar(9) + "type=\"text/html\";");
			AppendLine(Convert.ToChar(9) + "boundary=\"" + _mimeBoundaryTag + "\"");
			AppendLine("X-MimeOLE: Produced by " + GetType().ToString() + " " + Assembly.GetExecutingAssembly().GetName().Version.ToString());
			AppendLine();
			AppendLine("This is a multi-part message in MIME format.");
		}

		private void AppendLine(string s) {
			_body.Append(s);
			_body.Append(Environment.NewLine);
		}

		private void AppendLine() {
			AppendLine("");
		}

		private void AppendBoundaryMarker() {
			AppendLine();
			AppendLine("--" + _mimeBoundaryTag);
		}

		/// <summary>
		/// Append the specified url data as a mime part
		/// </summary>
		/// <param name="url">URL location</param>
		/// <param name="file">data captured from URL</param>
		private void AppendFile(string url, WebFile file) {
			// ignore missing
			if( file.ResponseBytes == null )
				return;

			// Each part opens with a blank line and then the boundary line; parts with no response
			// bytes were skipped above, so they leave no boundary.
			AppendBoundaryMarker();
			
			// force qp encoding where possible
			if( file.DetectedEncoding != null ) {
				AppendLine("Content-Type: " + file.ContentType + ";");
				AppendLine(Convert.ToChar(9).ToString() + "charset=\"" + file.DetectedEncoding.WebName + "\"");
				AppendLine("Content-Transfer-Encoding: quoted-printable");
				AppendLine("Content-Location: " + url);
				AppendLine();
				// The bytes are decoded with the detected charset and re-encoded as
				// quoted-printable in that same charset, which is the charset declared in the
				// header.
				AppendLine(QuotedPrintable.Encode(file.DetectedEncoding.GetString(file.ResponseBytes), file.DetectedEncoding));
				return;
			}

			// binary
			AppendLine("Content-Type: " + file.ContentType);
			AppendLine("Content-Transfer-Encoding: base64");
			AppendLine("Content-Location: " + url);
			AppendLine();

			// reasonable line width please
			int count = file.ResponseBytes.Length;
			// 57 bytes encode to exactly 76 base64 characters, which keeps each line within the
			// MIME line limit.
			if( count <= 57 ) {
				AppendLine(Convert.ToBase64String(file.ResponseBytes, 0, count));
			}
			else {
				int pos = 0;
				// The loop stops before the last chunk, even when that chunk is full. For example,
				// with 114 bytes it writes bytes 0..56, stops at pos 57, and the branch below
				// writes the remaining 57 bytes.
				for( ; pos + 57 < count; pos += 57 )
					AppendLine(Convert.ToBase64String(file.ResponseBytes, pos, 57));
				if( pos != count )
					AppendLine(Convert.ToBase64String(file.ResponseBytes, pos, count - pos));
			}
		}

		/// <summary>
		/// Save object to an MHT file
		/// </summary>
		/// <param name="outputFilePath">Output document path</param>
		public void SaveToFile(string outputFilePath) {
			StreamWriter sw = null;
			try {
				// Write errors reach the caller and the body is kept until a save succeeds,
				// so a failed save can be tried again.
				sw = new StreamWriter(outputFilePath, false, Encoding.UTF8);
				sw.Write(_body.ToString());
				sw.Close();
				sw = null;
				_body = null;
			}
			catch( Exception ) {
				throw;
			}
			finally {
				// This close runs only when the write or close inside the try threw before sw was
				// cleared.
				if( sw != null )
					sw.Close();
			}
		}
	}
}
