#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

#endregion


namespace WebAlvetor.ABCpdf11.Internal {
	internal sealed class MhtDeconstructor {
		public string HtmPath = "";
		public string DirPath = "";
		/// <summary>
		/// Header names are matched without regard to case, because the lookups below use
		/// lower-case keys.
		/// </summary>
		public SortedList<string, string> Headers = new SortedList<string, string>(StringComparer.OrdinalIgnoreCase);
		private Queue<MhtPart> _parts = new Queue<MhtPart>();
		private Dictionary<string, MhtPart> _localFileNames = new Dictionary<string, MhtPart>();

		public static Encoding MhtEncoding {
			// Code page 1252 maps every byte to a single character, so binary parts survive being
			// read as text.
			get { return Encoding.GetEncoding(1252); }
		}

		// default document names understood by all major Web servers
		private static readonly string[] DefaultDocuments = new string[] { "default", "index", "iistart" };

		private string ContentType {
			get {
				string contentType;
				if( !Headers.TryGetValue("content-type", out contentType) )
					return "";
				return contentType;
			}
		}
		private string Boundary {
			get {
				string boundary;
				if( !Headers.TryGetValue("boundary", out boundary) )
					return "";
				return boundary;
			}
		}
		private string Subject {
			get {
				string subject;
				if( !Headers.TryGetValue("subject", out subject) )
					return "";
				return subject;
			}
		}

		private void Parse(string fileName) {
			Headers.Clear();
			_parts.Clear();

			using( StreamReader reader = new StreamReader(fileName, MhtEncoding) ) {
				MhtParseHelper.ParseHeaders(reader, Headers);
				MhtParseHelper.ParseContentType(Headers, ContentType);
				// A multipart message is split at its boundary; any other message becomes a single
				// part.
				if( ContentType.IndexOf("multipart", StringComparison.OrdinalIgnoreCase) != -1 )
					ParseParts(reader, Boundary);
				else {
					// non multipart messages are treated as one part of themselves
					MhtPart part = new MhtPart(reader.ReadToEnd(), this, false);
					if( part.ContentLocation != "" ) {
						part.ContentLocationOrigin = part.ContentLocation;
						part.NormalizeContentLocation();
					}
					_parts.Enqueue(part);
				}
			}
		}

		/// <summary>
		/// Generate mhtml parts
		/// </summary>
		/// <param name="reader">Input source</param>
		/// <param name="boundary">Part boundary</param>
		public void ParseParts(TextReader reader, string boundary) {
			StringBuilder source = null;
			string line = null;
			string startPart = "--" + boundary;

			while( (line = reader.ReadLine()) != null ) {
				// The final boundary ("--x--") also starts with the marker, so it closes the last
				// part. Text after the last marker that has no closing boundary is dropped.
				if( line.StartsWith(startPart, StringComparison.Ordinal) ) {
					if( source != null ) {
						try {
							MhtPart part = new MhtPart(source.ToString(), this);
							// Only parts with a location or ID get a normalized location; other
							// parts keep their raw values.
							if( part.ContentLocation != "" || part.ContentID != "" ) {
								part.ContentLocationOrigin = part.ContentLocation;
								part.NormalizeContentLocation();
							}
							_parts.Enqueue(part);
						}
						catch( Exception e ) {
							// A part that fails to parse is left out and parsing goes on with the
							// next one.
							Console.WriteLine(e.Message);
						}
					}
					source = new StringBuilder();
				}
				else if( source != null )
					source.Append(line).Append("\r\n");
			}
		}

