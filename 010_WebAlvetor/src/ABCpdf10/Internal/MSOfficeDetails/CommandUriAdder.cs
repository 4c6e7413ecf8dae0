/*
 * Chooses the span of a document range that should carry a command hyperlink, then adds that link.
 * ToAddAsHyperlink stores its choices in the struct's fields: the chosen range, an optional
 * existing address and helper COM objects. It returns the CommandUri to use, which is either a new
 * one from CUris or an existing one that does not yet hold content of the given type. AddHyperlink
 * reads those fields, so it must run on the same struct value afterwards, and Close then disposes
 * the helper objects. Candidate spans are rejected if they overlap AvoidRanges, are not simply
 * styled or hold too many existing links, and FindSubrangeWithHyperlinks narrows them by binary
 * search.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.Helper;

namespace WebAlvetor.ABCpdf10.Internal.MSOfficeDetails
{
	internal struct CommandUriAdder
	{
		public CommandUriCollection CUris;
		/// <summary>
		/// A candidate span that overlaps any of these ranges is rejected, or skipped past when it
		/// starts inside one.
		/// </summary>
		public AvoidRangesT AvoidRanges;
		private DispatcherObject _range;
		private DispatcherObject _subRange;
		private DispatcherObject _originalLinks;
		/// <summary>
		/// Address of a single existing link found in the range; AddHyperlink passes it to
		/// CommandUri.SetUri.
		/// </summary>
		private string _uri;
		private DispatcherObject _font;

		/// <summary>
		/// Sorts the avoid ranges by Start on first use, which the forward-moving hint in
		/// GetFormFieldEnd relies on.
		/// </summary>
		public sealed class AvoidRangesT
		{
			public List<DispatcherObject> Ranges;

			public AvoidRangesT()
			{
				Ranges = new List<DispatcherObject>();
			}

			
			/// <summary>
			/// Sorting happens at most once, so Ranges must be complete before the first lookup.
			/// </summary>
			private bool _sorted = false;
			public void SortWithStart()
			{
				if (_sorted)
				{
					return;
				}
				_sorted = true;
				if (Ranges.Count <= 1)
				{
					return;
				}
				Ranges.Sort(CompareStart);
			}

			/// <summary>
			/// Orders null entries first, then ascending by the Start property.
			/// </summary>
			private static int CompareStart(DispatcherObject v0, DispatcherObject v1)
			{
				if (v0 == null)
				{
					return v1 == null ? 0 : -1;
				}
				if (v1 == null)
				{
					return 1;
				}
				int start0 = (int)v0.GetPropValue("Start");
				int start1 = (int)v1.GetPropValue("Start");
				return start0 < start1 ? -1 : (start0 > start1 ? 1 : 0);
			}
		}

		/// <summary>
		/// Only objects this struct obtained itself are disposed; _range is left alone because it
		/// is either the caller's range or the same object as _subRange.
		/// </summary>
		public void Close()
		{
			if (_subRange != null)
			{
				_subRange.Dispose();
				_subRange = null;
			}
			if (_originalLinks != null)
			{
				_originalLinks.Dispose();
				_originalLinks = null;
			}
			if (_font != null)
			{
				_font.Dispose();
				_font = null;
			}
		}

		/// <summary>
		/// Needs a prior ToAddAsHyperlink call on this same struct value that produced curi,
		/// because _range and _uri come from it.
		/// </summary>
		public void AddHyperlink(DispatcherObject hyperlinks, CommandUri curi)
		{
			if (this._uri != null)
			{
				curi.SetUri(this._uri);
			}

			// keep the underline and color the text had before the link was added
			object a = _range.GetPropValue("Underline");
			_font = _range.GetProp("Font");
			object c = _font.GetPropValue("Color");
			hyperlinks.Call("Add", new object[] { _range.Value, curi.ToString() });
			_range.SetProp("Underline", a);
			_font.SetProp("Color", c);
		}

		/// <summary>
		/// Returns null when no visible text remains or no usable span is found. With maximizeRange
		/// the whole range may keep one existing link whose address is reused; otherwise the span
		/// must hold no links and is capped at maxWideDistance characters, and a non-positive
		/// maxWideDistance forces the subrange search.
		/// </summary>
		public CommandUri ToAddAsHyperlink(DispatcherObject range, bool maximizeRange, int maxWideDistance, CommandUri.ContentType contentType)
		{
			object[] rangeArgs = null;

			this._range = range;
			this._subRange = null;
			this._originalLinks = null;
			this._uri = null;

			// Set once a prefix has already been trimmed to its visible text, so the trimming step
			// near the end is skipped.
			bool leadingBadChars = false;
			int leadingChars = 0;
			int trailingChars = 0;
			// Number of existing links in the current candidate; int.MaxValue marks the candidate
			// as unusable and forces a subrange search.
			int caps = 0;

			int start = (int)_range.GetPropValue("Start");
			int end = (int)_range.GetPropValue("End");
			int formFieldHint = 0;

			// Only the first maxWideDistance characters are tried here: for Start 100, End 500 and
			// a limit of 50, the prefix is 100 to 150.
			if (!maximizeRange && maxWideDistance > 0 && maxWideDistance < int.MaxValue && end - start > maxWideDistance)
			{
				// Link ranges are typically much shorter than the whole range
				_subRange = _range.GetProp("Duplicate");
				rangeArgs = new object[2] { start, start + maxWideDistance };
				_subRange.Call("SetRange", rangeArgs);

				_originalLinks = _subRange.GetProp("Hyperlinks");
				caps = _originalLinks.Count;
				// maximizeRange is false in this branch, so the prefix is used only when it holds
				// no links.
				if (caps <= (maximizeRange ? 1 : 0))
				{
					if (TextContainsVisibleChars(_subRange, ref leadingChars, ref trailingChars))
					{
						leadingBadChars = true;

						int visibleStart = start;
						int visibleEnd = start + maxWideDistance;
						if (leadingChars > 0 || trailingChars > 0)
						{
							if (leadingChars > 0)
							{
								rangeArgs[0] = visibleStart = start + leadingChars;
							}
							if (trailingChars > 0)
							{
								rangeArgs[1] = visibleEnd = start + maxWideDistance - trailingChars;
							}

							_subRange.Call("SetRange", rangeArgs);
						}

						// A prefix that touches an avoid range or is not simply styled is dropped,
						// and the search below takes over.
						if (GetFormFieldEnd(AvoidRanges, ref formFieldHint, visibleStart, visibleEnd) >= 0 || !TextStyleIsSimple(contentType, _subRange))
						{
							leadingBadChars = false;
							caps = int.MaxValue;
						}
						_range = _subRange;
					}
				}
				// If the prefix was not adopted, the full range is checked; when it passes, the
				// duplicate is widened back to start..end and the prefix's link list is dropped so
				// that links are counted again over the whole range.
				if (!object.ReferenceEquals(_range, _subRange))
				{
					if (GetFormFieldEnd(AvoidRanges, ref formFieldHint, start, end) >= 0 || !TextStyleIsSimple(contentType, _range))
					{
						caps = int.MaxValue;
					}
					else
					{
						rangeArgs[1] = end;
						_subRange.Call("SetRange", rangeArgs);
						_originalLinks.Dispose();
						_originalLinks = null;
					}
				}

				rangeArgs = null;
			}
			else
			{
				// Short ranges, and any range when maximizing, are checked whole here.
				if (maxWideDistance <= 0 || GetFormFieldEnd(AvoidRanges, ref formFieldHint, start, end) >= 0 || !TextStyleIsSimple(contentType, _range))
				{
					caps = int.MaxValue;
				}
			}

			// Counts the links of the chosen range unless a count is already known.
			if (caps <= 0 && _originalLinks == null)
			{
				_originalLinks = _range.GetProp("Hyperlinks");
				caps = _originalLinks.Count;
			}

			bool foundSubUriContent = false;
			// A single existing link lends its address to _uri, but if it is already a command URI
			// the range goes to the subrange search instead.
			if (maximizeRange && caps == 1)
			{
				// Get the URI of the single link
				using (DispatcherObject p = _originalLinks.GetItemCall(1))
				{
					_uri = GetFullAddress(p);
				}

				// If we find an existing cmd uri, then we need to avoid using it
				if (CommandUri.IsCommandUri(_uri))
				{
					_uri = null;
					foundSubUriContent = true;
					caps = int.MaxValue;
				}
			}

			CommandUri replacableCmdUri = null;

			// Too many links or a rejected candidate starts a search for a smaller span; a range
			// whose End is not above Start skips it.
			if (caps > (maximizeRange ? 1 : 0) && end > start)
			{
				int caughtStart = start;
				int caughtEnd = end;

				if (_subRange == null)
				{
					_subRange = _range.GetProp("Duplicate");
				}

				// The first pass looks for a span with no links and records in caughtStart and
				// caughtEnd a hint region of rejected single characters.
				if (!maximizeRange || foundSubUriContent)
				{
					rangeArgs = FindSubrangeWithHyperlinks(_subRange, ref start, end, maxWideDistance, !maximizeRange, 0, 1, out caughtStart, out caughtEnd, null, CUris, AvoidRanges, formFieldHint, contentType, out replacableCmdUri);
					replacableCmdUri = null;
				}

				// If the first pass failed, or the hint region lies before its result, a second
				// pass looks in the hint region for a span with one link and reads its address
				// into uriList; when a result exists, that search stops at the result's start.
				if (rangeArgs == null || caughtStart < start)
				{
					if (rangeArgs != null)
					{
						caughtEnd = start;
					}
					else if (caughtStart >= caughtEnd)
					{
						// No hint region was recorded, so nothing can be linked.
						return null;
					}

					object[] previousRangeArgs = rangeArgs;
					int hintStart, hintEnd;
					string[] uriList = new string[1];
					rangeArgs = FindSubrangeWithHyperlinks(_subRange, ref caughtStart, caughtEnd, maxWideDistance, !maximizeRange, 1, -1, out hintStart, out hintEnd, uriList, CUris, AvoidRanges, formFieldHint, contentType, out replacableCmdUri);
					// The second pass moved _subRange, so the first pass's span is set again
					// before falling back to it.
					if (rangeArgs == null)
					{
						if (previousRangeArgs == null)
						{
							return null;
						}
						rangeArgs = previousRangeArgs;
						_subRange.Call("SetRange", rangeArgs);
					}
					// This stays null after a fallback or when the found link held a command URI
					// that will not be reused.
					this._uri = uriList[0];
				}

				if (rangeArgs != null)
				{
					_range = _subRange;
					leadingBadChars = false;
				}
			}

			// Trimming happens here only if no earlier step has already narrowed the range.
			if (!leadingBadChars && rangeArgs == null)
			{
				if (!TextContainsVisibleChars(_range, ref leadingChars, ref trailingChars))
				{
					// Ignore links with no visible content
					return null;
				}
				if (leadingChars > 0 || trailingChars > 0)
				{
					if (_subRange == null)
					{
						_subRange = _range.GetProp("Duplicate");
					}

					// Start and End are read again because _range may now be a narrowed subrange.
					start = (int)_range.GetPropValue("Start");
					end = (int)_range.GetPropValue("End");

					rangeArgs = new object[] { start + leadingChars, end - trailingChars };
					_subRange.Call("SetRange", rangeArgs);
					_range = _subRange;
				}
			}


			// A reusable command URI already carries its address, so _uri is cleared to keep
			// AddHyperlink from overwriting it.
			if (replacableCmdUri == null)
			{
				return CUris.Add();
			}

			_uri = null;
			return replacableCmdUri;
		}

		/// <summary>
		/// Scans from start towards end for the first span beginning at ptr that overlaps no avoid
		/// range, is simply styled, holds at most maxLinkCount links (exactly that many when
		/// strictLinkCount is set) and has visible text. On success, range is left on the trimmed
		/// span, start moves to its beginning and the returned pair holds its bounds; otherwise the
		/// result is null. The first failing one-character window with an allowed hint count sets
		/// outHintStart, later ones move outHintEnd, and a negative hintLinkCount records none.
		/// </summary>
		private static object[] FindSubrangeWithHyperlinks(DispatcherObject range, ref int start, int end, int maxWideDistance, bool strictLinkCount, int maxLinkCount, int hintLinkCount, out int outHintStart, out int outHintEnd, string[] outUriList, CommandUriCollection curis, AvoidRangesT avoidRanges, int formFieldHint, CommandUri.ContentType contentType, out CommandUri outCUri)
		{
			outHintStart = end;
			outHintEnd = end;
			outCUri = null;

			object[] rangeArgs = new object[2];

			int ptr = start;
			while (ptr < end)
			{
				DispatcherObject links = null;
				
				int bestLinkCount = 0;

				int bestUpperLinkCount = 0;

				// For start 0, end 1000 and maxWideDistance 100, the window at ptr 0 may grow to
				// 100, but from ptr 100 on each window is a single character.
				int maxUpper = end - start <= maxWideDistance ? end : Math.Max(ptr + 1, start + maxWideDistance);

				int bestUpper = ptr + 1;

				// Binary search on the window's upper end: bestUpper is the largest end proven
				// acceptable, and high is the end being tried.
				int high = bestUpper;
				
				rangeArgs[0] = ptr;

				int formFieldEnd;
				int gotLinks;
				bool insideFormField = false;
				
				while (true)
				{
					rangeArgs[1] = high;
					range.Call("SetRange", rangeArgs);

					formFieldEnd = GetFormFieldEnd(avoidRanges, ref formFieldHint, ptr, high);

					bool simpleStyle = formFieldEnd < 0 && TextStyleIsSimple(contentType, range);

					gotLinks = 0;
					if (formFieldEnd < 0 && simpleStyle)
					{
						DispatcherObject hl = range.GetProp("Hyperlinks");
						gotLinks = hl.Count;
						// The largest acceptable link collection is kept so its addresses can be
						// read after the search; all others are disposed at once.
						if (gotLinks <= maxLinkCount && gotLinks > bestLinkCount)
						{
							bestLinkCount = gotLinks;
							links = hl;
						}
						else
						{
							hl.Dispose();
						}
					}

					if (formFieldEnd < 0)
					{
						if (simpleStyle && gotLinks <= maxLinkCount)
						{
							if (!strictLinkCount || gotLinks == maxLinkCount)
							{
								bestUpperLinkCount = gotLinks;
								bestUpper = high;

								// After a one-character success the full cap is tried next,
								// otherwise the midpoint towards it.
								if (high >= maxUpper)
								{
									break;
								}
								if (high <= ptr + 1)
									high = maxUpper;
								else
								{
									if (high + 1 >= maxUpper)
									{
										break;
									}
									else
									{
										high = (high + maxUpper) / 2;
									}
								}
								continue;
							}
						}
					}

					// A failing one-character window cannot shrink any further: inside an avoid
					// range the scan jumps to that range's End, otherwise the character may become
					// the hint region.
					if (high <= ptr + 1)
					{
						if (formFieldEnd >= 0)
						{
							if (formFieldEnd > 0 && bestUpper < formFieldEnd)
							{
								bestUpper = Math.Min(end, formFieldEnd);
							}
							insideFormField = true;
							break;
						}
						if (gotLinks > hintLinkCount || strictLinkCount && gotLinks != hintLinkCount)
						{
							break;
						}

						outHintEnd = ptr + 1;
						if (outHintStart < end)
						{
							break;
						}
						outHintStart = ptr;
						break;
					}

					// The search has converged, so the window is reset to the last acceptable end.
					if (high <= bestUpper + 1)
					{
						rangeArgs[1] = bestUpper;
						range.Call("SetRange", rangeArgs);
						gotLinks = bestUpperLinkCount;
						break;
					}

					high = (high + bestUpper) / 2;
				}

				int leadingChars = 0;
				int trailingChars = 0;

				// The settled window is accepted only if it still meets the link rule and contains
				// visible text.
				if (!insideFormField && gotLinks <= maxLinkCount)
				{
					if (!strictLinkCount || gotLinks == maxLinkCount)
					{
						if (TextContainsVisibleChars(range, ref leadingChars, ref trailingChars))
						{
							int i = bestLinkCount;
							if (outUriList != null)
							{
								for (i = 0; i < bestLinkCount; i++)
								{
									using (DispatcherObject p = links.GetItemCall(i + 1))
									{
										outUriList[i] = GetFullAddress(p);
									}

									// If we find an existing cmd uri, then we need to avoid using it
									if (CommandUri.IsCommandUri(outUriList[i]))
									{
										// The first command URI found is reused unless it already
										// holds content of contentType; any other command URI
										// rejects the window and clears the collected addresses.
										bool chosen = false;
										if (outCUri == null)
										{
											chosen = true;
											int id = CommandUri.IDFromString(outUriList[i]);
											outCUri = curis[id];
											if (outCUri.ContainsContent(contentType))
											{
												// it already holds content of this type
												outCUri = null;
												chosen = false;
											}
										}
										
										if (!chosen)
										{
											// This uri won't be reused, so we don't need the uri in the list.
											Array.Clear(outUriList, 0, i + 1);
											break;
										}
									}
								}
							}
							// i reaches bestLinkCount only when no address rejected the window.
							if (i >= bestLinkCount)
							{
								if (links != null)
								{
									links.Dispose();
								}

								if (leadingChars > 0 || trailingChars > 0)
								{
									if (leadingChars > 0)
									{
										rangeArgs[0] = (int)rangeArgs[0] + leadingChars;
									}
									if (trailingChars > 0)
									{
										rangeArgs[1] = (int)rangeArgs[1] - trailingChars;
									}
									range.Call("SetRange", rangeArgs);
								}

								start = ptr;
								break;
							}
						}
					}
				}

				if (links != null)
				{
					links.Dispose();
				}

				// Moves past the widest window tried; bestUpper is at least ptr + 1, so the scan
				// always advances.
				ptr = bestUpper;
			}
			if (ptr >= end)
			{
				// failed to find a valid region, nothing to change
				return null;
			}
			return rangeArgs;
		}

		/// <summary>
		/// Gives -1 when [start, end) is empty or overlaps no non-empty avoid range. It gives the
		/// overlapped range's End when that range begins at or before start, and 0 when it begins
		/// inside the span. With an avoid range 10..20, span 12..15 gives 20, span 5..15 gives 0
		/// and span 20..30 gives -1. hint skips past ranges that end at or before start, so start
		/// must never decrease between calls sharing it.
		/// </summary>
		private static int GetFormFieldEnd(AvoidRangesT avoidRanges, ref int hint, int start, int end)
		{
			// Form fields must be uniform
			if (avoidRanges == null || start >= end)
			{
				return -1;
			}

			avoidRanges.SortWithStart();

			while (hint < avoidRanges.Ranges.Count)
			{
				DispatcherObject x = avoidRanges.Ranges[hint];
				int rangeEnd = (int) x.GetPropValue("End");
				if (rangeEnd > start)
				{
					int rangeStart = (int) x.GetPropValue("Start");
					if (rangeStart < rangeEnd)
					{
						if (rangeStart >= end)
						{
							break;
						}
						return rangeStart <= start ? rangeEnd : 0;
					}
				}
				hint++;
			}
			return -1;
		}

		/// <summary>
		/// Only Bookmark content is tested: a value of 9999999 from the range's Underline or its
		/// font's Color marks the range as not simple, and all other content types pass.
		/// </summary>
		private static bool TextStyleIsSimple(CommandUri.ContentType contentType, DispatcherObject range)
		{
			// a bit dodgy, but allows us to indentify ranges that are rich text over a form
			if (contentType == CommandUri.ContentType.Bookmark)
			{
				object res = range.GetPropValue("Underline");
				if (res is int && ((int)res) == 9999999)
				{
					return false;
				}

				using (DispatcherObject y = range.GetProp("Font"))
				{
					res = y.GetPropValue("Color");
				}
				if (res is int && ((int)res) == 9999999)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// True when the text holds a character other than space, U+3000, CR, LF or U+0007. The
		/// leading count is the index of the first space or visible character, and the trailing
		/// count covers CR, LF and U+0007 after the last other character. For "\r ab\r\n" the
		/// result is true, with leading 1 and trailing 2.
		/// </summary>
		private static bool TextContainsVisibleChars(DispatcherObject range, ref int outLeadingBadChars, ref int outTrailingBadChars)
		{
			string text = (string)range.GetPropValue("Text");

			if (text != null)
			{
				int i = 0;
				try
				{
					using (DispatcherObject chars = range.GetProp("Characters"))
					{
						i = (int)chars.GetPropValue("Count");
					}
					// When Characters reports fewer characters than Text holds, the scan skips the
					// excess at the front.
					i = i >= text.Length ? 0 : text.Length - i;
				}
				catch
				{
				}

				bool firstShown = false;

				for (; i < text.Length; i++)
				{
					char c = text[i];
					if (c == ' ' || c == '\u3000')
					{
						if (!firstShown)
						{
							firstShown = true;
							outLeadingBadChars = i;
						}
						continue;
					}
					if (c != '\r' && c != '\n' && c != '\u0007')
					{
						if (!firstShown)
						{
							outLeadingBadChars = i;
						}
						outTrailingBadChars = text.Length - 1 - i;

						int i2 = text.Length;
						while (--i2 > i)
						{
							c = text[i2];
							if (c != '\r' && c != '\n' && c != '\u0007')
							{
								outTrailingBadChars = text.Length - 1 - i2;
								break;
							}
						}

						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Joins Address and a non-empty SubAddress with '#'; the result is null when Address is
		/// null or reading either property throws.
		/// </summary>
		public static string GetFullAddress(DispatcherObject link)
		{
			try
			{
				string address = (string)link.GetPropValue("Address");
				if (address == null)
				{
					return null;
				}
				string subAddress = (string)link.GetPropValue("SubAddress");

				if (!string.IsNullOrEmpty(subAddress))
				{
					address = string.Concat(address, "#" , subAddress);
				}

				return address;
			}
			catch (Exception)
			{
			}
			return null;
		}
	}
}
