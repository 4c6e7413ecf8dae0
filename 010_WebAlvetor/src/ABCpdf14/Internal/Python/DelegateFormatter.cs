/*
 * Writes a Python callable bound to a managed delegate type to a binary stream and reads it back.
 * SerializeSerObj writes the Delegate type tag, then the delegate object, then the callable.
 * DeserializeNoType reads the same two items without the tag and rebuilds the delegate through
 * PythonEngine.DelegateManager, using the delegate's type and the callable.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Python {
    internal sealed class DelegateFormatter : SerObjFormatter {
        public DelegateObject DelgObj;
        public PyObject Callable;

        public DelegateFormatter(DelegateObject delgObj, PyObject callable) {
            DelgObj = delgObj;
            Callable = callable;
        }

        public override void SerializeSerObj(BinaryWriter writer) {
            writer.Write(((int)SerType.Delegate));
            SerObj.SerializeObj(writer, (ManagedType)DelgObj);
            SerObj.SerializeObj(writer, (ISer)Callable);
        }

        public static SerObj DeserializeNoType(BinaryReader reader) {
            DelegateObject delgObj;
            PyObject callable = null;
            SerObj.DeserializeManagedType(reader, out delgObj);
            // The callable is read only when a delegate object was found; otherwise it stays null
            // and the check below throws.
            if(delgObj != null) {
                SerObj.DeserializePyObject(reader, out callable);
            }

            if((object)callable == null)
                throw new SerializationException(ad.bjx(1461157663));

            return new SerObj(PythonEngine.DelegateManager.GetDelegate(delgObj.type.Value, callable), new DelegateFormatter(delgObj, callable));
        }
    }
}