		/// <summary>
		/// Deconstructs member with specified parameters
		/// </summary>
		/// <param name="inputPath">Source MHTML Path</param>
		/// <param name="outputPath">Path to store output</param>
		/// <param name="basetag">Flag raised to add base tag or not</param>
		/// <param name="convertcsslink">Flag raised to change css links or not</param>
		public void Deconstruct(
			string inputPath,
			string outputPath,
			bool basetag,
			bool convertcsslink) {
			// Validating input parameters
			try {
				if( inputPath == null || inputPath == "" )
					throw new ArgumentException("Invalid MHTML file name");

				if( !File.Exists(inputPath) )
					throw new ArgumentException("Invalid MHTML file name: ", inputPath);

				char[] invPath = Path.GetInvalidPathChars();
				if( inputPath.IndexOfAny(invPath) != -1 )
					throw new ArgumentException("Invalid MHTML file name: ", inputPath);

				if( outputPath == null || outputPath == "" )
					throw new ApplicationException("Invalid output path");

				if( outputPath.IndexOfAny(invPath) != -1 )
					throw new ArgumentException("Invalid output path: ", outputPath);

				string targetFile = "";
				string targetDirectory = "";

				// cut the extension if any at the end of the output file name
				string outputFileName = Path.GetFileNameWithoutExtension(outputPath);
				Parse(inputPath);

				// No parts means the boundary was never found or the file is empty.
				if( _parts.Count == 0 )
					throw new ApplicationException(String.Format("Invalid or corrupt MHTML document: {0}", inputPath));

				// An output path with an extension names a file, so its folder is used; otherwise
				// the path itself is the folder.
				if( Path.HasExtension(outputPath) )
					targetFile = Path.GetDirectoryName(outputPath);
				else
					targetFile = outputPath;

				// sanity check
				if( !Directory.Exists(targetFile) )
					throw new ApplicationException(String.Format("Invalid directory name: {0}", targetFile));

				// construct the external files path
				string externalFileDir = outputFileName + "_files";
				targetDirectory = Path.Combine(targetFile, externalFileDir);

				DirPath = targetDirectory;
				GenerateLocalFileNames();

				// Only the first text/html part becomes the main .htm page; later HTML parts go
				// into the _files folder.
				bool isHtml = true;
				foreach( MhtPart currPart in _parts ) {
					if( currPart != null && currPart.LocalFileName != null ) {
						bool isCurrentHtml = String.Compare(currPart.ContentType, "text/html", StringComparison.OrdinalIgnoreCase) == 0;

						if( !isCurrentHtml )
							outputPath = Path.Combine(targetDirectory, currPart.LocalFileName);
						else {
							if( isHtml ) {
								outputPath = Path.Combine(targetFile, outputFileName + ".htm");
								HtmPath = outputPath;
							}
							else
								outputPath = Path.Combine(targetDirectory, currPart.LocalFileName);

							// do we raise the default document?
							foreach( string name in DefaultDocuments ) {
								// The main page named like a server default document (index,
								// default, iistart) is renamed to the output name.
								if( isHtml && String.Compare(Path.GetFileNameWithoutExtension(outputPath), name, StringComparison.OrdinalIgnoreCase) == 0 ) {
									outputPath = Path.Combine(
										Path.GetDirectoryName(outputPath),
										outputFileName + ".htm");
									break;
								}
							}

							// A colon past the first character marks an absolute location such as
							// http:, which the Uri constructor needs.
							if( basetag && currPart.ContentLocation.IndexOf(':') > 0 ) {
								Uri location = new Uri(currPart.ContentLocation);
								string itemContentBody = currPart.PartEncoding.GetString(currPart.Body);
								string updatedContentBody = AddBaseTag(itemContentBody, location.GetLeftPart(UriPartial.Authority));
								currPart.Body = currPart.PartEncoding.GetBytes(updatedContentBody);
							}
						}

						if( currPart.IsText() ) {
							// isHtml is still true only for the main page, which gets links into
							// the _files folder; pages inside the folder get bare file names.
							string convertedText = ConvertRefsToLocal(currPart, targetDirectory, convertcsslink, isHtml);
							currPart.Body = currPart.PartEncoding.GetBytes(convertedText);
						}

						if( isCurrentHtml )
							isHtml = false;

						SavePartToFile(outputPath, currPart);
					}
				}
			}
			catch( Exception e ) {
				throw e;
			}
		}

