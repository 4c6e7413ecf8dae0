using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;

namespace WebAlvetor.ABCpdf11.Internal.BinaryFilter
{
    /// <summary>
    /// Applies several filter results to one input in a single pass.
    /// </summary>
    internal static class Writer
    {
        /// <summary>Writes the bytes to the writer, passing them through the list of filters in order</summary>
        /// <param name="w">The stream to write too</param>
        /// <param name="bytes">The input byes</param>
        /// <param name="filters">The filters to pass the input through</param>
        /// <param name="encoding">The encoding to use while parsing the input</param>
        public static void WriteWithFilters(BinaryWriter w, byte[] bytes, IEnumerable<IBinaryFilter> filters, Encoding encoding)
        {
            // Store the results as we have to return them in byte order and isolated ranges

            var results = new List<FilterResult>();

            foreach (var filter in filters)
            {
                // Every filter sees the original bytes, not earlier output, so all offsets refer
                // to the input.
                FilterResult fr = filter.Filter(bytes, encoding);
                if (fr != null)
                    results.Add(fr);
            }

            // No result we just write out the input
            if (results.Count <= 0)
            {
                w.Write(bytes);
                return;
            }

            // Sort our result
            results.Sort();

            // Keep track of where we are in the input
            int start = 0;

            // Apply the filter changes one by one
            // Mini merge sort without the temp list of results
            foreach (var filterResult in results)
            {
                // Copies the bytes between the previous End and this Start; if this Start is
                // behind the current position nothing is copied.
                if (start < filterResult.Start && start < bytes.Length)
                    w.Write(bytes, start, filterResult.Start - start);
                if (filterResult.Replacement != null)
                    w.Write(filterResult.Replacement);
                // Skip the replaced range, because End is exclusive and copying resumes there.
                start = filterResult.End;
            }
            // End of the file copy the rest of the bytes
            if (start < bytes.Length)
                w.Write(bytes, start, bytes.Length - start);
        }
    }
}
