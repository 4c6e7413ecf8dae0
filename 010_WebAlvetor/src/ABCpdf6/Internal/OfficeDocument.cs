using System;
using System.IO;
using System.Web;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.ComponentModel;
using WebAlvetor.ABCpdf6.Atoms;
using WebAlvetor.ABCpdf6.Internal;
using WebAlvetor.ABCpdf6.Objects;

namespace WebAlvetor.ABCpdf6.Internal
{
	/// <summary>
	/// Class used for loading and saving OpenOffice documents.
	/// </summary>
	internal class OfficeDocument : IDisposable
	{
		#region Internals
		internal	bool						mDisposed = false;
		protected	object						mServiceManager = null;
		protected	object						mDesktop = null;
		protected	bool						mAvailable = false;
		protected	ConversionSettings			mSettings = new ConversionSettings();
		/// <summary>
		/// Used as both the due time and the period of the per-call timeout timers. When it fires,
		/// every office process on the machine is killed, not only the one serving this document.
		/// </summary>
		protected	TimeSpan					mTimeout = TimeSpan.FromMinutes(10);
		protected	Mutex						mMutex = new Mutex();
		/// <summary>
		/// Number of instances created and not yet disposed, across all threads. It is changed only
		/// under the lock on typeof(OfficeDocument). The memory check kills the office suite only
		/// while it is zero.
		/// </summary>
		protected	static int					sObjectCount = 0;
		/// <summary>
		/// Replaced by the currently available physical memory in MB whenever the shared memory
		/// timer is started, if the counter can be read.
		/// </summary>
		protected	static int					sMemoryLimitMB = 900;
		protected	static Timer				sMemoryCheck = null;
		#endregion

		#region Construct/Finalize
		/// <summary>
		/// Create an OpenOffice document object.
		/// </summary>
		public OfficeDocument()
		{
			// work out if soffice.exe is even available
			try
			{
				// This only tells whether the ProgID is registered. It does not start the office
				// suite.
				Type type = Type.GetTypeFromProgID("com.sun.star.ServiceManager");
				mAvailable = (type != null);
			}
			catch
			{
				mAvailable = false;
			}

			// tweaking memory
			lock (typeof(OfficeDocument))
			{
				sObjectCount++;

				// start up counter to check memory occasionally
				if (sMemoryCheck == null)
				{
					try
					{
						// Runs only when no memory timer exists, so it overwrites any value set
						// through MemoryLimitMB before that point.
						PerformanceCounter counter = new PerformanceCounter("Memory", "Available MBytes");
						sMemoryLimitMB = (int) counter.NextValue();
					}
					catch { }

					// A single static timer is shared by all instances and checks every 15
					// seconds. CheckMemoryHandler disposes it after a kill, and the next
					// constructor starts a new one.
					TimeSpan timeout = TimeSpan.FromSeconds(15.0);
					TimerCallback timer = new TimerCallback(CheckMemoryHandler);
					sMemoryCheck = new Timer(timer, null, timeout, timeout);
				}
			}
		}

		/// <summary>
		/// Finalize an OpenOffice document object.
		/// </summary>
		~OfficeDocument()
		{
			Dispose(false);
		}

		/// <summary>
		/// Dispose of the object.
		/// </summary>
		[
		Description("Dispose of the object."),
		Category("Settings")
		]
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The Dispose method.
		/// </summary>
		[
		Description("Dispose of the object."),
		Category("Settings"),
		]
		protected virtual void Dispose(bool disposing)
		{
			// Same type lock as the constructor and both timer handlers, so the count, a kill and
			// a shutdown never interleave.
			lock (typeof(OfficeDocument))
			{
				if (!mDisposed)
				{
					// Set before shutting down, so a second Dispose or the finalizer does nothing.
					mDisposed = true;
					FinalizeOO();	// close everything up

					sObjectCount--;
				}
			}
			// Keeps this object reachable until Dispose ends, so the finalizer cannot start while
			// Dispose is still running.
			GC.KeepAlive(this);
		}

		#endregion

		public bool Available
		{
			get{ return mAvailable; }
		}

		// helpy functions
		#region Property Functions
		protected object CreateProperty(string propertyName, object propertyValue)
		{
			object[] args;
			