		/// <summary>
		/// Converts all existent references to locals
		/// </summary>
		/// <param name="convertedPart">Part that is converting</param>
		/// <param name="filesPath">Folder path containing mht parts files</param>
		/// <param name="convertcsslink">Flag that raised if files of links need to convert too</param>
		private string ConvertRefsToLocal(MhtPart convertedPart, string filesPath, bool convertcsslink, bool primaryPart) {
			string urlDir = null;

			// get the part converted
			string contentBody = convertedPart.PartEncoding.GetString(convertedPart.Body);

			// collect the file names to skip on css conversion
			List<string> skippedUrls = new List<string>();

			// generate a local URL path at most once
			string localPath = null;

            // generate a big regex to seek and replace all the URLs
            foreach( MhtPart item in _parts ) {
                if( item != null ) {
					// Any part whose name contains "css" and has an extension is left unlinked
					// unless convertcsslink is set.
					if(Path.HasExtension(item.LocalFileName) &&
						item.LocalFileName.IndexOf ("css", StringComparison.OrdinalIgnoreCase) != -1 &&
						!convertcsslink)
                        continue;

					if( item.LocalFileName == "" )
						continue;

					string path = HttpUtils.UrlPathEncode(item.LocalFileName);
					if( primaryPart ) {
						// The folder URI is built once and shared, because every part in the loop
						// uses the same folder.
						if( localPath == null )
							localPath = new Uri(filesPath) + "";
						path = localPath + "/" + path;
					}
					path = HttpUtils.HtmlEncode(path);

					// Rewritten paths are stored so the CSS pass below does not resolve them a
					// second time.
					skippedUrls.Add(path);

					if( item.ContentID != "" )
						contentBody = contentBody.Replace(HttpUtils.HtmlEncode("cid:" + MhtParseHelper.DecodeContentID(item.ContentID)), path);
					else if( item.ContentLocationOrigin != "" ) {
						if( !primaryPart )
							contentBody = contentBody.Replace(HttpUtils.HtmlEncode(item.ContentLocationOrigin), path);
						else {
							// work out what the file name is
							if( urlDir == null ) {
								string fileName = Path.GetFileName(ValidatePath(convertedPart.ContentLocationOrigin));
								urlDir = fileName == "" ? "" : convertedPart.ContentLocationOrigin.Substring(0, convertedPart.ContentLocationOrigin.Length - fileName.Length);
							}

							// determine truncated source URL
							string urlExt = item.ContentLocationOrigin;
							if( urlDir != "" && item.ContentLocationOrigin.StartsWith(urlDir, StringComparison.Ordinal) )
								urlExt = item.ContentLocationOrigin.Substring(urlDir.Length);

							//fix up URL matching
							if( urlExt == item.ContentLocationOrigin )
								contentBody = contentBody.Replace(
									HttpUtils.HtmlEncode(item.ContentLocationOrigin),
									path); // simple dumb replace
							else
								contentBody = Regex.Replace(
									contentBody,
									"([\"'])" + Regex.Escape(HttpUtils.HtmlEncode(urlExt)) + "\\1|" + Regex.Escape(HttpUtils.HtmlEncode(item.ContentLocationOrigin)),
									"$1" + path.Replace("$", "$$") + "$1",
									RegexOptions.CultureInvariant); // regex replace to resolve relative path issues
						}
					}
                }
            }

            // sanitize internet explorer source style links
            contentBody = contentBody.Replace("\"cid:", "\"");

            // sanitzie css
            if( convertedPart.LocalFileName.IndexOf("css", StringComparison.OrdinalIgnoreCase) != -1 ) {
                // For style-sheet parts, hrefs that were not rewritten are made absolute against
                // the part's location.
                CSSLinksEvaluator evaluator = new CSSLinksEvaluator(convertedPart.ContentLocation, skippedUrls);
                return HtmlRegex.Tags.Replace(contentBody, new MatchEvaluator(evaluator.MatchEvaluatorHandler));
            }

			return contentBody;
		}

		private sealed class CSSLinksEvaluator {
			// factor constructor
			public CSSLinksEvaluator(string baseUrl, List<string> skippedUrls) {
				try {
					_baseUri = new Uri(baseUrl);
					_skippedUrls = skippedUrls;
				}
				catch( UriFormatException ) {
					// A location that is not a valid URI leaves no base, so hrefs are left as they
					// are.
					_baseUri = null;
					_skippedUrls = skippedUrls;
				}
			}

			// handle a match evaluation
			public string MatchEvaluatorHandler(Match match) {
				string result = match.ToString();
				string matchedCssElement = match.Groups["Elem"].ToString();
				string matchedCssHref = match.Groups["Href"].ToString();

				// Hrefs already pointing to local copies are left as they are.
				if( _skippedUrls.Contains(matchedCssHref) )
					return result;

				//generating link
				string currFileName = Path.GetFileName(matchedCssHref);
				if( currFileName.Length > 0 && _baseUri != null ) {
					try {
						Uri relativeUrl = new Uri(_baseUri, matchedCssHref);
						result = result.Replace(matchedCssHref, relativeUrl.AbsoluteUri);
					}
					catch( UriFormatException ) {
					}
				}

				return result;
			}

			private Uri _baseUri;
			private List<string> _skippedUrls;
		};

