/*
 * Converts a MIME multipart (MHT) file into one HTML file plus a sibling "<name>_files" folder
 * that holds the other parts. Deconstruct checks its arguments, then calls Parse, which clears
 * Headers and Parts and fills Parts with MhtPart objects (through ParseParts when the content type
 * is multipart). GenerateLocalFileNames must run next, because ConvertRefsToLocal reads every
 * part's LocalFileName when it rewrites cid: and location references into local paths.
 * SavePartToFile then writes each part. HtmPath and DirPath record where the output went, so that
 * DeleteOutput can remove it later.
 */
using System;
using System.IO;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;

namespace WebAlvetor.ABCpdf6.Internal
{
    internal class MhtDeconstructor
    {
        /// <summary>
        /// The path and file name of the output HTML
        /// </summary>
		public string HtmPath = "";

        /// <summary>
        /// The path of the output supporting files
        /// </summary>
        public string DirPath = "";

        // Stores all the headers in the MHT file
		internal SortedList Headers = new SortedList();

        // Stores all the MIME parts in the MHT file
		internal Queue Parts = new Queue();

        // Store a list of all the MIME part names
		internal Hashtable mLocalFileNames = new Hashtable();

        /// <summary>
        /// The HTML content type of the MHT file
        /// </summary>
		internal string ContentType { get { string contentType=(string)Headers["content-type"]; return (contentType==null? string.Empty : contentType);}}

        /// <summary>
        /// The HTML boundary of the MHT file
        /// </summary>
		internal string Boundary {  get { string boundary=(string)Headers["boundary"]; return (boundary==null? string.Empty : boundary);}}

        /// <summary>
        /// The main header of the MHT HTML file
        /// </summary>
		internal string Subject{ get { string subject=(string)Headers["subject"];  return (subject==null? string.Empty : subject);}}

        // All the default HTML index names for a directory
		static internal string[] DefaultDocuments = new string[] {"default","index","iistart"};

        // Parse the MIME multipart parts out of the document
        private void Parse(string fileName) 
        {
            // Both collections are reset so that a second Parse on the same instance does not mix
            // in headers or parts from the previous file.
            Headers.Clear();
            Parts.Clear();

            // The same reader is used for header parsing and then for the body, so part splitting
            // continues from wherever header parsing left the stream.
            using (StreamReader srqReader = new StreamReader(fileName, System.Text.Encoding.ASCII))
            {
                MhtParseHelper.ParseHeaders (srqReader, ref Headers);
                MhtParseHelper.ParseContentType (ref Headers, ContentType);

                // The check ignores case and matches "multipart" anywhere in the content type. For
                // example, "multipart/related" takes the boundary-splitting path.
                if ( ContentType.ToLower().IndexOf("multipart") !=-1 ) 
                {
                    ParseParts  ( srqReader, Boundary);
                } 
                else 
                {
                    // For a single-part document, everything left after the headers becomes the
                    // only part.
                    MhtPart part             = new MhtPart(srqReader.ReadToEnd(), this, false);
                    if (part.ContentLocation != string.Empty)
                    {
                        // The raw location is kept before normalization, because
                        // ConvertRefsToLocal searches the body text for this original string.
                        part.ContentLocationOrigin = part.ContentLocation;
                        part.NormalizeContentLocation();
                    }
				    Parts.Enqueue (part);
                }
            }
        }

