/*
 * Builds validation definitions for PDF/A objects and collapses duplicate validation messages. The
 * factory helpers wrap NameDef, NumberDef and the abstract array, dict and variant definitions,
 * passing PdfVerDef into each, and they set the Required and AbortIfInvalid flags in fixed
 * combinations. Init must run before GetDef or GetMessage, since both read the lookup tables it
 * fills. GetMessage tags a message with its similarity group when it starts with a known type
 * name. RemoveDuplicates then uses those tags to drop exact repeats and messages that differ only
 * in that type name.
 */
using System;
using System.Collections.Generic;
using WebAlvetor.ABCpdf11.Internal.PdfObjects;
using WebAlvetor.ABCpdf11.Internal.PdfValidation;

namespace WebAlvetor.ABCpdf11.Internal.PdfA
{
	static internal partial class PdfAObjectDefinitions
	{
		/// <summary>
		/// Pairs a dictionary key with a required reference item of the given object type, ready to
		/// go into a dictionary definition's key list.
		/// </summary>
		static KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef> MakeRequiredItemRef(string s, PdfObjectType type)
		{
			return new KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef>(s, NewRequiredItemRef(type));
		}

		static KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef> MakeRequiredItemRef(string s, PdfVer pdfVer, PdfObjectType type)
		{
			return new KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef>(s, NewRequiredItemRef(pdfVer, type));
		}

		/// <summary>
		/// Same as MakeRequiredTypeItem except that Required is left off, so a missing Type key is
		/// accepted while a present one must still equal pdfType.
		/// </summary>
		static KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef> MakeOptionalTypeItem(string pdfType)
		{
			return new KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef>("Type", NameDef.NewItemDef(PdfVerDef,
				ItemFlags.AbortIfInvalid,
				null,
				MakeNameEnum(pdfType)));
		}

		static KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef> MakeRequiredTypeItem(string pdfType)
		{
			return new KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef>("Type", NameDef.NewItemDef(PdfVerDef,
				ItemFlags.Required | ItemFlags.AbortIfInvalid,
				null,
				MakeNameEnum(pdfType)));
		}

		/// <summary>
		/// Takes several allowed Type names at once, where MakeRequiredTypeItem accepts only one.
		/// </summary>
		static WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef NewRequiredTypeItem(params KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.NameDef.EnumDef>[] enumValues)
		{
			return NameDef.NewItemDef(PdfVerDef, ItemFlags.Required | ItemFlags.AbortIfInvalid, null, enumValues);
		}

		static KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef> MakeOptionalSubtypeItem(string s, string pdfSubtype)
		{
			return new KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef>(s, NameDef.NewItemDef(PdfVerDef,
				ItemFlags.AbortIfInvalid,
				null,
				MakeNameEnum(pdfSubtype)));
		}

		static KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef> MakeRequiredSubtypeItem(string s, string pdfSubtype)
		{
			return new KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef>(s, NameDef.NewItemDef(PdfVerDef,
				ItemFlags.Required | ItemFlags.AbortIfInvalid,
				null,
				MakeNameEnum(pdfSubtype)));
		}

		/// <summary>
		/// The integer is widened to double before MakeNumberEnum, so this overload builds the same
		/// definition as the double overload below.
		/// </summary>
		static KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef> MakeRequiredSubtypeItem(string s, int pdfSubtype)
		{
			return new KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef>(s, NumberDef.NewItemDef(PdfVerDef,
				ItemFlags.Required | ItemFlags.AbortIfInvalid,
				NumberFlags.None,
				0.0,
				0.0,
				double.NaN,
				double.NaN,
				0,
				-1,
				MakeNumberEnum((double)pdfSubtype)));
		}

		static KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef> MakeRequiredSubtypeItem(string s, double pdfSubtype)
		{
			return new KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef>(s, NumberDef.NewItemDef(PdfVerDef,
				ItemFlags.Required | ItemFlags.AbortIfInvalid,
				NumberFlags.None,
				0.0,
				0.0,
				double.NaN,
				double.NaN,
				0,
				-1,
				MakeNumberEnum(pdfSubtype)));
		}

		static WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef NewRequiredSubtypeItem(string pdfSubtype)
		{
			return NameDef.NewItemDef(PdfVerDef, ItemFlags.Required | ItemFlags.AbortIfInvalid, null, MakeNameEnum(pdfSubtype));
		}