		private string AddBaseTag(string contentBody, string rootUri) {
			string baseBlockComment = "<!-- MHTML Deconstructor generated code -->";
			StringBuilder baseHrefContent = new StringBuilder();
			baseHrefContent
				.Append(Environment.NewLine)
				.Append(baseBlockComment)
				.Append(Environment.NewLine)
				.Append("<base href=\"")
				.Append(rootUri)
				.Append("/\" />")
				.Append(Environment.NewLine)
				.Append(baseBlockComment)
				.Append(Environment.NewLine);
			// The base element goes after every head tag found, each wrapped in marker comments.
			return Regex.Replace(contentBody, "(?<Head><\\s*head[^>]*>)", "${Head}" + baseHrefContent.ToString(), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
		}

		private void SavePartToFile(string fileName, MhtPart part) {
			if( fileName == "" )
				return;

			FileStream fs = null;
			BinaryWriter binWriter = null;
			try {
				string fileDirectory = Path.GetDirectoryName(fileName);
				if( !Directory.Exists(fileDirectory) )
					Directory.CreateDirectory(fileDirectory);

				fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
				binWriter = new BinaryWriter(fs, part.PartEncoding);
				
				// skip over BOM marker if present
				if( part.IsText() && part.IsUTF8TextWithBOM() )
					binWriter.Write(part.Body, 3, part.Body.Length-3);
				else
					binWriter.Write(part.Body);
			}
			finally {
				if( binWriter != null )
					binWriter.Close();
				if( fs != null )
					fs.Close();
			}
		}

		private string ValidatePath(string s) {
			// server side resources may contain parameters in their api name
			int index = s.IndexOf('?');
			if( index < 0 )
				return MhtParseHelper.PathExpr.Replace(s, "_");
			// Characters not allowed in paths are replaced before the '?', and characters not
			// allowed in file names after it, so GetFileName does not split on a '/' inside the
			// query.
			return MhtParseHelper.PathExpr.Replace(s.Substring(0, index), "_") + "?" + MhtParseHelper.FileNameExpr.Replace(s.Substring(index+1), "_");
		}

		private string ValidateFileName(string s) {
			// trim up
			string t = s.Trim();

			// see if there's a question mark with stuff after it
			int index = t.IndexOf ('?');
			if( index > 0 ) {
				// When the name ends in a bare '?', it is cut off; the cut is made on the
				// untrimmed s, so the index only lines up if nothing was trimmed from the front.
				if( index == (t.Length - 1) )
					// no response content, so strip it off
					t = s.Substring(0, index).TrimEnd((char[])null);
				else {
					// chop it off, keeping the extension if there is one
					int dot = t.LastIndexOf('.', index - 1);
					// The extension before the '?' is appended to the end of the name, so the file
					// type can still be seen after the query.
					if( dot >= 0 )
						t += t.Substring(dot , index - dot).TrimEnd((char[])null);
				}
			}

			// keep it reasonable
			if( t.Length > 100 )
				t = t.Remove(50, t.Length - 100);

			// oh, and patch up other invalid names
			return MhtParseHelper.FileNameExpr.Replace(t, "_");
		}

		/// <summary>
		/// Errors are ignored so cleanup runs as far as it can; the folder is removed with all its
		/// contents.
		/// </summary>
		public void DeleteOutput() {
			try {
				if( File.Exists(HtmPath) )
					File.Delete(HtmPath);
			}
			catch {
				// Ignore
			}
			try {
				if( Directory.Exists(DirPath) )
					Directory.Delete(DirPath, true);
			}
			catch {
				// Ignore
			}
		}

		private void GenerateLocalFileNames() {
			foreach( MhtPart mhtPart in _parts ) {
				if( mhtPart == null )
					continue;

				string localFileCandidate = "";

				// If Content-ID is present, decode it first
				if( mhtPart.ContentID != "" )
					localFileCandidate = ValidateFileName(MhtParseHelper.DecodeName(mhtPart.Name));

				// If still local name is not generated
				if( localFileCandidate == "" ) {
					// If there is a content location, use the filename from there
					if( mhtPart.ContentLocation != "" ) {
						string temp = Path.GetFileName(ValidatePath(mhtPart.ContentLocation));
						localFileCandidate = ValidateFileName(temp);
					}

					// if still we couldn't get a suitable file name, use default "file" text
					if( localFileCandidate == "" )
						localFileCandidate = "file";
				}

				// Asp pages will bring problems when loaded outside a server
				if( Path.GetExtension(localFileCandidate).IndexOf(".asp", StringComparison.OrdinalIgnoreCase) != -1 )
					localFileCandidate = Path.ChangeExtension(localFileCandidate, ".htm");

				// If local file name is already defined then give the separate local file name to current part
				string temp2 = localFileCandidate;
				int prefix = 1;
				// Duplicate names get a counter before the extension: "a.png", "a1.png", "a2.png".
				while( _localFileNames.ContainsKey(temp2) ) {
					temp2 = Path.GetFileNameWithoutExtension(localFileCandidate) + prefix.ToString() + Path.GetExtension(localFileCandidate);
					prefix++;
				}

				// Save local file name for this Part
				_localFileNames.Add(temp2, mhtPart);
				mhtPart.LocalFileName = temp2;
			}
		}
	}
}