		/// <summary>
		/// Collects the lines between boundary markers and rejoins them with CRLF. Text before the
		/// first boundary is dropped, because msg stays null until a boundary is seen. Each
		/// boundary line closes the part collected so far.
		/// </summary>
		internal void ParseParts(StreamReader reader, string boundary)
		{
			StringBuilder msg = null;          
			string currentLine;
			while ( ( currentLine = reader.ReadLine()) != null) 
			{
				// StartsWith also matches the closing "--boundary--" delimiter, so the last part
				// is flushed there.
				if ( currentLine.StartsWith("--" + boundary) ) 
				{
					if ( msg != null) 
					{
						// If building one part throws, its message goes to the console, the part
						// is skipped, and parsing carries on.
						try 
						{
							MhtPart part             = new MhtPart(msg.ToString() , this);
							// A part without a location or content ID cannot be referenced, so it
							// is dropped. The exception is the first accepted part, which is
							// always kept.
							if (part.ContentLocation != string.Empty || part.ContentID != string.Empty || Parts.Count == 0)
							{
								part.ContentLocationOrigin = part.ContentLocation;
								part.NormalizeContentLocation();
								Parts.Enqueue ( part );
							}
						}
						catch (Exception ex) 
						{
							Console.WriteLine (ex.Message);
						}
					}
					// A fresh builder starts the next part. At the first boundary, this is what
					// starts collection.
					msg = new StringBuilder();
				} 
				else 
				{
					if  ( msg != null ) 
						msg.Append (currentLine).Append ("\r\n");
				}
			}
		}

        /// <summary>
        /// Starting point for converting an MHT HTML file into separate HTML and image files
        /// </summary>
        /// <param name="inputPath">The name of the file to convert</param>
        /// <param name="outputPath">The path or file name to write the output files to. Uses the same name as the
        /// MHT file to generate new subdirectories and files.</param>
        internal void Deconstruct(string inputPath, string outputPath)
        {
            // Defaults: no base tag is inserted, and CSS links are left unrewritten.
            Deconstruct(inputPath, outputPath, false, false);
        }

