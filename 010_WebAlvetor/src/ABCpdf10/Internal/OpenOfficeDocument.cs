/*
 * Wraps OpenOffice.org's UNO automation objects through COM late binding to detect file types,
 * read document properties and store documents as PDF. The ServiceManager and Desktop are created
 * lazily on first use and released together in FinalizeOO when the instance is disposed.
 * GetFileType, GetDocumentInfo and ConvertDocument each hold the per-instance mutex. The last two
 * also run a timer that kills every soffice process if the work outlasts ProcessingTimeout. A
 * static timer shared by all instances checks every 15 seconds and kills OpenOffice.org when no
 * instance exists and its working set exceeds MemoryLimitMB.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace WebAlvetor.ABCpdf10.Internal {
	internal sealed class OpenOfficeDocument : IDisposable {
		/// <summary>
		/// Document properties filled by GetDocumentInfo. Strings start empty but become null when
		/// OpenOffice returns a non-string value, and the dates stay default when the call fails
		/// before them.
		/// </summary>
		public sealed class Info {
			public DateTime CreationDate;
			public DateTime ModifyDate;
			public string Author = "";
			public string Title = "";
			public string Subject = "";
			public string Description = "";
			public string Keywords = "";
			public string MIMEType = "";
			public string ModifiedBy = "";
		}

		/// <summary>
		/// State shared between the thread doing a timed operation and its timer callback; the
		/// fields are volatile because each side reads what the other writes. TimerEvent is only
		/// created by the callback, so a non-null value tells the operation that a kill is running
		/// or finished.
		/// </summary>
		private sealed class TimeoutInfo {
			public volatile bool ConversionComplete;
			public volatile AutoResetEvent TimerEvent;
		}

		/// <summary>
		/// Number of undisposed instances, changed only under the type lock; the memory check acts
		/// only when it is zero.
		/// </summary>
		private static int sObjectCount = 0;
		/// <summary>
		/// Working-set ceiling in MB for soffice.bin. It is replaced by the machine's available
		/// memory when the memory timer is first created, and keeps its value if the performance
		/// counter fails.
		/// </summary>
		private static int sMemoryLimitMB = 900;
		private static Timer sMemoryCheck = null;
		private bool mDisposed;
		private object mServiceManager;
		private object mDesktop;
		private bool mAvailable;
		private string mPDFExceptionPrefix;
		private ListDictionary mParameters;
		private TimeSpan mTimeout;
		/// <summary>
		/// Unnamed, so it serializes only calls on this instance, not other instances or processes.
		/// </summary>
		private Mutex mMutex;

		public OpenOfficeDocument(OfficeConversionParameters parameters) {
			mParameters = parameters.Parameters;
			mTimeout = parameters.ProcessingTimeout;

			try {
				// Availability only records whether the ProgID lookup yields a type; nothing is
				// started here, and any exception counts as unavailable.
				Type managerType = SafeUtils.Type_GetTypeFromProgID("com.sun.star.ServiceManager");
				mAvailable = managerType != null;
			} catch {
				mAvailable = false;
			}

			// The type lock guards the shared counter and timer against concurrent construction,
			// disposal and the memory callback.
			lock (typeof(OpenOfficeDocument)) {
				sObjectCount++;
				if (sMemoryCheck == null) {
					try {
						using (PerformanceCounter memCounter = new PerformanceCounter("Memory", "Available MBytes")) {
							// The limit becomes the memory available at this moment; for example,
							// a reading of 2048 sets a 2048 MB ceiling.
							sMemoryLimitMB = (int)memCounter.NextValue();
						}
					} catch {
					}
					TimeSpan checkTime = TimeSpan.FromSeconds(15);
					// Fires after 15 seconds and then every 15 seconds, until CheckMemoryHandler
					// disposes it after a successful kill; the next constructor then starts a new
					// one.
					sMemoryCheck = new Timer(CheckMemoryHandler, null, checkTime, checkTime);
				}
			}

			mMutex = new Mutex();
		}

		~OpenOfficeDocument() {
			Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Runs its body once per instance under the type lock, whether called from Dispose or the
		/// finalizer. The flag prevents a second FinalizeOO or a second decrement of the count.
		/// </summary>
		private void Dispose(bool disposing) {
			lock (typeof(OpenOfficeDocument)) {
				if (!mDisposed) {
					mDisposed = true;
					FinalizeOO();
					sObjectCount--;
				}
			}
			// Keeps the instance reachable until cleanup ends, so the finalizer cannot run in the
			// middle of an explicit Dispose.
			GC.KeepAlive(this);
		}

		public static int MemoryLimitMB {
			get { return sMemoryLimitMB; }
			set { sMemoryLimitMB = value; }
		}
		public bool Available {
			get { return mAvailable; }
		}

		public string PDFExceptionPrefix {
			get { return mPDFExceptionPrefix; }
			set { mPDFExceptionPrefix = value; }
		}
		public ListDictionary Parameters {
			get {
				// A null value, whether from construction or the setter, is replaced by default
				// parameters on first read, so ConvertDocument gets default filter data.
				if (mParameters == null) mParameters = OfficeConversionParameters.NewDefaultParameters();
				return mParameters;
			}
			set { mParameters = value; }
		}
		public TimeSpan ProcessingTimeout {
			get { return mTimeout; }
			set { mTimeout = value; }
		}
		/// <summary>
		/// Double-checked lazy creation under lock(this); the unlocked first check skips locking
		/// once the object exists.
		/// </summary>
		private object ServiceManager {
			get {
				if (mServiceManager != null) return mServiceManager;

				lock (this) {
					if (mServiceManager != null) return mServiceManager;

					Type serviceType = SafeUtils.Type_GetTypeFromProgID("com.sun.star.ServiceManager");
					if (serviceType == null) {
						throw CreateException("Failed to get the OpenOffice.org ServiceManager type.");
					}
					try {
						mServiceManager = Activator.CreateInstance(serviceType);
					} catch (Exception e) {
						string message = e.Message;
						if (mServiceManager == null) {
							// Only the RPC-unavailable error gets one retry, after 100 ms. Other
							// errors propagate, and so does a failure of the retry.
							if (message != "The RPC server is unavailable.") throw;
							System.Threading.Thread.Sleep(100);
							mServiceManager = Activator.CreateInstance(serviceType);
						}
					}
				}
				if (mServiceManager == null) {
					throw CreateException("Failed to create OpenOffice.org ServiceManager.");
				}

				return mServiceManager;
			}
		}
		private object Desktop {
			get {
				if (mDesktop != null) return mDesktop;

				lock (this) {
					if (mDesktop == null) {
						// Built from the ServiceManager, which is created first if needed; a null
						// result is not cached and throws below.
						mDesktop = Invoke(ServiceManager, "createInstance", BindingFlags.InvokeMethod, "com.sun.star.frame.Desktop");
					}
				}
				if (mDesktop == null) {
					throw CreateException("Failed to create OpenOffice.org Desktop.");
				}

				return mDesktop;
			}
		}

		/// <summary>
		/// Takes the leading digits of the version string. For example, "4.1.2" stops at '.',
		/// parses "4" and returns 4. The parsed text keeps any skipped whitespace and an optional
		/// sign. A null or blank version, or a failed parse, gives 0.
		/// </summary>
		private int OpenOfficeMajorVersion {
			get {
				string version = OpenOfficeVersion;
				if (version == null) return 0;
				int pos = 0;
				for (; pos < version.Length; pos++) {
					if (!char.IsWhiteSpace(version[pos])) break;
				}
				if (pos >= version.Length) return 0;
				if (version[pos] == '-' || version[pos] == '+') {
					if (++pos >= version.Length) return 0;
				}
				for (; pos < version.Length; pos++) {
					char ch = version[pos];
					if (ch < '0' || ch > '9') break;
				}
				int majorVersion;
				if (!Utilities.TryParseInt32(version.Substring(0, pos), out majorVersion)) return 0;
				return majorVersion;
			}
		}
		/// <summary>
		/// Reads ooSetupVersion from the /org.openoffice.Setup/Product configuration node. Returns
		/// null if the provider or access object cannot be created; every COM object obtained is
		/// released in finally, even on early return.
		/// </summary>
		private string OpenOfficeVersion {
			get {
				object configurationAccess = null;
				object property = null;
				object configurationProvider = null;

				try {
					configurationProvider = Invoke(ServiceManager, "createInstance", BindingFlags.InvokeMethod, "com.sun.star.configuration.ConfigurationProvider");
					if (configurationProvider == null) return null;

					property = CreateProperty("nodepath", "/org.openoffice.Setup/Product");
					configurationAccess = Invoke(configurationProvider, "createInstanceWithArguments", BindingFlags.InvokeMethod, "com.sun.star.configuration.ConfigurationAccess", new object[] { property });
					if (configurationAccess == null) return null;

					return (string)Invoke(configurationAccess, "getByName", BindingFlags.InvokeMethod, "ooSetupVersion");
				} finally {
					if (configurationAccess != null) SafeUtils.Marshal_ReleaseComObject(configurationAccess);
					if (property != null) SafeUtils.Marshal_ReleaseComObject(property);
					if (configurationProvider != null) SafeUtils.Marshal_ReleaseComObject(configurationProvider);
				}
			}
		}

		/// <summary>
		/// Builds a UNO PropertyValue struct. A collection value (a dictionary, list or array, but
		/// not a string) is first turned into a typed PropertyValue array by CreatePropertyArray,
		/// and that wrapper is released once assigned.
		/// </summary>
		private object CreateProperty(string propertyName, object propertyValue) {
			object result = Invoke(ServiceManager, "Bridge_GetStruct", BindingFlags.InvokeMethod, "com.sun.star.beans.PropertyValue");
			if (result == null) {
				throw CreateException("Failed to create an OpenOffice.org property.");
			}
			Invoke(result, "Name", BindingFlags.SetProperty, propertyName);
			ICollection collection = propertyValue as ICollection;
			object value = collection == null ? propertyValue : CreatePropertyArray(collection);
			try {
				Invoke(result, "Value", BindingFlags.SetProperty, value);
			} finally {
				if (collection != null) SafeUtils.Marshal_ReleaseComObject(value);
			}
			return result;
		}
		/// <summary>
		/// Each dictionary-like collection becomes an array of PropertyValues, recursing through
		/// CreateProperty so that nested dictionaries become nested arrays. Any other collection is
		/// passed on element by element as given.
		/// </summary>
		private object CreatePropertyArray(ICollection collection) {
			object[] propertyValues = null;
			bool collectionIsObject = true;
			try {
				int itemCount = 0;
				IDictionary itemDictionary = collection as IDictionary;
				if (itemDictionary != null) {
					propertyValues = new object[itemDictionary.Count];
					foreach (DictionaryEntry item in itemDictionary) {
						propertyValues[itemCount++] = CreateProperty(item.Key.ToString(), item.Value);
					}
				}
				else {
					var stringObjectCollection = collection as ICollection<KeyValuePair<string, object>>;
					if (stringObjectCollection != null) {
						propertyValues = new object[stringObjectCollection.Count];
						foreach (KeyValuePair<string, object> item in stringObjectCollection) {
							propertyValues[itemCount++] = CreateProperty(item.Key, item.Value);
						}
					}
					else {
						var stringStringCollection = collection as ICollection<DictionaryEntry>;
						if (stringStringCollection != null) {
							propertyValues = new object[stringStringCollection.Count];
							foreach (DictionaryEntry item in stringStringCollection) {
								propertyValues[itemCount++] = CreateProperty(item.Key.ToString(), item.Value);
							}
						}
						else {
							var objectObjectCollection = collection as ICollection<KeyValuePair<object, object>>;
							if (objectObjectCollection != null) {
								propertyValues = new object[objectObjectCollection.Count];
								foreach (KeyValuePair<object, object> item in objectObjectCollection) {
									propertyValues[itemCount++] = CreateProperty(item.Key.ToString(), item.Value);
								}
							}
							else {
								// These elements belong to the caller, so the finally block must
								// not release them.
								collectionIsObject = false;
								propertyValues = collection as object[];
								if (propertyValues == null) {
									propertyValues = new object[collection.Count];
									collection.CopyTo(propertyValues, 0);
								}
							}
						}
					}
				}
				// The array is wrapped in a bridge value object and tagged as a PropertyValue
				// sequence before being returned.
				object result = Invoke(ServiceManager, "Bridge_GetValueObject", BindingFlags.InvokeMethod, null);
				if (result == null) {
					throw CreateException("Failed to create an OpenOffice.org value property.");
				}
				Invoke(result, "set", BindingFlags.InvokeMethod, "[]com.sun.star.beans.PropertyValue", propertyValues);
				return result;
			} finally {
				// PropertyValues created here are released after the set call, and also when an
				// earlier step throws.
				if (collectionIsObject && propertyValues != null) {
					for (int i = 0; i < propertyValues.Length; i++) {
						if (propertyValues[i] != null) SafeUtils.Marshal_ReleaseComObject(propertyValues[i]);
					}
				}
			}
		}
		/// <summary>
		/// Reflection-based late binding; the binding flags choose between a method call and a
		/// property get or set.
		/// </summary>
		private static object Invoke(object obj, string method, BindingFlags binding, params object[] parameters) {
			return obj.GetType().InvokeMember(method, binding, null, obj, parameters);
		}

		/// <summary>
		/// Holds the mutex and asks the TypeDetection service about a descriptor holding only the
		/// file URL. Returns the detected type name, or null when the service cannot be created or
		/// the answer is not a string.
		/// </summary>
		public string GetFileType(string fileName) {
			string inputFileUrl = GetFileUrl(fileName);
			object type = null;
			object detector = null;
			object property = null;
			bool waitSuccess = false;

			try {
				waitSuccess = mMutex.WaitOne();
				property = CreateProperty("URL", inputFileUrl);
				object[] parameters = new object[] { new object[] { property }, true };
				detector = Invoke(ServiceManager, "createInstance", BindingFlags.InvokeMethod, "com.sun.star.document.TypeDetection");
				if (detector == null) return null;

				type = Invoke(detector, "queryTypeByDescriptor", BindingFlags.InvokeMethod, parameters);
				return type as string;
			} finally {
				if (type != null) SafeUtils.Marshal_ReleaseComObject(type);
				if (detector != null) SafeUtils.Marshal_ReleaseComObject(detector);
				if (property != null) SafeUtils.Marshal_ReleaseComObject(property);
				if (waitSuccess) mMutex.ReleaseMutex();
			}
		}
		/// <summary>
		/// Converts a UNO DateTime struct field by field. Each field must arrive boxed as a short
		/// for the unboxing casts to succeed. Hundredths become milliseconds, so 57 hundredths
		/// gives 570 ms. Null gives DateTime.MinValue.
		/// </summary>
		public DateTime OODateTime2DateTime(object ooDateTime) {
			if (ooDateTime == null) return default(DateTime);

			object ooYear = Invoke(ooDateTime, "Year", BindingFlags.GetProperty, null);
			object ooMonth = Invoke(ooDateTime, "Month", BindingFlags.GetProperty, null);
			object ooDay = Invoke(ooDateTime, "Day", BindingFlags.GetProperty, null);
			object ooHour = Invoke(ooDateTime, "Hours", BindingFlags.GetProperty, null);
			object ooMinute = Invoke(ooDateTime, "Minutes", BindingFlags.GetProperty, null);
			object ooSecond = Invoke(ooDateTime, "Seconds", BindingFlags.GetProperty, null);
			object ooHundredthSecond = Invoke(ooDateTime, "HundredthSeconds", BindingFlags.GetProperty, null);

			return new DateTime((short)ooYear, (short)ooMonth, (short)ooDay, (short)ooHour, (short)ooMinute, (short)ooSecond, (short)ooHundredthSecond * 10);
		}
		/// <summary>
		/// Opens the file hidden under the mutex and a timeout timer, copies its properties into
		/// Info and closes it. Any exception is swallowed, so a failure returns whatever fields
		/// were filled so far.
		/// </summary>
		public Info GetDocumentInfo(string fileName) {
			string inUrl = GetFileUrl(fileName);
			Info info = new Info();
			object saveOptions = null;
			object outDocument = null;
			Timer timer = null;
			bool waitSuccess = false;
			TimeoutInfo timeoutInfo = new TimeoutInfo();
			try {
				waitSuccess = mMutex.WaitOne();
				timer = new Timer(TimeoutHandler, timeoutInfo, mTimeout, mTimeout);
				outDocument = OpenDocument(inUrl);
				if (outDocument == null) return info;

				saveOptions = Invoke(outDocument, "getDocumentInfo", BindingFlags.InvokeMethod, null);
				if (saveOptions == null) return info;

				info.Author = Invoke(saveOptions, "Author", BindingFlags.GetProperty, null) as string;
				info.CreationDate = OODateTime2DateTime(Invoke(saveOptions, "CreationDate", BindingFlags.GetProperty, null));
				info.Title = Invoke(saveOptions, "Title", BindingFlags.GetProperty, null) as string;
				info.Subject = Invoke(saveOptions, "Subject", BindingFlags.GetProperty, null) as string;
				info.Description = Invoke(saveOptions, "Description", BindingFlags.GetProperty, null) as string;
				info.Keywords = Invoke(saveOptions, "Keywords", BindingFlags.GetProperty, null) as string;
				info.MIMEType = Invoke(saveOptions, "MIMEType", BindingFlags.GetProperty, null) as string;
				info.ModifiedBy = Invoke(saveOptions, "ModifiedBy", BindingFlags.GetProperty, null) as string;
				info.ModifyDate = OODateTime2DateTime(Invoke(saveOptions, "ModifyDate", BindingFlags.GetProperty, null));
			} catch {
			} finally {
				if (saveOptions != null) SafeUtils.Marshal_ReleaseComObject(saveOptions);
				if (outDocument != null) CloseDocument(outDocument);
				// Marking completion before disposing stops a late callback from starting a kill.
				// If the callback already created its event, this waits up to 5 seconds for the
				// kill to finish before closing the event.
				if (timer != null) {
					timeoutInfo.ConversionComplete = true;
					timer.Dispose();
					if (timeoutInfo.TimerEvent != null && timeoutInfo.TimerEvent.WaitOne(5000, false)) {
						timeoutInfo.TimerEvent.Close();
					}
				}
				if (waitSuccess) mMutex.ReleaseMutex();
			}
			return info;
		}
		/// <summary>
		/// Runs on a thread-pool thread when the timeout elapses, and again each period after that.
		/// The null-event check lets only the first firing act, and completion is rechecked after
		/// the event exists so that a kill the operation has just outrun is skipped.
		/// </summary>
		private void TimeoutHandler(object info) {
			TimeoutInfo timeoutInfo = (TimeoutInfo)info;
			lock (timeoutInfo) {
				if (timeoutInfo.TimerEvent == null && !timeoutInfo.ConversionComplete) {
					timeoutInfo.TimerEvent = new AutoResetEvent(false);
					if (!timeoutInfo.ConversionComplete) KillOpenOffice();
					timeoutInfo.TimerEvent.Set();
				}
			}
		}
		/// <summary>
		/// Acts only while no instance exists in this process. It reads the first soffice.bin
		/// process only; a working set of 1073741824 bytes is 1024 MB, which exceeds the default
		/// 900.
		/// </summary>
		private void CheckMemoryHandler(object info) {
			lock (typeof(OpenOfficeDocument)) { // avoid race with object creation thread
				if (sObjectCount == 0) {
					Process[] procs = Process.GetProcessesByName("soffice.bin");
					if (procs.Length > 0) {
						long sizeMB = procs[0].WorkingSet64 / 1048576;
						if (sizeMB > sMemoryLimitMB && KillOpenOffice()) {
							// After a successful kill the timer stops itself, and the next new
							// instance creates another.
							sMemoryCheck.Dispose();
							sMemoryCheck = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Loads the URL into a new frame ("_blank") with search flags 0 and Hidden set. The
		/// property struct is released whether loading succeeds or not.
		/// </summary>
		private object OpenDocument(string inUrl) {
			object property = CreateProperty("Hidden", true);
			try {
				object[] parameters = new object[] { inUrl, "_blank", 0, new object[] { property } };
				return Invoke(Desktop, "loadComponentFromUrl", BindingFlags.InvokeMethod, parameters);
			} finally {
				SafeUtils.Marshal_ReleaseComObject(property);
			}
		}
		/// <summary>
		/// Close errors are ignored so that cleanup continues, and the COM reference is released in
		/// every case.
		/// </summary>
		private void CloseDocument(object doc) {
			object[] parameters = new object[] { true };
			try {
				Invoke(doc, "close", BindingFlags.InvokeMethod, parameters);
			} catch {
			} finally {
				SafeUtils.Marshal_ReleaseComObject(doc);
			}
		}
		/// <summary>
		/// Opens the input hidden, picks a PDF filter by document service, and stores to the output
		/// URL with Overwrite and FilterData from Parameters. This runs under the mutex and a
		/// timeout timer, and a failed open throws a prefixed PDFException.
		/// </summary>
		public void ConvertDocument(string inputFilePath, string outputFilePath) {
			string inputFileUrl = GetFileUrl(inputFilePath);
			string outputFileUrl = GetFileUrl(outputFilePath);
			object[] property = null;
			object outDocument = null;
			Timer timer = null;
			bool waitSuccess = false;
			TimeoutInfo timeoutInfo = new TimeoutInfo();

			try {
				waitSuccess = mMutex.WaitOne();
				timer = new Timer(TimeoutHandler, timeoutInfo, mTimeout, mTimeout);
				outDocument = OpenDocument(inputFileUrl);
				if (outDocument == null) {
					throw CreateException("Failed to open an OpenOffice.org document.");
				}

				property = new object[] {
					CreateProperty("FilterName", GetFilterName(outDocument)),
					CreateProperty("Overwrite", true),
					CreateProperty("FilterData", Parameters)
				};
				object[] parameters = new object[] { outputFileUrl, property };
				Invoke(outDocument, "storeToUrl", BindingFlags.InvokeMethod, parameters);
			} finally {
				// Each property struct is released even when storing fails. Closing happens while
				// the timer is still running, so a hang there can still trigger the kill.
				if (property != null) {
					for (int i = 0; i < property.Length; i++) {
						if (property[i] != null) SafeUtils.Marshal_ReleaseComObject(property[i]);
					}
				}
				if (outDocument != null) CloseDocument(outDocument);
				if (timer != null) {
					timeoutInfo.ConversionComplete = true;
					timer.Dispose();
					if (timeoutInfo.TimerEvent != null && timeoutInfo.TimerEvent.WaitOne(5000, false)) {
						timeoutInfo.TimerEvent.Close();
					}
				}
				if (waitSuccess) mMutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// Tests the services in array order and returns the filter at the same index for the first
		/// one the document supports. With no match, or null answers, the Writer filter is used.
		/// The two arrays must stay the same length and aligned.
		/// </summary>
		private string GetFilterName(object document) {
			string filterName = "writer_pdf_Export";
			string[] documentTypes = new string[] {
							"com.sun.star.presentation.PresentationDocument",
							"com.sun.star.sheet.SpreadsheetDocument",
							"com.sun.star.text.WebDocument",
							"com.sun.star.text.GlobalDocument",
							"com.sun.star.text.TextDocument",
							"com.sun.star.drawing.DrawingDocument",
							"com.sun.star.formula.FormulaProperties",
							"com.sun.star.chart.ChartDocument",
						};
			string[] filterNames = new string[] {
							"impress_pdf_Export",
							"calc_pdf_Export",
							"writer_web_pdf_Export",
							"writer_globaldocument_pdf_Export",
							"writer_pdf_Export",
							"draw_pdf_Export",
							"math_pdf_Export",
							"chart_pdf_Export"
						};
			object[] parameters = new object[1];
			for (int i = 0; i < documentTypes.Length; i++) {
				parameters[0] = documentTypes[i];
				object supports = Invoke(document, "SupportsService", BindingFlags.InvokeMethod, parameters);
				if (supports != null && (bool)supports) {
					filterName = filterNames[i];
					break;
				}
			}
			return filterName;
		}

		/// <summary>
		/// Terminates the Desktop, releases the COM objects and closes the mutex, all under
		/// lock(this). Returns false only when terminate throws, and the releases still happen
		/// then.
		/// </summary>
		private bool FinalizeOO() {
			bool success = true;

			lock (this) {
				if (mDesktop != null) {
					try {
						Invoke(mDesktop, "terminate", BindingFlags.InvokeMethod);
					} catch {
						success = false;
					}
					SafeUtils.Marshal_ReleaseComObject(mDesktop);
					mDesktop = null;
				}

				if (mServiceManager != null) {
					SafeUtils.Marshal_ReleaseComObject(mServiceManager);
					mServiceManager = null;
				}

				if (mMutex != null) {
					mMutex.Close();
					mMutex = null;
				}
			}

			return success;
		}
		/// <summary>
		/// The prefix lets callers recognise exceptions raised here, as OpenOfficeUtils does.
		/// </summary>
		private PDFException CreateException(string message) {
			return PDFException.Create(mPDFExceptionPrefix == null ? message : mPDFExceptionPrefix + message);
		}

		/// <summary>
		/// Kills every soffice process and then every soffice.bin process on the machine, including
		/// ones this code did not start. The first failure stops the loops and returns false.
		/// </summary>
		private static bool KillOpenOffice() {
			bool result = true;
			try {
				foreach (Process proc in Process.GetProcessesByName("soffice")) {
					proc.Kill();
				}
				foreach (Process proc in Process.GetProcessesByName("soffice.bin")) {
					proc.Kill();
				}
			} catch {
				result = false;
			}
			return result;
		}

		private static string GetFileUrl(string path) {
			try {
				path = XPath.GetFullPath(path);
			}
			catch {
			}

			if (path.Length > 2 && path[0] == '\\' && path[1] == '\\' && path[2] != '\\') {
				return "file:" + HttpUtils.UrlPathEncode(path.Replace('\\', '/'));
			}
			return "file:///" + HttpUtils.UrlPathEncode(path.Replace('\\', '/'));
		}
	}
}
