using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace WebAlvetor.ABCpdf11.Internal.Chrome
{
	// Field names are case insensitive
	// Each field/value pair is delimited by \x1f (unit seperator)
	// Each field is separated from its value by |
	internal class ABCChromeMessage
	{
		/// <summary>
		/// Member names are the field names on the wire; renaming one changes the message format
		/// both processes must share.
		/// </summary>
		public enum Field
		{
			MSG_TYPE,
			GUID,
			PID,
			THREAD_ID,

			URL,
			TIMEOUT,
			REPAINT_DELAY,
			REPAINT_TIMEOUT,
			DISABLE_BACKGROUND,
			USE_JAVASCRIPT,
			ON_LOAD_SCRIPT,
			CSS_MEDIA,
			ADD_FORMS,
			ADD_TAGS,
			BROWSER_WIDTH,
			INITIAL_WIDTH,
			PAGE_WIDTH,
			PAGE_HEIGHT,
			ASPECT_RATIO,
			DISABLE_WEB_SECURITY,
			IGNORE_CERT_ERRORS,
			CHROME_PREFS_JSON,
			ACCESS_RULES,
			ACCESS_ENFORCEMENT,
			ACCESS_LOG_PATH,
			ATTACH_DEBUGGER,

			// Response fields
			ERROR,
			PDF_PATH,
			ACTUAL_URL,
			SCRIPT_RETVAL,
			HTTP_STATUS,
			INVALID_FIELD
		};

		public enum MsgType
		{
			REQUEST,
			RESPONSE,
			INVALID_FIELD
		};

		const char FIELD_DELIM = '\x001F';
		const char VALUE_DELIM = '|';
		const int MAX_MSG_SIZE = 1024;

		/// <summary>
		/// A sorted dictionary gives ToString a fixed field order and keeps only the last value of
		/// a field seen twice.
		/// </summary>
		SortedDictionary<Field, string> _fields;

		/// <summary>
		/// A name that fails to parse leaves the default, MSG_TYPE, which is then treated as a real
		/// field; IsDefined also rejects numeric strings outside the enum.
		/// </summary>
		protected Field GetFieldId(string fieldName)
		{
			Field msgType;
			Enum.TryParse(fieldName, out msgType);

			if (!Enum.IsDefined(typeof(Field), msgType))
				msgType = Field.INVALID_FIELD;

			return msgType;
		}

		protected MsgType GetMsgType(string type)
		{
			MsgType msgType;
			Enum.TryParse(type, out msgType);

			if (!Enum.IsDefined(typeof(MsgType), msgType))
				msgType = MsgType.INVALID_FIELD;

			return msgType;
		}

		/// <summary>
		/// Constructor for Request Messages
		/// </summary>
		public ABCChromeMessage()
		{
			_fields = new SortedDictionary<Field, string>();
			Type = MsgType.REQUEST;
			// GUID identifies the request; Receive matches a response to its request by this
			// value.
			_fields[Field.GUID] = Guid.NewGuid().ToString();
			_fields[Field.PID] = Process.GetCurrentProcess().Id.ToString();
			_fields[Field.THREAD_ID] = Thread.CurrentThread.ManagedThreadId.ToString();
			IsValid = true;
		}

		/// <summary>
		/// Constructor for Response Messages
		/// </summary>
		/// <param name="strMsg">string version of a previously formatted RESPONSE message</param>
		public ABCChromeMessage(string strMsg)
		{
			_fields = new SortedDictionary<Field, string>();
			IsValid = true;
			Parse(strMsg);
		}

		/// <summary>
		/// Formats this Message as a string massage
		/// </summary>
		/// <returns>string message</returns>
		public override string ToString()
		{
			// MSG_TYPE always comes first and is kept in Type, not in _fields. Example:
			// "MSG_TYPE|REQUEST" + \x1f + "GUID|..." + \x1f + "PID|...".
			string msg = Field.MSG_TYPE.ToString() + VALUE_DELIM + Type.ToString();
			foreach (KeyValuePair<Field, string> field in _fields)
			{
				msg += FIELD_DELIM + field.Key.ToString() + VALUE_DELIM + field.Value;
			}
			return msg;
		}

		/// <summary>
		/// Parses a RESPONSE message in string form back into _fields
		/// </summary>
		/// <param name="msg">String message</param>
		protected void Parse(string msg)
		{
			string[] rgStrFields = msg.Split(FIELD_DELIM);
			foreach (string strField in rgStrFields)
			{
				// Only the first | splits name from value, so a value may contain | but must not
				// contain \x1f.
				int valueStart = strField.IndexOf(VALUE_DELIM);
				Field field = Field.INVALID_FIELD;
				if (valueStart != -1 && valueStart < strField.Length)
				{
					field = GetFieldId(strField.Substring(0, valueStart).ToUpper());
					if (field == Field.MSG_TYPE)
						Type = GetMsgType(strField.Substring(valueStart + 1));
					else
						_fields[field] = strField.Substring(valueStart + 1);
				}
				// One unknown field or message type marks the whole message invalid, while the
				// fields that parsed are still kept.
				if (Type == MsgType.INVALID_FIELD || field == Field.INVALID_FIELD)
				{
					IsValid = false;
				}
			}
		}


		/// <summary>
		/// Gets the value associated with the given FIELD ID
		/// </summary>
		/// <param name="field">Field ID</param>
		/// <returns>The value, or an empty string if the field is not set</returns>
		public string Get(Field field)
		{
			string value = "";
			if (_fields.ContainsKey(field))
				value = _fields[field];
			return value;
		}

		/// <summary>
		/// Sets the value associated with the given FIELD ID
		/// </summary>
		/// <param name="required">True if the Field is required.  False if the field is optional</param>
		/// <param name="field">Field ID</param>
		/// <param name="value">Value to be set for the given FIELD ID</param>
		public void Set(bool required, Field field, string value)
		{
			// A required field is always written, as an empty value if null; an optional field
			// that is null or empty is removed.
			if (required)
			{
				if (value == null)
					value = "";
			}
			else if (string.IsNullOrEmpty(value))
			{
				_fields.Remove(field);
				return;
			}
			_fields[field] = value;
		}

		/// <summary>
		/// Returns the type of this message
		/// </summary>
		public MsgType Type { get; protected set; }

		/// <summary>
		/// Returns true if the format of the message is correct, and the string was completely parsed.
		/// </summary>
		public bool IsValid { get; protected set; }
	}
}