        /// <summary>
        /// Starting point for converting an MHT HTML file into separate HTML and image files
        /// </summary>
        /// <param name="inputPath">The name of the file to convert</param>
        /// <param name="outputPath">The path or file name to write the output files to. Uses the same name as the
        /// MHT file to generate new subdirectories and files.</param>
        internal void Deconstruct(string inputPath, string outputPath, bool basetag, bool convertcsslink)
        {
			try 
			{
                if (inputPath == null || inputPath == string.Empty)
                {
	                throw new ArgumentException("Invalid MHTML file name");
                }
                if (!File.Exists(inputPath))
                {
					throw new ArgumentException("Invalid MHTML file name: ", inputPath);
                }
                if (inputPath.IndexOfAny(Path.InvalidPathChars) != -1)
                {
					throw new ArgumentException("Invalid MHTML file name: ", inputPath);
                }
                if (outputPath == null || outputPath == string.Empty)
                {
					throw new ApplicationException("Invalid output path");
                }
                if (outputPath.IndexOfAny(Path.InvalidPathChars) != -1)
                {
					throw new ArgumentException("Invalid output path: ", outputPath);
                }

                string dir;
                string dirPath  = string.Empty;
                // Example: outputPath "C:\out\report.htm" gives htmFileName "report", dir "C:\out"
                // and the folder "C:\out\report_files". With outputPath "C:\out" (no extension),
                // dir is "C:\out", htmFileName is "out" and the folder is "C:\out\out_files".
                string htmFileName = Path.GetFileNameWithoutExtension(outputPath);

                Parse(inputPath);

                // An empty queue means no part passed the filter in ParseParts.
                if ( this.Parts.Count == 0 )
                {
					throw new ApplicationException(string.Format("Invalid or corrupt MHTML document: {0}" ,inputPath));
                }

                // Figure out the output directory
                if ( Path.HasExtension(outputPath) )
                {
                    dir = Path.GetDirectoryName(outputPath);
                }
                else
                {
                    dir = outputPath;
                }

                // Only the parent directory must already exist; SavePartToFile creates the _files
                // folder when it writes the first part into it.
                if (!Directory.Exists(dir))
                {
                    throw new ApplicationException(string.Format("Invalid directory name: {0}" , dir));
                }

                string dirName = htmFileName + "_files";
                dirPath =  Path.Combine(dir, dirName);
                this.DirPath = dirPath;
                
                // Names are assigned for all parts before the loop, because the reference
                // rewriting for any part looks up the local names of every other part.
                GenerateLocalFileNames() ;

                // The first text/html part becomes the main file beside the folder. Later HTML
                // parts are written into the folder.
                bool PrimaryPart = true;

                foreach ( MhtPart part in Parts)
                {
                    if ( part != null && part.LocalFileName !=null)
                    {
                        // if not html text
                        if (part.ContentType != "text/html")
                        {
                            outputPath =  Path.Combine(dirPath, part.LocalFileName);                     
                        }
                        else
                        {
                            if (PrimaryPart)
                            {
                                outputPath = Path.Combine( dir , htmFileName + ".htm") ;
                                // HtmPath is set only when an HTML part is written as the primary
                                // file; otherwise it stays empty.
                                this.HtmPath = outputPath;
                            }
                            else
                            {
                                outputPath =  Path.Combine(dirPath, part.LocalFileName);
                            }
                            // Set default document
                            foreach (String defaultDocument in DefaultDocuments)
                            {
                                if (PrimaryPart && Path.GetFileNameWithoutExtension(outputPath.ToLower()) == defaultDocument)
                                {
                                    outputPath = Path.Combine(Path.GetDirectoryName(outputPath), htmFileName + ".htm");
                                    break;
                                }
                            }
                            // new Uri needs an absolute location or it throws.
                            // GetLeftPart(Authority) keeps only the scheme and host, so the base
                            // tag points at the site root.
                            if (basetag && part.ContentLocation != string.Empty)
                            {
                                Uri baseUri = new Uri(part.ContentLocation);
                                string strContentBody = AddBaseTag(part.PartEncoding.GetString(part.Body), baseUri.GetLeftPart(UriPartial.Authority));
                                part.Body = part.PartEncoding.GetBytes(strContentBody);
                            }
                        }

                        // convert all content location with local filename
                        if (part.isText()) 
                        {
                            // Backslashes are doubled before use as the prefix. For example,
                            // "C:\out\report_files" becomes "C:\\out\\report_files".
                            string strContent = ConvertRefsToLocal(part, dirPath.Replace(@"\", @"\\"), convertcsslink, PrimaryPart);
                            part.Body = part.PartEncoding.GetBytes(strContent );
                        }
                        // The flag is cleared only after the first HTML part has had its
                        // references rewritten with the folder prefix.
                        if ( part.ContentType == "text/html" )
                        {
                            if (PrimaryPart)
                            {                                
                                PrimaryPart = false;
                            }
                        }
                        
                        // save the MIME part as local file
                        SavePartToFile(outputPath, part);
                    }
                }

            }
            catch (Exception ex)
            {
				throw ex;
            }
        }
        /// <summary>
        /// Decodes the body with the part's own encoding and replaces each referenced part's cid:
        /// or original location with its local file name. The primary file lives outside the
        /// folder, so its references get the folder prefix; files inside the folder use bare names.
        /// Every replacement string is also collected into skippedUrls for the CSS pass.
        /// </summary>
        private string ConvertRefsToLocal(MhtPart convertedPart, string filesDirectory, bool convertcsslink, bool primaryPart)
        {
            string content  = convertedPart.PartEncoding.GetString( convertedPart.Body );
            ArrayList skippedUrls = new ArrayList();
            foreach (MhtPart relatedPart in Parts) 
            {
                if (relatedPart != null) 
                {
                    // A part is rewritten when its name has no extension, when its name does not
                    // contain "css" anywhere, or when convertcsslink is true. With convertcsslink
                    // false, "style.css" is skipped, but a name without an extension such as
                    // "style" is still rewritten.
                    if (!Path.HasExtension(relatedPart.LocalFileName) || relatedPart.LocalFileName.ToLower().IndexOf("css")==-1 || convertcsslink) 
                    {
                        if (relatedPart.LocalFileName != string.Empty) 
                        {
                            string localRef;
                            if (primaryPart)
                                localRef = filesDirectory + "/" + relatedPart.LocalFileName;
                            else
                                localRef = relatedPart.LocalFileName;
                            // Both the search text and the replacement are HTML-encoded, so that a
                            // URL with "&" matches its "&amp;" form in markup.
                            localRef = HttpUtility.HtmlEncode(localRef);
                            skippedUrls.Add(localRef);

                            // When a part has a content ID, its cid: reference is replaced and its
                            // location is ignored.
                            if (relatedPart.ContentID != string.Empty) 
                            {
                                content = content.Replace
                                    (HttpUtility.HtmlEncode("cid:" + MhtParseHelper.DecodeContentID(relatedPart.ContentID)),
                                    localRef);
                            } 
                            else if (relatedPart.ContentLocationOrigin != string.Empty) 
                            {
                                content = content.Replace
                                    (
                                    HttpUtility.HtmlEncode(relatedPart.ContentLocationOrigin),
                                    localRef
                                    );
                            }
                        }
                    }
                }
            }

            // When the converted part's own name contains "css", links inside tags matched by
            // HtmlRegex.Tags are made absolute against the part's ContentLocation. Links already
            // rewritten to local files are left alone.
            if (convertedPart.LocalFileName.ToLower().IndexOf("css") !=-1 ) 
            {
                CSSLinksEvaluator evaluator = new CSSLinksEvaluator(convertedPart.ContentLocation, skippedUrls);
                string content2 = HtmlRegex.Tags.Replace(content, new MatchEvaluator(evaluator.MatchEvaluatorHandler));
                return content2;            
            }

            return content;
        }

        
        private class CSSLinksEvaluator
        {
            // Create a URI for relative path resolution
            private Uri mBaseUri;
            private ArrayList mSkippedUrls;
            
            /// <summary>
            /// If the base URL is relative or malformed, mBaseUri stays null and every match is
            /// returned unchanged.
            /// </summary>
            internal CSSLinksEvaluator(string baseUrl, ArrayList skippedUrls)
            {
                mSkippedUrls = skippedUrls;
                try 
                {
                    mBaseUri = new Uri(baseUrl);
                }
                catch (UriFormatException) 
                {
                    mBaseUri = null;
                }
            }

            internal string MatchEvaluatorHandler(Match match)
            {
                // Evaluate each URL to see if it should 
                // be converted to an absolute
                string input = match.ToString();
                string elem = match.Groups["Elem"].ToString();

                string val = match.Groups["Href"].ToString();                    

                // References that were already localized, listed in mSkippedUrls, are not resolved
                // again.
                if (mBaseUri == null || mSkippedUrls.Contains(val))
                    return input;

                // Further test for files, skipping those system files
                // and directories we don't want to screen
                string filename = Path.GetFileName(val);
                // A value with no file name part, such as one ending in "/", is left as it is.
                if (filename.Length > 0)
                {
                    try 
                    {
                      // The third argument is dontEscape. It is true when the value already
                      // contains '%', so percent-escapes are not escaped a second time.
                      Uri uri = new Uri(mBaseUri, val, val.IndexOf('%') > -1);                                                                                

                      // This replaces every occurrence of the value within the matched tag text.
                      input = input.Replace(val,uri.AbsoluteUri);
                    }
                    catch ( UriFormatException )
                    {}
                }

                return input;
            }
        }

        // insert the base tag to the html content
        private string AddBaseTag(string contentBody, string rootUri)
        {
            // Inserts a base element, set to rootUri with a trailing "/", after each opening head
            // tag the regex matches (ignoring case). The element is wrapped between two marker
            // comments.
            string strRemark = "<!-- MHTML Deconstructor generated code -->";
            StringBuilder baseTag = new StringBuilder();
            baseTag.Append(Environment.NewLine).Append(strRemark).Append(Environment.NewLine);
            baseTag.Append("<base href=\"").Append(rootUri).Append("/\" />").Append(Environment.NewLine);
            baseTag.Append(strRemark).Append(Environment.NewLine);

            return Regex.Replace(contentBody, @"(?<Head>\<\s*head[^>]*\>)", "${Head}" + baseTag.ToString(), RegexOptions.IgnoreCase);            
        }

		private void SavePartToFile(string fileName, MhtPart part)
		{
            // An empty file name means nothing is written.
            if (fileName == string.Empty)
            {
                return;
            }
			
            FileStream fs = null;
			try
			{
                // Ensure that directory exists
                string dir = Path.GetDirectoryName(fileName);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // FileMode.Create overwrites any existing file of the same name.
                fs = new FileStream(fileName, FileMode.Create);
                BinaryWriter bw = new BinaryWriter(fs, part.PartEncoding);
                // A UTF-8 byte order mark is the first 3 bytes of the body, so writing starts at
                // offset 3. Writing a byte array sends the raw bytes; the writer's encoding does
                // not change them.
                if (part.isText() && part.isUTF8TextWithBOM())
                {
                    // Remove the BOM
                    bw.Write(part.Body, 3, part.Body.Length - 3);
                }
                else
                {
                    bw.Write(part.Body);
                }
                
            }
			finally
			{
                // Cleanup
                if (fs != null)
				    fs.Close();
			}
		}

		/// <summary>
		/// A query string is cut only when '?' is neither the first nor the last character. For
		/// example, "img.gif?v=2" becomes "img.gif", while "a?" is left as it is. Names longer than
		/// 100 characters keep their first 50 and last 50 characters: a 130-character name loses 30
		/// characters starting at index 50. Finally, matches of MhtParseHelper.filename become '_'.
		/// </summary>
		private string ValidateFilename(string s)
		{
            // Strip out query string
            string fileN = s;
            int query = fileN.IndexOf('?');
            if (query > 0 && query < fileN.Length -1)
            {
                fileN = s.Substring(0, query);
            }
            if (fileN.Length > 100)
            {
                fileN = fileN.Remove(50, fileN.Length - 100);
            }
            const char result = '_';
            return MhtParseHelper.filename.Replace(fileN, result.ToString()).Trim();
		}

        /// <summary>
        /// Clean up temporary output files
        /// </summary>
        public void DeleteOutput()
        {
            // Errors are ignored in both steps, so this can run after a failed or partial
            // Deconstruct. The folder is deleted recursively.
            try
            {
                // Clean up the htm file if it exists
                if (File.Exists(HtmPath))
                {
                    File.Delete(HtmPath);                    
                }
            }
            catch {}
            try
            {
                // Clean up the directory
                if (Directory.Exists(DirPath))
                {
                    Directory.Delete(DirPath, true);
                }
            }
            catch {}
        }
        
		/// <summary>
		/// A part with a content ID is named from its decoded Name. If that gives nothing, the last
		/// segment of its location is used. A part with neither gets the name "file".
		/// </summary>
		private void GenerateLocalFileNames()
		{
			foreach (MhtPart part in Parts)
			{
				if (part != null)
				{     
					string fileN = string.Empty;
					if (part.ContentID != string.Empty)
						fileN = ValidateFilename(MhtParseHelper.DecodeName(part.Name));
					if (fileN == string.Empty && part.ContentLocation != string.Empty)
					{
						string fileFromUrl =  Path.GetFileName (part.ContentLocation);
						fileN = ValidateFilename(fileFromUrl);
					}
					else if (fileN == string.Empty)
						fileN = "file";

                    // This matches ".asp" anywhere in the extension, so "page.aspx" is renamed to
                    // "page.htm".
                    if (Path.GetExtension(fileN).ToLower().IndexOf(".asp") != -1)
                        fileN = Path.ChangeExtension(fileN, ".htm");

					string newFileName = fileN;
					int cnt = 1;
					// Duplicate names get a counter before the extension, built from the base
					// name: "image.gif" becomes "image1.gif", then "image2.gif". The counter
					// restarts at 1 for each part.
					while (mLocalFileNames.Contains(newFileName))
					{
						newFileName = Path.GetFileNameWithoutExtension(fileN) + cnt + Path.GetExtension(fileN);
						cnt++;
					}
					// The table maps each local name to its part, which is how later duplicate
					// names are detected.
					mLocalFileNames.Add(newFileName, part);
					part.LocalFileName = newFileName;
				}	
			}
		}
    }
}
