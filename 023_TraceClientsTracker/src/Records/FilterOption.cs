using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using LandaRen.Core.Configuration.Interfaces;

namespace Trace.Clients.Tracker.Records
{
    [Serializable]
    public class FilterOption
    {
        private readonly List<FilterOptionItem> filterItems = new List<FilterOptionItem>();
        private Collection<FilterOptionItem> _filterCollection;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is inclusive.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is inclusive; otherwise, <c>false</c>.
        /// </value>
        public bool IsInclusive { get; set; }

        /// <summary>
        /// Gets the filter count.
        /// </summary>
        public int FilterCount
        {
            get { return filterItems.Count; }
        }

        /// <summary>
        /// Gets the <see cref="Trace.Clients.Tracker.Records.FilterOptionItem"/> at the specified index.
        /// </summary>
        public FilterOptionItem this[int index]
        {
            // Indexes outside 0 to FilterCount-1 throw ArgumentOutOfRangeException from the list.
            get { return filterItems[index]; }
        }

        /// <summary>
        /// Gets a collection of FilterOptions which can be bound to a SystemNet Grid control.
        /// </summary>
        public Collection<FilterOptionItem> FilterCollection
        {
            get
            {
                if (_filterCollection == null)
                {
                    // Collection<T> wraps filterItems rather than copying it. Adding or removing
                    // through FilterCollection changes FilterCount, the indexer and the
                    // descriptions.
                    _filterCollection = new Collection<FilterOptionItem>(filterItems);
                }
                return _filterCollection;
            }            
        }        

        /// <summary>
        /// Gets a value indicating whether this instance is filtered.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is filtered; otherwise, <c>false</c>.
        /// </value>
        public bool IsFiltered
        {
            get { return filterItems.Count != 0; }
        }

        /// <summary>
        /// Gets the filter description.
        /// </summary>
        public string GetFilterDescription(string connectionString, ITrackerConfiguration config)
        {
            // The capacity is a rough 50 characters per item, which is 0 for an empty list. The
            // builder grows past it as needed.
            var sb = new System.Text.StringBuilder(filterItems.Count * 50);

            for (var i = 0; i < filterItems.Count; i++)
            {
                if (i > 0)
                {
                    // IsInclusive picks the joiner. For items A, B, C with IsInclusive false the
                    // result is "A or B or C". An empty list gives an empty string.
                    sb.Append(IsInclusive ? " and " : " or ");
                }

                sb.Append(filterItems[i].GetFilterDescription(connectionString, config));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the filter description html.
        /// </summary>
        public string GetFilterDescriptionHtml(string connectionString, ITrackerConfiguration config)
        {
            // The estimate is 60 per item here to allow for the added tags.
            var sb = new System.Text.StringBuilder(filterItems.Count * 60);

            for (var i = 0; i < filterItems.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(IsInclusive ? " <em>and</em> " : " <em>or</em> ");
                }

                sb.Append(filterItems[i].GetFilterDescriptionHtml(connectionString, config));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Clears the filters.
        /// </summary>
        public void ClearFilters()
        {
            filterItems.Clear();
            _filterCollection = null;
        }

        /// <summary>
        /// Adds the filter.
        /// </summary>
        public void AddFilter(FilterOptionItem item)
        {
            filterItems.Add(item);
            // The wrapper is dropped so the next FilterCollection read builds a fresh one over the
            // same list.
            _filterCollection = null;
        }
    }
}
