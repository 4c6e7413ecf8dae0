/*
 * Holds a value and an optional formatter before they become a SerObj, and decides which values
 * may be stored. ObjIsSerializable accepts null, strings, the primitive numeric types, Boolean,
 * Char, enums, ISer, ManagedType, exceptions, ExceptionDispatchInfo and NewReference. Arrays are
 * accepted when ItemIsSerializable passes their element type, which it checks recursively for
 * nested arrays. TryToSerObj stores only the value and leaves the formatter null.
 */
using System;
using System.Runtime.Serialization;
using Runtime = WebAlvetor.PythonNet.Runtime;

namespace WebAlvetor.ABCpdf14.Internal.Python {
    internal struct NullableSerObj {
        public Object Obj;
        public SerObjFormatter Formatter;

        public NullableSerObj(Object obj) {
            Formatter = null;
            this.Obj = obj;
        }
        /// <summary>
        /// This overload always throws, so an argument whose compile-time type is
        /// IPythonDerivedType cannot be wrapped; the same object passed as object goes to the other
        /// constructor.
        /// </summary>
        public NullableSerObj(Runtime.IPythonDerivedType obj) {
            throw new SerializationException(ad.bjx(1461157383));
        }
        public static bool TryToSerObj(object obj, out NullableSerObj serObj) {
            // The output is reset first, so on failure its Obj and Formatter are both null.
            serObj = new NullableSerObj();
            if(!ObjIsSerializable(obj))
                return false;

            serObj.Obj = obj;
            return true;
        }

        internal static bool ObjIsSerializable(object obj) {
            if(!((obj is Runtime.NewReference) || //Used for pyobj marshalling
                (obj is String) ||
                (obj is Int32) ||
                (obj is Boolean) ||
                (obj is Byte) ||
                (obj is Char) ||
                (obj is Int16) ||
                (obj is Int64) ||
                (obj is Single) ||
                (obj is Double) ||
                (obj is SByte) ||
                (obj is UInt16) ||
                (obj is UInt32) ||
                (obj is UInt64) ||
                (obj is Enum) ||
                (obj == null) ||
                (obj is ISer) ||
                (obj is Runtime.ManagedType) ||
                (obj is Exception) ||
                (obj is ExceptionDispatchInfo))) {
                // Arrays are checked by element type: int[] passes, decimal[] and object[] fail,
                // and int[][] passes through the recursive element check.
                if(obj is Array) {
                    Type type = obj.GetType();
                    if(!type.IsArray || !ItemIsSerializable(type.GetElementType()))
                        return false;
                } else
                    return false;
            }
            return true;
        }

        private static Boolean ItemIsSerializable(Type item) {
            // GetTypeCode returns an enum's underlying type code, so enum element types pass
            // through the integer cases.
            switch(Type.GetTypeCode(item)) {
                // These type codes are rejected.
                case TypeCode.Empty:
                case TypeCode.DBNull:
                case TypeCode.DateTime:
                case TypeCode.Decimal:
                    break;
                case TypeCode.Object:
                    // ISer is accepted only for reference types, so a struct implementing ISer is
                    // rejected. IsSubclassOf matches types derived from ManagedType or Exception.
                    if(!((!item.IsValueType && typeof(ISer).IsAssignableFrom(item)) ||
                        (item.IsSubclassOf(typeof(Runtime.ManagedType))) ||
                        (item.IsSubclassOf(typeof(Exception))) ||
                        (item == typeof(ExceptionDispatchInfo)) ||
                        (item == typeof(Runtime.NewReference)) ||
                        (item.IsArray && ItemIsSerializable(item.GetElementType())))) {
                        break;
                    }
                    return true;
                case TypeCode.Boolean:
                case TypeCode.Char:
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.String:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Copies both fields into a new SerObj.
        /// </summary>
        public SerObj ToSerObj() {
            return new SerObj() { Obj = this.Obj, Formatter = this.Formatter };
        }
    }
}