			// UNO structs are not created with new. The bridge returns an empty PropertyValue that
			// is then filled in by name.
			args = new object[] { "com.sun.star.beans.PropertyValue" }; 
			object property = ServiceManager.GetType().InvokeMember( 
				"Bridge_GetStruct", BindingFlags.InvokeMethod, null, ServiceManager, args); 
 
			args = new object[] {propertyName};
			property.GetType().InvokeMember("Name", BindingFlags.SetProperty, null, property, args);

			args = new object[] {propertyValue}; 
			property.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, property, args);
			return property; 
		}

		protected void PropertyValue(object property, out string propertyName, out object propertyValue)
		{
			propertyName  = property.GetType().InvokeMember("Name",  BindingFlags.GetProperty, null, property, null) as string;
			propertyValue = property.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, property, null);
		}

		#endregion

		#region Invoking
		/// <summary>
		/// Call a method on an object.
		/// </summary>
		protected static object Invoke(object obj, string method, BindingFlags binding, params object[] parameters)
		{
			return obj.GetType().InvokeMember(method, binding, null, obj, parameters);
		}
		#endregion

		#region FileUrl
		/// <summary>
		/// Convert from path name to file url.
		/// </summary>
		private static string GetFileUrl(string path)
		{
			try
			{
				// If the path cannot be expanded, it is used exactly as given.
				path = System.IO.Path.GetFullPath(path);
			}
			catch {}

			if (path.Length > 2 && path[0] == '\\' && path[1] == '\\' && path[2] != '\\')
			{
				return "file:" + HttpUtility.UrlPathEncode(path.Replace('\\', '/'));
			}
			else
			{
				return "file:///" + HttpUtility.UrlPathEncode(path.Replace('\\', '/'));
			}
		}
		#endregion

		#region GetFileType
		/// <summary>
		/// Get the type of a file.
		/// </summary>
		public string GetFileType(string fileName)
		{
			// The per-instance mutex serialises calls on this object, and the finally block always
			// releases it.
			mMutex.WaitOne();
			try
			{
				string url = GetFileUrl(fileName);

				// The trailing true allows deep detection, which may inspect the file's content as
				// well as its URL.
				object[] args = new object[] { new object[] {CreateProperty("URL", url)}, true};

				object detection = Invoke(ServiceManager, "createinstance", BindingFlags.InvokeMethod, "com.sun.star.document.TypeDetection");
				object result = Invoke(detection, "queryTypeByDescriptor", BindingFlags.InvokeMethod, args);
				return result as string;
			}
			finally
			{
				mMutex.ReleaseMutex();
			}
		}
		#endregion

		#region GetDocumentInfo
		/// <summary>
		/// Read the document information of an office document.
		/// </summary>
		/// <param name="fileName">The path of the document.</param>
		public OfficeDocument.Info GetDocumentInfo(string fileName)
		{
			// Every failure below is swallowed. The caller gets the fields read before the error;
			// strings left unread stay "" and dates stay DateTime.MinValue.
			mMutex.WaitOne();
			string inUrl = GetFileUrl(fileName);
			Info info = new Info();

			TimerCallback timeoutCB = new TimerCallback(TimeoutHandler);
			// If loading or reading hangs longer than ProcessingTimeout, TimeoutHandler kills the
			// office processes. The resulting failure is caught below.
			Timer timeout = new Timer(timeoutCB, null, this.ProcessingTimeout, this.ProcessingTimeout);
			try
			{
				object document = OpenDocument(inUrl);

				try
				{
					object dInfo = Invoke(document, "getDocumentInfo", BindingFlags.InvokeMethod, null);

					info.Author = Invoke(dInfo, "Author", BindingFlags.GetProperty, null) as string;
					info.CreationDate = OODateTime2DateTime(Invoke(dInfo, "CreationDate", BindingFlags.GetProperty, null));
					info.Title = Invoke(dInfo, "Title", BindingFlags.GetProperty, null) as string;
					info.Subject = Invoke(dInfo, "Subject", BindingFlags.GetProperty, null) as string;
					info.Description = Invoke(dInfo, "Description", BindingFlags.GetProperty, null) as string;
					info.Keywords = Invoke(dInfo, "Keywords", BindingFlags.GetProperty, null) as string;
					info.MIMEType = Invoke(dInfo, "MIMEType", BindingFlags.GetProperty, null) as string;
					info.ModifiedBy = Invoke(dInfo, "ModifiedBy", BindingFlags.GetProperty, null) as string;
					info.ModifyDate = OODateTime2DateTime(Invoke(dInfo, "ModifyDate", BindingFlags.GetProperty, null));
				}
				finally
				{
					CloseDocument(document);
				}
			}
			catch {}
			timeout.Dispose();
			mMutex.ReleaseMutex();
			return info;
		}
		#endregion

		#region Timeout/Memory Check
		/// <summary>
		/// Handler to deal with ConvertDocument sometimes hanging until OpenOffice is exited.
		/// </summary>
		protected void TimeoutHandler(object info)
		{
			// Runs on a timer thread. It takes the type lock so a kill cannot overlap
			// construction, disposal or the memory check.
			lock(typeof(OfficeDocument))
			{
				// if we seem to be hung then just kill everything
				KillOpenOffice(); 
			}
		}

		/// <summary>
		/// Gets called every now and then to determine if we should dump OpenOffice to save memory.
		/// It will only kill it if it is above the memory threshold, and there are no objects
		/// in existence.
		/// </summary>
		protected void CheckMemoryHandler(object info)
		{
			lock(typeof(OfficeDocument))
			{
				// should we check memory
				if (sObjectCount == 0)
				{
					// hack to get memory usage of OpenOffice, because the OOO process won't get killed otherwise
					Process[] processes = Process.GetProcessesByName("soffice.bin");
					if (processes.Length > 0)
					{
						// The cast applies before the shift, and bytes shifted by 20 give MB:
						// 524,288,000 >> 20 = 500.
						int mb = (int) processes[0].WorkingSet >> 20;
						if (mb > sMemoryLimitMB)
						{
							// reset memory checker
							if ( KillOpenOffice() )
							{
								sMemoryCheck.Dispose();
								sMemoryCheck = null;
							}
						}
					} // if (processes.Length > 0)
				}
			} // lock(typeof(OfficeDocument))
		}
		#endregion

		#region OpenDoc
		/// <summary>
		/// Open a document.
		/// </summary>
		protected object OpenDocument(string inUrl)
		{
			// "_blank" asks for a new frame, and Hidden keeps that frame from showing a window.
			object[] args = new object[] { inUrl, "_blank", 0, new object[]{CreateProperty("Hidden", true)}};

			object document = Invoke(Desktop, "loadComponentFromUrl", BindingFlags.InvokeMethod, args);
			
			return document;
		}
		#endregion

		#region CloseOpenDoc
		/// <summary>
		/// CLose an open document.
		/// </summary>
		protected void CloseDocument(object doc)
		{
			object[] args = new object[] { true };
			Invoke(doc, "close", BindingFlags.InvokeMethod, args);
		}
		#endregion

		#region ConvertDocument
		/// <summary>
		/// Convert an office document to a PDF document.
		/// </summary>
		/// <param name="inputFilePath">Path to input office document.</param>
		/// <param name="outputFilePath">Path to output PDF document.</param>
		public void ConvertDocument(string inputFilePath, string outputFilePath)
		{
			string inUrl = GetFileUrl(inputFilePath);
			string outUrl = GetFileUrl(outputFilePath);
			// The URLs are built before the mutex is taken because GetFileUrl uses no instance
			// state.
			mMutex.WaitOne();
			try
			{
				// Disposing the timer when the store finishes or throws stops later kills, unless
				// the timeout has already fired.
				using (Timer timeout = new Timer(new TimerCallback(TimeoutHandler), null, this.ProcessingTimeout, this.ProcessingTimeout))
				{
					object document = OpenDocument(inUrl);

					try
					{
						// FormsType is "PDF"→1, "HTML"→2, "XML"→3, and anything else, including null
						// or different case, →0.
						object[] conversionProperties = new object[]
							{
								CreateProperty("FilterName", "writer_pdf_Export"),
								CreateProperty("Overwrite", true),
								CreateProperty("UseLosslessCompression", mSettings.UseLosslessCompression),
								CreateProperty("Quality", mSettings.Quality),
								CreateProperty("ReduceImageResolution", mSettings.ReduceImageResolution),
								CreateProperty("MaxImageResolution", mSettings.MaxImageResolution),
								CreateProperty("UseTaggedPDF", mSettings.UseTaggedPDF),
								CreateProperty("ExportNotes", mSettings.ExportNotes),
								CreateProperty("ExportNotesPages", mSettings.ExportNotesPages),
								CreateProperty("UseTransitionEffects", mSettings.UseTransitionEffects),
								CreateProperty("FormsType", 
									mSettings.FormsFormat == "PDF"  ? 1 : 
									mSettings.FormsFormat == "HTML" ? 2 : 
									mSettings.FormsFormat == "XML"  ? 3 : 0),
							};

						object[] args = new object[] { outUrl, conversionProperties};

						Invoke(document, "storeToUrl", BindingFlags.InvokeMethod, args);
					}
					finally
					{
						CloseDocument(document);
					}
				} // use timer	
			}
			catch (System.Reflection.TargetInvocationException exception)
			{
				// Reflection wraps the COM failure, and the inner exception carries the office
				// suite's error. Exception types not caught here pass through unwrapped.
				throw PDFException.Transcode( (exception.InnerException == null) ? exception : exception.InnerException);
			}
			catch (System.Reflection.TargetParameterCountException exception)
			{
				throw PDFException.Transcode( (exception.InnerException == null) ? exception : exception.InnerException);
			}
			catch (System.Reflection.TargetException exception)
			{
				throw PDFException.Transcode( (exception.InnerException == null) ? exception : exception.InnerException);
			}
			finally
			{
				mMutex.ReleaseMutex();
			}
		}
		#endregion

		#region Shutdown
		/// <summary>
		/// Shutdown the OpenOffice connection and free memory.
		/// </summary>
		public bool FinalizeOO()
		{
			bool ok = true;
			
			// Locks the same instance monitor as the ServiceManager and Desktop getters, so
			// neither is recreated during shutdown.
			Monitor.Enter(this);
			try 
			{
				if (mDesktop != null) 
				{
					try 
					{
						Invoke(mDesktop, "terminate", BindingFlags.InvokeMethod);
					}
					catch
					{
						ok = false;
					}
					finally
					{
						// Cleared even when terminate fails, so the next use connects afresh.
						// Nothing happens if no desktop was ever created.
						mDesktop = null;
						mServiceManager = null;
					}
				}
			}
			finally
			{
				Monitor.Exit(this); 
			}
			return ok;
		}
		#endregion

		#region KillOpenOffice
		/// <summary>
		/// Kill any open office processes.
		/// </summary>
		private static bool KillOpenOffice()
		{
			// unless we kill the process from task manager, then it will hang around (appears hung, according to task manager)
			// so actually we need to kill it
			bool ok = true;
			try
			{
				// Kills every process with these names on the machine. The first failure stops the
				// loop and returns false.
				foreach (Process process in Process.GetProcessesByName("soffice"))
				{
					process.Kill();
				}

				foreach (Process process in Process.GetProcessesByName("soffice.bin"))
				{
					process.Kill();
				}
			}
			catch
			{
				ok = false;
			}
			return ok;
		}
		#endregion

		// properties
		#region Properties
		/// <summary>
		/// Any conversion settings for the PDF export operation.
		/// </summary>
		public ConversionSettings Settings
		{
			get 
			{ 
				return mSettings; 
			}
			set 
			{ 
				mSettings = value; 
			}
		}

		/// <summary>
		/// Size in megabytes at which point to kill OpenOffice to release memory.
		/// </summary>
		public static int MemoryLimitMB
		{
			get 
			{ 
				return sMemoryLimitMB; 
			}
			set 
			{ 
				// Shared by all instances and compared against by the memory timer.
				sMemoryLimitMB = value; 
			}
		}

		/// <summary>
		/// Timeout after which point OpenOffice and all windows will be killed and recreated.
		/// </summary>
		public TimeSpan	ProcessingTimeout
		{
			get 
			{ 
				return mTimeout; 
			}
			set 
			{ 
				mTimeout = value; 
			}
		}

		/// <summary>
		/// Get the OpenOffice service manager.
		/// </summary>
		protected object ServiceManager
		{
			get
			{
#pragma warning disable 0618
				lock(this)
				{
					// type of the service manager
					Type serviceMgrType = Type.GetTypeFromProgID("com.sun.star.ServiceManager");

					try
					{
						// create the instance
						if (mServiceManager == null)
						{
							mServiceManager = Activator.CreateInstance(serviceMgrType);
						}
					}
					catch(Exception exc)
					{
						string message = exc.Message;
						// Only a failure with exactly this message is retried, once, after 100 ms,
						// and a second failure propagates. Any other failure leaves the field
						// null, and the getter returns null.
						if(message == "The RPC server is unavailable.")
						{
							if(mServiceManager == null)
							{
								System.Threading.Thread.Sleep(100);
								mServiceManager = Activator.CreateInstance(serviceMgrType);
							}
						}
					}
				}
#pragma warning restore 0618
				return mServiceManager;
			}
		}

		protected object Desktop
		{
			get
			{
				lock(this)
				{
					if (mDesktop == null)
					{
						// Created on first use. The ServiceManager getter takes the same lock
						// again, which the monitor allows on the same thread.
						mDesktop = Invoke(ServiceManager, "createinstance", BindingFlags.InvokeMethod, 
							"com.sun.star.frame.Desktop");
					}
				}

				return mDesktop;
			}
		}
		#endregion

		#region Settings
		/// <summary>
		/// Settings to do with the export.
		/// </summary>
		public class ConversionSettings
		{
			/// <summary>Use LosslessCompression.</summary>
			public bool UseLosslessCompression = false;

			/// <summary>Quality of exported images.</summary>
			public int Quality = 90;

			/// <summary>Reduce image resolution.</summary>
			public bool ReduceImageResolution = false;

			/// <summary>Maximum image resolution in dpi.</summary>
			public int MaxImageResolution = 72;

			/// <summary>Use as a tagged pdf.</summary>
			public bool UseTaggedPDF = false;

			/// <summary>Export notes.</summary>
			public bool ExportNotes = true;

			/// <summary>Export notes pages.</summary>
			public bool ExportNotesPages = false;

			/// <summary>Format of exported form fields: "PDF", "HTML" or "XML".</summary>
			public string FormsFormat = null;

			/// <summary>Using transition effects.</summary>
			public bool UseTransitionEffects = true;
		}
		#endregion

		#region Info
		/// <summary>
		/// Document Info from document.
		/// </summary>
		public class Info
		{
			/// <summary>Creation date.</summary>
			public DateTime CreationDate;

			/// <summary>Modify date.</summary>
			public DateTime ModifyDate;

			/// <summary>Author.</summary>
			public string	Author = "";

			/// <summary>Title.</summary>
			public string	Title = "";

			/// <summary>Subject.</summary>
			public string	Subject = "";

			/// <summary>Description.</summary>
			public string	Description = "";

			/// <summary>Keywords.</summary>
			public string	Keywords = "";

			/// <summary>MIMEType.</summary>
			public string	MIMEType = "";

			/// <summary>ModifiedBy.</summary>
			public string	ModifiedBy = "";
		}
		#endregion

		#region Date Conversions
		/// <summary>
		/// The UNO struct's fields are read one by one through late binding. Each cast unboxes, so
		/// it throws unless the boxed value is exactly Int16. An unset date with year, month or day
		/// 0 makes the DateTime constructor throw.
		/// </summary>
		private DateTime OODateTime2DateTime(object ooDateTime)
		{
			// we have to do this because you get exception otherwise
			object year    = Invoke(ooDateTime, "Year"		  , BindingFlags.GetProperty);
			object month   = Invoke(ooDateTime, "Month"	      , BindingFlags.GetProperty);
			object day     = Invoke(ooDateTime, "Day"           , BindingFlags.GetProperty);
			object hour    = Invoke(ooDateTime, "Hours"         , BindingFlags.GetProperty);
			object minutes = Invoke(ooDateTime, "Minutes"       , BindingFlags.GetProperty);
			object seconds = Invoke(ooDateTime, "Seconds"       , BindingFlags.GetProperty);
			object hSeconds= Invoke(ooDateTime, "HundredthSeconds"       ,BindingFlags.GetProperty);

			return new DateTime(
				(Int16) year,
				(Int16) month,
				(Int16) day,
				(Int16) hour,
				(Int16) minutes,
				(Int16) seconds,
				(Int16) hSeconds);
		}
		#endregion
	}
}
