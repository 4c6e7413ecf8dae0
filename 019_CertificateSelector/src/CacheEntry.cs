/*
 * Holds a named byte payload and a persistence flag behind plain getters, and only SetData changes
 * state after construction.
 */
namespace CertificateSelector {
    internal sealed class CacheEntry : CloneableBase
    {
        private string name = "";
        private byte[] data = new byte[0];
        private bool persistent = false;

        public CacheEntry(string name, byte[] data, bool persistent)
        {
            this.name = name;
            this.data = data;
            this.persistent = persistent;
        }

        public string GetName()
        {
            return name;
        }

        public byte[] GetData()
        {
            // Returns the stored array itself, so a caller's writes to it change this entry.
            return this.data;
        }

        public bool IsPersistent()
        {
            return persistent;
        }

        public void SetData(byte[] data)
        {
            // Unlike the constructor, stores Base64Helper.Copy's result, not the array passed in.
            this.data = Base64Helper.Copy(data);
        }

        public override object Clone()
        {
            // The copy is shallow, so the clone shares the data array reference until either side
            // calls SetData.
            return MemberwiseClone();
        }
    }
}
