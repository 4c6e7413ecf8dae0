using System;

namespace WebAlvetor.ABCpdf10.Exporters
{
    /// <summary>
    /// Builds indentation strings for generated code; OpenBlock and CloseBlock change the level as
    /// a side effect, so the order of calls inside an Append chain matters.
    /// </summary>
    internal sealed class Indent
    {
        #region Constants

        private const int MAX_INDENT = 12;
        public const int DEFAULT_INDENT_LENGTH = 4;
        #endregion

        #region Construction and Destruction

        /// <summary>
        ///     Create an indentation-manager.
        /// </summary>
        /// <param name="lineDelimiter">
        ///     The string to insert after a complete-block.
        /// </param>
        public Indent( int indentLength = DEFAULT_INDENT_LENGTH,
                       string lineDelimiter = "\n"
            )
        {
            mCurrentIndent = "";
            // Lengths outside 1 to MAX_INDENT fall back to the default.
            mIndentLength = (indentLength > 0 && indentLength <= MAX_INDENT) ? indentLength : DEFAULT_INDENT_LENGTH;
            mLineDelimiter = lineDelimiter;
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///     Increase the indentation-level by 'indentLevels' steps (1 indent-level == 'mIndentLength' indentation spaces)
        /// </summary>
        public string More( uint indentLevels = 1 )
        {
            mCurrentIndent = mCurrentIndent.PadLeft( mCurrentIndent.Length + ( mIndentLength * (int)indentLevels ) );
            return String;
        }

        /// <summary>
        ///     Decrease the indentation-level by 'deindentLevels' steps (1 indent-level == 'mIndentLength' indentation spaces)
        /// </summary>
        public string Less( uint deindentLevels = 1 )
        {
            // Going below zero levels clamps to no indentation and does not throw.
            if( mCurrentIndent.Length >= mIndentLength * deindentLevels )
            {
                mCurrentIndent = mCurrentIndent.Substring( 0, mCurrentIndent.Length - ( mIndentLength * (int)deindentLevels ) );
            }
            else
            {
                mCurrentIndent = "";
            }
            return String;
        }

        /// <summary>
        ///     Append an open-block delimiter and then increase the indentation-level.  Block delimiter can be
        ///     any character (i.e. '{' or '}' or '(' or ')' or...).
        /// </summary>
        public string OpenBlock( ushort numNewlinesAfterDelimiter = 1, char blockDelimiter = '{' )
        {
            string outstr = mCurrentIndent + blockDelimiter;
            for( int curIdx = 0 ; curIdx < numNewlinesAfterDelimiter ; ++curIdx )
            {
                outstr += mLineDelimiter;
            }
            // The level rises after the delimiter is written, so the opening brace sits at the
            // outer level.
            More();
            return outstr;
        }

        /// <summary>
        ///     Decrease the indentation level, then append a close-block delimiter.  The block delimiter
        ///     can be any character (i.e. '{' or '}' or '(' or ')' or...).
        /// </summary>
        public string CloseBlock( ushort numNewlinesAfterDelimiter = 1, char blockDelimiter = '}' )
        {
            // The level drops before the delimiter is written, so the closing brace lines up with
            // its opening brace.
            Less();
            string outstr = mCurrentIndent + blockDelimiter;
            for( int curIdx = 0 ; curIdx < numNewlinesAfterDelimiter ; ++curIdx )
            {
                outstr += mLineDelimiter;
            }
            return outstr;
        }

        /// <summary>
        ///     Adjusts the indentation before and after a block-of-text.
        /// </summary>
        public string CreateSimpleBlock( string blockText,
                                         ushort numNewlinesAfterBlock = 1,
                                         char blockDelimiterOpen = '{',
                                         char blockDelimiterClose = '}' )
        {
            // The block text is indented one level deeper and should end with its own newline, as
            // it is followed directly by the closing delimiter.
            return OpenBlock( 1, blockDelimiterOpen ) + mCurrentIndent + blockText + CloseBlock( numNewlinesAfterBlock, blockDelimiterClose );
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Returns the current indentation-string.
        /// </summary>
        public string String
        {
            get
            {
                return mCurrentIndent;
            }
        }
        #endregion

        #region Private Members

        private string mLineDelimiter;

        private int mIndentLength;

        private string mCurrentIndent;

        #endregion
    }
}
