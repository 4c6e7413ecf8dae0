using System;
using System.Linq;
using System.Text;
using WebAlvetor.ABCpdf11.Internal;

namespace WebAlvetor.ABCpdf11.Internal
{
    /// <summary>
    /// Abstract base class that automatically generates an MD5 checksum value
    /// for objects that support the ToString() method. ToString() should
    /// uniquely identify the object.
    /// </summary>
    internal abstract class HashableObject
    {
        /// <summary>
        /// Create the Hash member by passing a string to Identifier. The Identifier method encodes the
        /// string to a byte array using ASCII, generates an MD5 hash of the byte array, then updates
        /// the Hash member with a string version of that hash.
        /// </summary>
        protected virtual void CreateHash()
        {
            // Subclasses relying on this overload must make ToString distinct per object, since
            // equal strings give equal hashes.
            CreateHash(ToString());
        }

        /// <summary>
        /// Identifier method encodes the passed string (identifier) to a byte array using ASCII, generates
        /// an MD5 hash of the byte array, then sets the string version of that hash on Hash.
        /// </summary>
        protected void CreateHash(string identifier)
        {
            mHash = MakeHash(identifier);
        }

        /// <summary>
        /// Services request for hash. Generates an MD5 hash of the passed byte array and sets the string version of that
        /// hash on Hash.
        /// </summary>
        protected void CreateHash(byte[] data)
        {
            mHash = MakeHash(data);
        }

        /// <summary>
        /// The MakeHash method encodes the string identifier to a byte array using ASCII, then calls
        /// the overload to make the hash.
        /// </summary>
        protected string MakeHash(string identifier)
        {
            // ASCII turns every non-ASCII character into the same replacement byte, so strings
            // differing only in such characters hash alike.
            byte[] dataBytes = System.Text.Encoding.ASCII.GetBytes(identifier);

            byte[] hash = HashUtils.HashMD5(dataBytes);
            return ConvertToString(hash);
        }

        /// <summary>
        /// The MakeHash method calls the MD5 method in HashUtil and then calls ConvertToString overload that
        /// formats the string version of the hash and returns it.
        /// </summary>
        protected string MakeHash(byte[] data)
        {
            byte[] hash = HashUtils.HashMD5(data);
            return ConvertToString(hash);
        }

        /// <summary>
        /// Each byte becomes its hex form, so a 16-byte MD5 digest normally gives a 32-character
        /// string with no spaces.
        /// </summary>
        protected string ConvertToString(byte[] hash)
        {
            // The capacity is only a starting size; the builder grows as hex text is appended.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(hash.Length);
                        
            foreach (byte hashByte in hash)
            {
                sb.Append(TextUtils.MakeStringHex(hashByte));
            }
        
            return sb.ToString();
        }

        //
        // Hash property represents the identifying string for any subclass of the abstract class.
        //
        public virtual string Hash 
        { 
            get{ return mHash; }
            protected set { 
                // Spaces are forbidden because composite hashes are built and split on spaces; a
                // null value throws NullReferenceException here.
                if (value.Contains(" "))
                    throw new ArgumentException("Hash may not contain spaces."); 
                mHash = value; 
            } 
        }

        /// <summary>
        /// Stays null until one of the CreateHash overloads or the setter runs.
        /// </summary>
        private string mHash = null; // Hash string
    }
}
