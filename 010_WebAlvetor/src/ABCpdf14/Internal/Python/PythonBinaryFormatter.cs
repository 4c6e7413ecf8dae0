/*
 * Writes a PythonNetState to a stream in a fixed binary layout, and holds matching readers for the
 * same layout. The state is written in five sections in a fixed order: Metatype, SharedObjects,
 * Types, Classes and ImportHookState. Each section starts with an int marker: 0 when it is null
 * and 64 when it is present. The private overloads write each dictionary the same way, as a
 * marker, a count and then the key/value pairs. The Deserialize helpers read that shape back,
 * switching on the marker as a SerTypeId and throwing a SerializationException for any other
 * value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using WebAlvetor.PythonNet.Runtime;
using WebAlvetor.PythonNet.Runtime.StateSerialization;

namespace WebAlvetor.ABCpdf14.Internal.Python
{
	internal sealed class PythonBinaryFormatter : IPythonFormatter
	{
		public PythonBinaryFormatter()
		{
		}

		/// <summary>
		/// The section order here is the stream contract, so a reader must consume the sections in
		/// exactly this sequence. Reordering or skipping a write would shift every later field.
		/// </summary>
		public void Serialize(Stream s, PythonNetState o)
		{
			PythonNetState b = o;
			// The writer is never disposed, so the caller's stream is left open after the call.
			BinaryWriter binaryWriter = new BinaryWriter(s);
			if (b.Metatype == null)
			{
				binaryWriter.Write(0);
			}
			else
			{
				binaryWriter.Write(64);
				SerObj.SerializeObj(binaryWriter, b.Metatype.CLRMetaType);
			}
			if (b.SharedObjects == null)
			{
				binaryWriter.Write(0);
			}
			else
			{
				binaryWriter.Write(64);
				// The four SharedObjects collections are written back to back with no separator
				// between them. Each one carries its own null marker and count.
				this.Serialize<CLRObject>(binaryWriter, b.SharedObjects.InternalStores);
				this.Serialize<ExtensionType>(binaryWriter, b.SharedObjects.Extensions);
				this.Serialize(binaryWriter, b.SharedObjects.Wrappers);
				this.Serialize(binaryWriter, b.SharedObjects.Contexts);
			}
			if (b.Types == null)
			{
				binaryWriter.Write(0);
			}
			else
			{
				binaryWriter.Write(64);
				this.Serialize<PyType>(binaryWriter, b.Types.Cache);
			}
			if (b.Classes == null)
			{
				binaryWriter.Write(0);
			}
			else
			{
				binaryWriter.Write(64);
				this.Serialize(binaryWriter, b.Classes.Contexts);
				this.Serialize<ReflectedClrType>(binaryWriter, b.Classes.Cache);
			}
			// ImportHookState is the last section, so the early return after its null marker ends
			// the output cleanly.
			if (b.ImportHookState == null)
			{
				binaryWriter.Write(0);
				return;
			}
			binaryWriter.Write(64);
			SerObj.SerializeObj(binaryWriter, b.ImportHookState.PyCLRModule);
			SerObj.SerializeObj(binaryWriter, b.ImportHookState.Root);
			this.Serialize(binaryWriter, b.ImportHookState.Modules);
		}

		/// <summary>
		/// Writes each value through its own ManagedType.Serialize. If any value reports false, the
		/// whole write is aborted with a SerializationException, which can leave a partial record
		/// already in the stream. For example, three entries write 64, then 3, then three key/value
		/// records.
		/// </summary>
		private void Serialize<ValueT>(BinaryWriter writer, Dictionary<PyObject, ValueT> values)
			where ValueT : ManagedType
		{
			if (values == null)
			{
				writer.Write(0);
				return;
			}
			writer.Write(64);
			writer.Write(values.Count);
			foreach (KeyValuePair<PyObject, ValueT> obj in values)
			{
				SerObj.SerializeObj(writer, obj.Key);
				if (!obj.Value.Serialize(writer, false))
				{
					throw new SerializationException(ad.bjx(1461157663));
				}
			}
		}

		private void Serialize(BinaryWriter writer, Dictionary<PyString, PyObject> values)
		{
			if (values == null)
			{
				writer.Write(0);
				return;
			}
			writer.Write(64);
			writer.Write(values.Count);
			foreach (KeyValuePair<PyString, PyObject> obj in values)
			{
				SerObj.SerializeObj(writer, obj.Key);
				SerObj.SerializeObj(writer, obj.Value);
			}
		}

		private void Serialize(BinaryWriter writer, Dictionary<ReflectedClrType, Dictionary<string, object>> values)
		{
			if (values == null)
			{
				writer.Write(0);
				return;
			}
			writer.Write(64);
			writer.Write(values.Count);
			foreach (KeyValuePair<ReflectedClrType, Dictionary<string, object>> obj in values)
			{
				SerObj.SerializeObj(writer, obj.Key);
				this.Serialize(writer, obj.Value);
			}
		}

		private void Serialize(BinaryWriter writer, Dictionary<PyObject, Dictionary<string, object>> values)
		{
			if (values == null)
			{
				writer.Write(0);
				return;
			}
			writer.Write(64);
			writer.Write(values.Count);
			foreach (KeyValuePair<PyObject, Dictionary<string, object>> obj in values)
			{
				SerObj.SerializeObj(writer, obj.Key);
				this.Serialize(writer, obj.Value);
			}
		}

		/// <summary>
		/// Keys are written as BinaryWriter length-prefixed strings, and each value is wrapped in a
		/// SerObj before it is written. This lets arbitrary objects go through the same SerObj path
		/// as Python objects.
		/// </summary>
		private void Serialize(BinaryWriter writer, Dictionary<string, object> values)
		{
			if (values == null)
			{
				writer.Write(0);
				return;
			}
			writer.Write(64);
			writer.Write(values.Count);
			foreach (KeyValuePair<string, object> obj in values)
			{
				writer.Write(obj.Key);
				SerObj.SerializeObj(writer, new SerObj(obj.Value));
			}
		}

		/// <summary>
		/// Keys are MaybeType values rather than Python objects, so they are written with
		/// SerializeValue instead of SerializeObj.
		/// </summary>
		private void Serialize<ValueT>(BinaryWriter writer, Dictionary<MaybeType, ValueT> values)
			where ValueT : PyType
		{
			if (values == null)
			{
				writer.Write(0);
				return;
			}
			writer.Write(64);
			writer.Write(values.Count);
			foreach (KeyValuePair<MaybeType, ValueT> obj in values)
			{
				// SerializeValue takes its argument by 'in', which needs a variable. That is why
				// the key is first copied into a local.
				BinaryWriter binaryWriter = writer;
				MaybeType key = obj.Key;
				SerObj.SerializeValue<MaybeType>(binaryWriter, in key);
				SerObj.SerializeObj(writer, obj.Value);
			}
		}

		/// <summary>
		/// The mirror of the ManagedType dictionary writer. It reads the marker, then the count,
		/// then pairs, and builds the dictionary with PythonReferenceComparer.Instance as the key
		/// comparer.
		/// </summary>
		private Dictionary<PyObject, ValueT> DeserializeDictPyObjValue<ValueT>(BinaryReader reader)
			where ValueT : ManagedType
		{
			SerTypeId type = (SerTypeId)reader.ReadInt32();
			switch (type)
			{
				case SerTypeId.Null:
					return null;
				case SerTypeId.PythonNetNotNull:
				{
					// The count doubles as the initial capacity. A negative count makes the
					// Dictionary constructor throw, and a repeated key makes Add throw.
					int num1 = reader.ReadInt32();
					Dictionary<PyObject, ValueT> keyValues = new Dictionary<PyObject, ValueT>(num1, PythonReferenceComparer.Instance);
					for (int i = 0; i < num1; i++)
					{
						// A null key is rejected here, but the value read next goes straight into
						// the dictionary without a null check.
						PyObject pyObject = SerObj.DeserializePyObject(reader, SerTypeId.Null);
						if (pyObject == null)
						{
							throw new SerializationException(ad.bjx(1461157663));
						}
						ValueT item;
						SerObj.DeserializeManagedType<ValueT>(reader, out item);
						keyValues.Add(pyObject, item);
					}
					return keyValues;
				}
				default:
					throw new SerializationException(ad.bjx(1461157663));
			}
		}

		private Dictionary<PyString, PyObject> DeserializeDictPyStrPyObj(BinaryReader reader)
		{
			SerTypeId serTypeId = (SerTypeId)reader.ReadInt32();
			switch (serTypeId)
			{
				case SerTypeId.Null:
					return null;
				case SerTypeId.PythonNetNotNull:
				{
					int num1 = reader.ReadInt32();
					Dictionary<PyString, PyObject> keyValues = new Dictionary<PyString, PyObject>(num1);
					for (int i = 0; i < num1; i++)
					{
						PyString pyString;
						SerObj.DeserializePyObject<PyString>(reader, out pyString);
						if (pyString == null)
						{
							throw new SerializationException(ad.bjx(1461157663));
						}
						// Unlike the key, the value is not checked, so a null PyObject value is
						// stored as it is.
						PyObject pyObject = SerObj.DeserializePyObject(reader, SerTypeId.Null);
						keyValues.Add(pyString, pyObject);
					}
					return keyValues;
				}
				default:
					throw new SerializationException(ad.bjx(1461157663));
			}
		}

		private Dictionary<ReflectedClrType, Dictionary<string, object>> DeserializeDictReflectedClrTypeDictStringObj(BinaryReader reader)
		{
			SerTypeId serTypeId = (SerTypeId)reader.ReadInt32();
			switch (serTypeId)
			{
				case SerTypeId.Null:
					return null;
				case SerTypeId.PythonNetNotNull:
				{
					int num1 = reader.ReadInt32();
					// This dictionary and the string-keyed ones use the default key comparer,
					// unlike the PyObject-keyed dictionaries, which use PythonReferenceComparer.
					Dictionary<ReflectedClrType, Dictionary<string, object>> keyValues = new Dictionary<ReflectedClrType, Dictionary<string, object>>(num1);
					for (int i = 0; i < num1; i++)
					{
						ReflectedClrType reflectedClrType;
						SerObj.DeserializePyObject<ReflectedClrType>(reader, out reflectedClrType);
						if (reflectedClrType == null)
						{
							throw new SerializationException(ad.bjx(1461157663));
						}
						// The nested value dictionary has its own null marker, so a null inner
						// dictionary round-trips as null instead of raising an error.
						Dictionary<string, object> strings = this.DeserializeDictStringObj(reader);
						keyValues.Add(reflectedClrType, strings);
					}
					return keyValues;
				}
				default:
					throw new SerializationException(ad.bjx(1461157663));
			}
		}

		private Dictionary<PyObject, Dictionary<string, object>> DeserializeDictPyObjDictStringObj(BinaryReader reader)
		{
			SerTypeId serTypeId = (SerTypeId)reader.ReadInt32();
			switch (serTypeId)
			{
				case SerTypeId.Null:
					return null;
				case SerTypeId.PythonNetNotNull:
				{
					int num1 = reader.ReadInt32();
					Dictionary<PyObject, Dictionary<string, object>> keyValues = new Dictionary<PyObject, Dictionary<string, object>>(num1, PythonReferenceComparer.Instance);
					for (int i = 0; i < num1; i++)
					{
						PyObject pyObject = SerObj.DeserializePyObject(reader, SerTypeId.Null);
						if (pyObject == null)
						{
							throw new SerializationException(ad.bjx(1461157663));
						}
						Dictionary<string, object> strings = this.DeserializeDictStringObj(reader);
						keyValues.Add(pyObject, strings);
					}
					return keyValues;
				}
				default:
					throw new SerializationException(ad.bjx(1461157663));
			}
		}

		private Dictionary<string, object> DeserializeDictStringObj(BinaryReader reader)
		{
			SerTypeId serTypeId = (SerTypeId)reader.ReadInt32();
			switch (serTypeId)
			{
				case SerTypeId.Null:
					return null;
				case SerTypeId.PythonNetNotNull:
				{
					int num1 = reader.ReadInt32();
					Dictionary<string, object> strs = new Dictionary<string, object>(num1);
					for (int i = 0; i < num1; i++)
					{
						string str = reader.ReadString();
						// Only the object held by the returned SerObj is kept, which undoes the
						// SerObj wrapping that the writer added.
						object obj = SerObj.Deserialize(reader).Obj;
						strs.Add(str, obj);
					}
					return strs;
				}
				default:
					throw new SerializationException(ad.bjx(1461157663));
			}
		}

		private Dictionary<MaybeType, ValueT> DeserializeDictMaybeTypeValue<ValueT>(BinaryReader reader)
			where ValueT : PyType
		{
			SerTypeId type = (SerTypeId)reader.ReadInt32();
			switch (type)
			{
				case SerTypeId.Null:
					return null;
				case SerTypeId.PythonNetNotNull:
				{
					int num1 = reader.ReadInt32();
					Dictionary<MaybeType, ValueT> keyValues = new Dictionary<MaybeType, ValueT>(num1);
					for (int i = 0; i < num1; i++)
					{
						// The key is read through a SerInfo over the same reader. GetToEnd is
						// called before the value is read, so the value's read starts after the
						// key's record.
						SerInfo serInfo = new SerInfo(reader);
						MaybeType maybeType = new MaybeType(serInfo, 0);
						serInfo.GetToEnd();
						ValueT item;
						SerObj.DeserializePyObject<ValueT>(reader, out item);
						keyValues.Add(maybeType, item);
					}
					return keyValues;
				}
				default:
					throw new SerializationException(ad.bjx(1461157663));
			}
		}
	}
}