		/// <summary>
		/// The caller's flags are combined with Required and AbortIfInvalid, so they can add
		/// behaviour but cannot remove either of those two.
		/// </summary>
		static WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef NewRequiredSubtypeItem(ItemFlags flags, string pdfSubtype)
		{
			return NameDef.NewItemDef(PdfVerDef, flags | ItemFlags.Required | ItemFlags.AbortIfInvalid, null, MakeNameEnum(pdfSubtype));
		}

		static WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef NewRequiredSubtypeItem(params KeyValuePair<string, WebAlvetor.ABCpdf11.Internal.PdfValidation.NameDef.EnumDef>[] enumValues)
		{
			return NameDef.NewItemDef(PdfVerDef, ItemFlags.Required | ItemFlags.AbortIfInvalid, null, enumValues);
		}

		/// <summary>
		/// Index and subtypes go unchanged to the AbstractArrayDef constructor; PdfVerDef is the
		/// only value this helper adds.
		/// </summary>
		static WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractArrayDef NewAbstractArrayDef(PdfObjectType type, string typeName, int index, params KeyValuePair<string, PdfObjectType>[] subtypes)
		{
			return new WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractArrayDef(PdfVerDef, type, typeName, index, subtypes);
		}

		static WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef NewOptionalAbstractArrayItem(int index, params KeyValuePair<string, PdfObjectType>[] subtypes)
		{
			return WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractArrayDef.NewItemDef(PdfVerDef, ItemFlags.None, index, subtypes);
		}

		static WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef NewRequiredAbstractArrayItem(int index, params KeyValuePair<string, PdfObjectType>[] subtypes)
		{
			return WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractArrayDef.NewItemDef(PdfVerDef, ItemFlags.Required, index, subtypes);
		}

		static KeyValuePair<string, PdfObjectType> MakeNameType(string s, PdfObjectType type)
		{
			return new KeyValuePair<string, PdfObjectType>(s, type);
		}

		static WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractDictDef NewAbstractDictDef(PdfObjectType type, string typeName, string key, PdfObjectType missingSubtype, PdfObjectType defaultSubtype)
		{
			return new WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractDictDef(PdfVerDef, type, typeName, key, missingSubtype, defaultSubtype);
		}

		/// <summary>
		/// Passes PdfObjectType.None for both the missing and the default subtype.
		/// </summary>
		static WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractDictDef NewAbstractDictDef(PdfObjectType type, string typeName, string key, params KeyValuePair<string, PdfObjectType>[] subtypes)
		{
			return new WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractDictDef(PdfVerDef, type, typeName, key, PdfObjectType.None, PdfObjectType.None, subtypes);
		}

		static WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractDictDef NewAbstractDictDef(PdfObjectType type, string typeName, string key, PdfObjectType missingSubtype, params KeyValuePair<string, PdfObjectType>[] subtypes)
		{
			return new WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractDictDef(PdfVerDef, type, typeName, key, missingSubtype, PdfObjectType.None, subtypes);
		}

		static WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractDictDef NewAbstractDictDef(PdfObjectType type, string typeName, string key, PdfObjectType missingSubtype, PdfObjectType defaultSubtype, params KeyValuePair<string, PdfObjectType>[] subtypes)
		{
			return new WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractDictDef(PdfVerDef, type, typeName, key, missingSubtype, defaultSubtype, subtypes);
		}

		/// <summary>
		/// This overload selects the subtype by a number rather than by a name, paired through
		/// MakeNumberType.
		/// </summary>
		static WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractDictDef NewAbstractDictDef(PdfObjectType type, string typeName, string key, params KeyValuePair<int, PdfObjectType>[] subtypes)
		{
			return new WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractDictDef(PdfVerDef, type, typeName, key, subtypes);
		}

		static WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef NewAbstractDictItem(string key, ItemFlags flags, params KeyValuePair<string, PdfObjectType>[] subtypes)
		{
			return WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractDictDef.NewItemDef(PdfVerDef, flags, key, subtypes);
		}

		static WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef NewOptionalAbstractDictItem(string key, params KeyValuePair<string, PdfObjectType>[] subtypes)
		{
			return WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractDictDef.NewItemDef(PdfVerDef, ItemFlags.None, key, subtypes);
		}

		static WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef NewRequiredAbstractDictItem(string key, params KeyValuePair<string, PdfObjectType>[] subtypes)
		{
			return WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractDictDef.NewItemDef(PdfVerDef, ItemFlags.Required, key, subtypes);
		}

