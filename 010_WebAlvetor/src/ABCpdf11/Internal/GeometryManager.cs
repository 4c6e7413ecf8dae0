using System;
using System.Collections.Generic;
using System.Linq;
using WebAlvetor.ABCpdf11.Exporters;
using WebAlvetor.ABCpdf11.Internal;

namespace WebAlvetor.ABCpdf11.Internal
{
    /// <summary>
    /// Container class for mesh data. This class is constructed during unpackaging, based on marshaling
    /// the mesh structure marshaled from the native memory pool.
    /// </summary>
    internal class GeometryManager
    {
        private List<GeometryBase> mObjects;

        public GeometryManager()
        {
            mObjects = new List<GeometryBase>();
        }

        /// <summary>
        /// Returns the position of the new object, which is the index later passed to GetObject;
        /// indices are never reused since nothing is removed.
        /// </summary>
        public int AddObject(GeometryBase geoObject)
        {
            if (geoObject == null)
                throw new GraphicsException("GeometryManager.AddObject() with invalid geometry object");

            int returnIndex = mObjects.Count;
            mObjects.Add(geoObject);
            return returnIndex;
        }

        public int NumObjects
        {
            get { return mObjects.Count; }
        }

        public GeometryBase GetObject(int idx)
        {
            // Out-of-range indices throw GraphicsException instead of ArgumentOutOfRangeException.
            if (idx < 0 || idx >= mObjects.Count)
                throw new GraphicsException("GeometryManager.GetObject() with invalid object index");
            return mObjects[idx];
        }
    } 
}
