using Microsoft.VisualBasic;

namespace SEHelper
{
	/// <summary>
	/// Inclusive item range. A negative m_nLast means open-ended (nLAST = -1), and values below -1
	/// mean "last" minus an offset, e.g. "last-2" is -3; a negative m_nFirst counts from the last
	/// item the same way.
	/// </summary>
	public class CRange
	{
		public const int MAXVALUE = 32767;
		public const int nLAST = -1;
		public const string sLAST = "last";
		public const string sALL = "all";

        
		public int m_nFirst;
        
		public int m_nLast;

        
		public CRange() : base()
		{
            m_nFirst = 0;
            m_nLast = 0;
		}
        
		public CRange(int first, int last) : base()
		{
            m_nFirst = first;
            m_nLast = last;
		}
        
		public CRange(CRange r) : base()
		{
            m_nFirst = r.m_nFirst;
            m_nLast = r.m_nLast;
		}

        
		/// <summary>
		/// With an open end only the lower bound is checked.
		/// </summary>
		public bool IsItemInRange(int nItemNum)
		{
            bool IsItemInRange = default;
            if (m_nLast < 0)
                return (nItemNum >= m_nFirst);
            IsItemInRange = (nItemNum >= m_nFirst) & (nItemNum <= m_nLast);
            return IsItemInRange;
		}
        
		public CRange IntersectionWith(CRange r2)
		{
            CRange IntersectionWith = default;
            CRange r;
            r = new CRange();

            int nR2Last = r2.m_nLast;
            if (nR2Last < 0)
            {
                nR2Last = nLAST;
            }
            // A relative first is resolved as the end below: "last" (-1) with r2 ending at 10
            // gives 10.
            int nThisFirst = m_nFirst < 0 ? nR2Last - (nLAST - m_nFirst) : m_nFirst;
            r.m_nFirst = (int)CMath.Maximum(r2.m_nFirst, nThisFirst);
            int nThisLast = m_nLast;
            if (nThisLast < 0)
            {
                // A relative end is resolved against r2's end: -3 with r2 ending at 10 gives 10 +
                // 1 - 3 = 8.
                nThisLast = nR2Last - (nLAST - nThisLast);
            }
            r.m_nLast = nR2Last < 0 ? nThisLast : (int)CMath.Minimum(nR2Last, nThisLast);
            // Null means first exceeds a definite last, i.e. no shared item.
            if ((r.m_nLast >= 0 || nR2Last >= 0) && r.m_nFirst > r.m_nLast)
            {
                IntersectionWith = null;
            }
            else
            {
                IntersectionWith = r;
            }

            return IntersectionWith;
		}
        
		/// <summary>
		/// Inclusive count: (3,5) gives 3. It is only meaningful when m_nLast is not negative.
		/// </summary>
		public int Length()
		{
            return m_nLast - m_nFirst + 1;
		}
	}
}