		static KeyValuePair<int, PdfObjectType> MakeNumberType(int v, PdfObjectType type)
		{
			return new KeyValuePair<int, PdfObjectType>(v, type);
		}

		static WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractVariantDef NewAbstractVariantDef(PdfObjectType type, string typeName, params WebAlvetor.ABCpdf11.Internal.PdfValidation.ItemDef[] itemDefs)
		{
			return new WebAlvetor.ABCpdf11.Internal.PdfValidation.AbstractVariantDef(PdfVerDef, type, typeName, itemDefs);
		}

		/// <summary>
		/// A non-null _objDefTypes marks initialisation as done, so any later call returns at once.
		/// </summary>
		public static void Init()
		{
			if (_objDefTypes != null)
				return;

			// Copies the Type of each definition in the same order. GetDef runs a binary search
			// over this array, so _objDefs must already be sorted by Type.
			PdfObjectType[] types = new PdfObjectType[_objDefs.Length];
			for (int i = 0; i < _objDefs.Length; i++)
				types[i] = _objDefs[i].Type;

			// The barrier keeps the array's writes from being reordered after its publication, so
			// a thread that sees a non-null _objDefTypes also sees a filled array.
			System.Threading.Thread.MemoryBarrier();

			_objDefTypes = types;

			// Resolves each similarity entry to its definition once, so GetMessage can read
			// CapTypeName directly.
			for (int i = 0; i < _objSimilarity.Length; i++)
				_objSimilarity[i].Def = PdfAObjectDefinitions.GetDef(_objSimilarity[i].Type);
		}

		public static ObjectDef GetDef(PdfObjectType type)
		{
			// A type that is not in the table gives a negative index, and the array access then
			// throws instead of returning a definition.
			int index = Array.BinarySearch(_objDefTypes, type);
			return _objDefs[index];
		}
		
		public static MessageInfo GetMessage(string message)
		{
			for (int x = 0; x < _objSimilarity.Length; x++)
			{
				string pdfType = _objSimilarity[x].Def.CapTypeName;
				// A match needs the type name, a space, then a digit. For CapTypeName "Page" and
				// the message "Page 3 ...", the length is at least 6, message[4] is ' ' and
				// message[5] is '3'. The first entry that matches wins.
				if (message.Length >= pdfType.Length + 2 && 0 == string.CompareOrdinal(message, 0, pdfType, 0, pdfType.Length) && message[pdfType.Length] == ' ' && message[pdfType.Length + 1] >= '0' && message[pdfType.Length + 1] <= '9')
				{
					// type and rule identified, note these to allow the similar types
					return new MessageInfo(message, _objSimilarity[x].GroupId, _objSimilarity[x].Order, 0, pdfType.Length);
				}
			}
			// not similar, return only full message
			return new MessageInfo(message);
		}
		
