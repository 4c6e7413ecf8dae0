/*
 * Parses a text list of item ranges into CRange objects and answers whether an item number falls
 * in any of them. Add(string) splits the text at commas or semicolons. Each piece becomes "all", a
 * single item, or a first-last pair. Str2Int turns each bound into a number, where "last" is -1
 * and "last-n" is -1-n. IsItemInCollection then checks the stored ranges in insertion order.
 */
using System;
using System.Collections.Generic;

using Microsoft.VisualBasic;

namespace SEHelper
{
	public class CRangesCollection
	{
        
		/// <summary>
		/// Ranges in the order they were added. Overlapping or duplicate ranges are kept as they
		/// are.
		/// </summary>
		protected List<CRange> m_RangesList;

        
		public CRangesCollection()
		{
            m_RangesList = new List<CRange>();
		}
        
		public int GetItemsQuantity()
		{
            return m_RangesList.Count;
		}
        
		public CRange GeItem(int i)
		{
            // Indexes below zero or at or beyond the count throw ApplicationException.
            if (i < 0 | i >= GetItemsQuantity())
            {
                throw new System.ApplicationException();
            }
            return m_RangesList[i];
		}
        
		public void Clear()
		{
            m_RangesList.Clear();
		}

        
		public void Add(int nFirst, int nLast)
		{
            CRange r = new CRange(nFirst, nLast);
            m_RangesList.Add(r);
		}
        
		/// <summary>
		/// Returns 0 both when the separator is absent and when it is the first character. Add
		/// reads 0 as meaning the segment runs to the end of the string.
		/// </summary>
		public int GetSeparatorPosition(ref string s, char ch)
		{
            int GetSeparatorPosition = default;
            int nPos = s.IndexOf(ch);

            if (nPos < 0)
            {
                GetSeparatorPosition = 0;
            }
            else
            {
                GetSeparatorPosition = nPos;
            }

            return GetSeparatorPosition;
		}
        
		/// <summary>
		/// Strips brackets and parentheses from both ends, maps "last" to -1, and otherwise parses
		/// an integer. If the text has a dash, it splits at the first one and subtracts
		/// recursively, so "last-2" gives -1 - 2 = -3. Non-numeric text makes Convert.ToInt32
		/// throw. The "last" match is case-sensitive, so callers lowercase first.
		/// </summary>
		public int Str2Int(string s)
		{
            int nResult = default;
            char[] brackets = new char[] {
				'[',
				']',
				'(',
				')'

			};
            s = s.Trim(brackets);
            int nPos = s.IndexOf("-");
            if (nPos < 0)
            {
                if (s == CRange.sLAST)
                {
                    nResult = CRange.nLAST;
                }
                else
                {
                    nResult = Convert.ToInt32(s);
                }
            }
            else
            {
                string s1 = s.Substring(0, nPos);
                string s2 = s.Substring(nPos + 1, s.Length - nPos - 1);
                nResult = Str2Int(s1) - Str2Int(s2);
            }

            return nResult;
		}
        
		public void Add(string sRange)
		{
            string s;
            var i = default(int);
            i = 0;

            // Semicolons are treated exactly like commas as list separators.
            sRange = sRange.Replace(";", ",");
            while (i < sRange.Length)
            {
                s = sRange.Substring(i);
                int nSeparPos = GetSeparatorPosition(ref s, ',');
                if (nSeparPos == 0)
                    nSeparPos = s.Length;
                s = s.Substring(0, nSeparPos);
                // Lowercasing makes "ALL" and "Last" match the lowercase keywords.
                s = s.ToLower();
                if (s == CRange.sALL)
                {
                    // "all" is stored as 0 to -1, which is open-ended from item 0.
                    Add(0, CRange.nLAST);
                }
                else
                {
                    // Splits at the first dash, so "2-last-1" becomes (2, -2), and "[1-3]"
                    // becomes (1, 3) once Str2Int strips the brackets. A dash right after a
                    // leading "last" is its offset, so "last-1" alone is (-2, -2) and
                    // "last-2-last" is (-3, -1).
                    int nPos = s.IndexOf("-");
                    if (nPos >= 0 && s.Substring(0, nPos).TrimStart('[', '(') == CRange.sLAST)
                        nPos = s.IndexOf("-", nPos + 1);
                    if (nPos < 0)
                    {
                        // A lone value becomes a one-item range, e.g. "7" is stored as 7 to 7.
                        int nItm = Str2Int(s);
                        Add(nItm, nItm);
                    }
                    else
                    {
                        string s1 = s.Substring(0, nPos);
                        string s2 = s.Substring(nPos + 1, s.Length - nPos - 1);
                        int nF = Str2Int(s1);
                        int nL = Str2Int(s2);
                        Add(nF, nL);
                    }
                }
                // Skips the segment and its separator. For "1,5" the first segment has length 1,
                // so i moves from 0 to 2.
                i = i + nSeparPos + 1;
            }

		}
        
		/// <summary>
		/// Returns true at the first range containing the item. An empty collection always gives
		/// false.
		/// </summary>
		public bool IsItemInCollection(int nItemNum)
		{
            bool IsItemInCollection = default;

            foreach (CRange r in m_RangesList)
            {
                if (r.IsItemInRange(nItemNum))
                {
                    IsItemInCollection = true;
                    return IsItemInCollection;
                }
            }
            IsItemInCollection = false;
            return IsItemInCollection;
		}
	}
}
