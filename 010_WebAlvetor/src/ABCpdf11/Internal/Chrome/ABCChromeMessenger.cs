/*
 * Exchanges ABCChromeMessage values through one shared text file used as a mailbox, one serialized
 * message per line. Send appends a line, and Receive takes out the RESPONSE whose GUID matches and
 * rewrites the rest. Both calls lock the instance and open the file with FileShare.None, so each
 * call has the file to itself while it runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WebAlvetor.ABCpdf11.Internal.Chrome
{
	internal class ABCChromeMessenger
	{
		static Random Random = new Random();
		string Path { get; set; }

		public int TimeoutMS { get; set; }

		private ABCChromeMessenger() { }

		public ABCChromeMessenger(string path)
		{
			Path = path;
			if (!File.Exists(Path))
			{
				using (StreamWriter sr = File.CreateText(Path)) { }
			}
			// Default send budget is 60000 ms.
			TimeoutMS = 60*1000;
		}

		public void Send(ABCChromeMessage msg)
		{
			lock (this)
			{
				int timeout = TimeoutMS;
				// A failed open waits a random 0–19 ms and subtracts it from the budget. A
				// successful write breaks out with timeout still non-negative, so only running out
				// of budget throws.
				while (timeout >= 0)
				{
					try
					{
						using (Stream stream = new FileStream(Path, FileMode.Append, FileAccess.Write, FileShare.None))
						using (StreamWriter sw = new StreamWriter(stream))
						{
							Logger.Log("### SENDING ###: {0}", msg.ToString());
							sw.WriteLine(msg.ToString());
							break;
						}
					}
					catch
					{
						int delay = Random.Next(20);
						System.Threading.Thread.Sleep(delay);
						timeout -= delay;
					}
				}
				if (timeout < 0)
					throw new TimeoutException();
			}
		}

		public ABCChromeMessage Receive(string id)
		{
			ABCChromeMessage found = null;
			lock (this)
			{
				try
				{
					using (Stream stream = new FileStream(Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
					{
						List<ABCChromeMessage> keep = new List<ABCChromeMessage>();

						string strLine;
						bool fMessageFound = false;
						using (StreamReader sr = new StreamReader(stream))
						{
							while ((strLine = sr.ReadLine()) != null)
							{
								ABCChromeMessage msg = new ABCChromeMessage(strLine);
								// If Response to a request
								if (msg.Type == ABCChromeMessage.MsgType.RESPONSE && msg.Get(ABCChromeMessage.Field.GUID) == id)
								{
									found = msg;
									fMessageFound = true;
								}
								else
								{
									keep.Add(msg);
								}
							}
							// Every matching line is left out of keep, so duplicates of the same
							// GUID are all dropped and found holds the last one. Lines are
							// rewritten from the parsed messages.
							if (fMessageFound)
							{
								// Remove the read message
								using (var writer = new StreamWriter(stream))
								{
									writer.BaseStream.SetLength(0);
									for (int i = 0; i < keep.Count; i++)
									{
										writer.WriteLine(keep[i].ToString());
									}
								}
							}
						}
					}
				}
				catch (Exception)
				{
					// If the dirty file is busy then ignore it
				}
			}
			// Null when nothing matched or the file could not be opened.
			return found;
		}
	}
}