		/// <summary>
		/// Sorts indices rather than the messages themselves, marks every repeat after the first of
		/// each run, then removes the marked entries.
		/// </summary>
		static public void RemoveDuplicates(List<MessageInfo> list)
		{
			MessageInfo p1, p2;

			// An empty list or a single message cannot hold a duplicate.
			if (list.Count <= 1)
				return;

			// create additional array if references into the main array, so we don't have to copy it
			List<int> refs = new List<int>(list.Count);
			for (int i = 0; i < list.Count; i++)
				refs.Add(i);

			// group equal strings together
			bool hasEqual = false;
			// The order puts identical or similar messages next to each other. Group 0 compares
			// length and then ordinal text; other groups ignore the type-name span and sort by
			// Order last.
			refs.Sort(delegate(int i, int j)
			{
				p1 = list[i];
				p2 = list[j];

				if (p1.GroupId != p2.GroupId)
				{
					if (p1.GroupId < p2.GroupId)
						return -1;
					else
						return 1;
				}

				if (p1.GroupId == 0)
				{
					// part of the same group, if the length is different, their not equal
					if (p1.Message.Length != p2.Message.Length)
					{
						if (p1.Message.Length < p2.Message.Length)
							return -1;
						else
							return 1;
					}
					// Ordering by length first still groups equal strings together, even though
					// the result is not alphabetical.
					int val = string.CompareOrdinal(p1.Message, p2.Message);
					if (val == 0)
						hasEqual = true;
					return val;
				}
				else
				{
					// part of the same similar group, if the position of the similar text is different, their not equal
					if (p1.TypeNameStart != p2.TypeNameStart)
					{
						if (p1.TypeNameStart < p2.TypeNameStart)
							return -1;
						else
							return 1;
					}

					// compare prefix
					int tail1 = p1.Message.Length - p1.TypeNameEnd;
					// The tail is the text after the type name. Messages with tails of different
					// lengths cannot have equal suffixes.
					int tail2 = p2.Message.Length - p2.TypeNameEnd;
					if (tail1 != tail2)
					{
						if (tail1 < tail2)
							return -1;
						else
							return 1;
					}
					// Both prefixes have the same length at this point because TypeNameStart was
					// already checked to be equal.
					int val = string.CompareOrdinal(p1.Message, 0, p2.Message, 0, p1.TypeNameStart);
					if (val != 0)
						return val;

					// compare suffix
					val = string.CompareOrdinal(p1.Message, p1.TypeNameEnd, p2.Message, p2.TypeNameEnd, tail1);
					if (val != 0)
						return val;

					// Reaching here means only the type name differs, so the two messages count as
					// similar.
					hasEqual = true;

					// order is the last property to be used for sorting
                    if (p1.Order != p2.Order)
                    {
                        if (p1.Order < p2.Order)
                            return -1;
                        else
                            return 1;
                    }
					// Sorting by Order last puts the lowest Order first in a run of similar
					// messages, and the scan keeps that first one.
					return 0;
				}
			});

			// hasEqual only lets the method skip the scan; the scan below decides which entries
			// are duplicates.
			if (!hasEqual)
				return;

			// find the similar ones
			List<int> equalSimilarRef = new List<int>(refs.Count);
			// Each entry is compared with the one before it in sorted order. Equal entries sit
			// next to each other, so every entry after the first in a run is marked.
			p1 = list[refs[0]];
			int i2;
			for (i2 = 1; i2 < refs.Count; i2++)
			{
				p2 = list[refs[i2]];
				if (p1.GroupId != p2.GroupId)
				{
					p1 = p2;
					continue;
				}
				// For ungrouped messages only exact text equality counts. List.Sort is unstable,
				// so it is not fixed which of several identical copies survives.
				if (p1.GroupId == 0)
				{
					// exactly the same to be duplicate
					if (p1.Message == p2.Message)
						equalSimilarRef.Add(refs[i2]);
				}
				else
				{
					// These checks repeat the comparator's tests so that a neighbour with the same
					// group but different wording is not marked.
					if (p1.TypeNameStart != p2.TypeNameStart)
					{
						p1 = p2;
						continue;
					}

					// compare prefix
					int tail1 = p1.Message.Length - p1.TypeNameEnd;
					int tail2 = p2.Message.Length - p2.TypeNameEnd;
					if (tail1 != tail2)
					{
						p1 = p2;
						continue;
					}
					if (0 != string.CompareOrdinal(p1.Message, 0, p2.Message, 0, p1.TypeNameStart))
					{
						p1 = p2;
						continue;
					}

					// compare suffix
					if (0 != string.CompareOrdinal(p1.Message, p1.TypeNameEnd, p2.Message, p2.TypeNameEnd, tail1))
					{
						p1 = p2;
						continue;
					}

					// name of object type does not matter
					equalSimilarRef.Add(refs[i2]);
				}
				// Advancing p1 even after a match keeps each comparison between neighbours.
				p1 = p2;
			}

			if (equalSimilarRef.Count <= 0)
				return;

			// a single duplicate is removed directly
			if (equalSimilarRef.Count == 1)
			{
				// A single index can be removed directly without the block merging below.
				list.RemoveAt(equalSimilarRef[0]);
				return;
			}

			// needs to be sorted so that we can quickly merge the read-ahead code
			// from beginning / end to the same block
			equalSimilarRef.Sort();

			// Runs of consecutive indices are removed with one RemoveRange each, working from the
			// highest index down so that indices still pending stay valid.
			int end = equalSimilarRef[equalSimilarRef.Count - 1];
			int start = end;
			// The post-decrement makes the body run for x from Count-2 down to 0.
			for (int x = equalSimilarRef.Count - 1; (x--) > 0; )
			{
				int next = equalSimilarRef[x];
				// A gap ends the current block. For [2,3,7] the code removes 7..7 first, then
				// carries 3 and 2 into one block that the final call removes.
				if (next + 1 < start)
				{
					list.RemoveRange(start, end - start + 1);
					end = next;
				}
				start = next;
			}
			list.RemoveRange(start, end - start + 1);
		}
	}
}
